/*
 * Hands each ErrorInfo to a new ErrorRedirector, exactly as ErrorDispatch2.ErrorInfoHandler does.
 */
using ErrorReporting;

namespace ErrorNotification
{
    sealed class ErrorInfoDispatcher : ErrorHandling.IRequestHandler
    {
        public void Handle(ErrorInfo e)
        {
            new ErrorPages.ErrorRedirector().Handle(e);
        }
    }
}
