/*
 * Handles each ErrorInfo by passing it to a newly created DefaultErrorSink.
 */
using System.CodeDom.Compiler;

namespace EventHandlers
{
    internal sealed class PrimaryEventHandler : ErrorSinkBase
    {
        public override void Handle(ErrorInfo perror)
        {
            new DefaultErrorSink().Handle(perror);
        }

    }
}
