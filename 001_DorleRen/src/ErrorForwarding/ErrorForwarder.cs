/*
 * Handles an error by creating a new ErrorRedirector on every call and passing the ErrorInfo
 * straight to it; the constructor only calls StartupHook.Touch.
 */
using System.Runtime.CompilerServices;
using ErrorReporting;
using ExceptionTraceLogging;
using ErrorHandling;
using Bootstrap;
using ErrorPages;

namespace ErrorForwarding
{
    sealed partial class ErrorForwarder : IRequestHandler
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public void Handle(ErrorInfo e) { IRequestHandler redirector = new ErrorRedirector(); redirector.Handle(e); }

        [MethodImpl(MethodImplOptions.NoInlining)] public ErrorForwarder() { StartupHook.Touch(); }
    }
}
