/*
 * Forwards each reported ErrorInfo to a new DefaultErrorHandler, creating one per call.
 */
using ErrorModel;

namespace ErrorForwarding
{
    internal sealed partial class ErrorForwarder : ErrorHandlerBase
    {
        public void Report(ErrorInfo e)
        {
            ErrorHandlerBase handler = new DefaultErrorHandler();
            handler.Report(e);
        }
    }
}
