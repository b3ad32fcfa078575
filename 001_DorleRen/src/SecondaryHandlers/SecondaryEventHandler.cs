/*
 * Forwards each ErrorInfo unchanged to a freshly created DefaultErrorSink, like the primary
 * handler.
 */
using System.CodeDom.Compiler;

namespace SecondaryHandlers
{
    internal sealed class SecondaryEventHandler : ErrorSinkBase
    {
        public override void Handle(ErrorInfo perror)
        {
            new DefaultErrorSink().Handle(perror);
        }
    }
}
