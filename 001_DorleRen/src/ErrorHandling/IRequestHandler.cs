/*
 * Receives a finished ErrorInfo; what handling means is left to implementers.
 */
using ErrorReporting;

namespace ErrorHandling
{
    internal interface IRequestHandler
    {
        void Handle(ErrorInfo errorInfo);
    }
}
