/*
 * Passes each error record to a new ErrorRedirector, the primary route.
 */
using Newtonsoft.Json;

namespace ErrorRouting
{
    internal sealed class PrimaryErrorForwarder : ErrorHandling.IRequestHandler
    {
        public void Handle(ErrorReporting.ErrorInfo e) { new ErrorPages.ErrorRedirector().Handle(e); }
    }
}
