/*
 * Passes each error record to a new ErrorRedirector, the fallback route.
 */
using Newtonsoft.Json;

namespace FallbackRouting
{
    internal sealed class FallbackErrorForwarder : ErrorHandling.IRequestHandler
    {
        public void Handle(ErrorReporting.ErrorInfo e) { new ErrorPages.ErrorRedirector().Handle(e); }
    }
}
