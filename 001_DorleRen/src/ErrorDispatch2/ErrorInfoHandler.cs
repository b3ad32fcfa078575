/*
 * Forwards each received ErrorInfo, unchanged, to a new ErrorPages.ErrorRedirector.
 */
using ErrorReporting;

namespace ErrorDispatch2
{
    sealed class ErrorInfoHandler : ErrorHandling.IRequestHandler
    {
        public void Handle(ErrorInfo e)
        {
            new ErrorPages.ErrorRedirector().Handle(e);
        }
    }
}
