/*
 * Passes each reported error on to a newly created ErrorRedirector through its IRequestHandler
 * interface, so this handler only delegates, building a fresh redirector on every call.
 */
namespace LogEventHandling
{
    internal sealed class LogEntryForwarder : ErrorHandling.IRequestHandler
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Handle(ErrorReporting.ErrorInfo e)
        {
            ((ErrorHandling.IRequestHandler)new ErrorPages.ErrorRedirector()).Handle(e);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LogEntryForwarder()
        {
            Bootstrap.StartupHook.Touch();
        }
    }
}
