/*
 * Forwards each reported error to a newly created ErrorSink, which is called through the
 * IErrorHandler interface. The constructor first runs the shared static initializer and then
 * passes the new instance to CompleteConstruction.
 */
#pragma warning disable CS8032
#pragma warning disable CS0168
#pragma warning disable CS0169
#pragma warning disable CS0219
#pragma warning disable CS8618
#pragma warning disable CS8600
#pragma warning disable CS8601
#pragma warning disable CS8602
#pragma warning disable CS8603
#pragma warning disable CS8604
#pragma warning disable CS8625
#pragma warning disable CS0282
#pragma warning disable SYSLIB0011
#pragma warning disable CA2211
using System.Runtime.CompilerServices;
namespace ErrorReporting
{
    #pragma warning disable
    internal sealed partial class ErrorReportForwarder : IErrorHandler
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void HandleError(ErrorInfo e)
        {
            // A new ErrorSink is created on every call, so no sink state carries over from one
            // error to the next.
            InvokeHandleError(new ErrorSink(), e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ErrorReportForwarder()
        {
            InitializeBase();
            CompleteConstruction(this);
        }
        /// <summary>
        /// If the sink does not implement IErrorHandler, or the argument is not an ErrorInfo, the
        /// cast throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeHandleError(object e, object i)
        {
            ((IErrorHandler)e).HandleError((ErrorInfo)i);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeBase()
        {
            AppInitializer.PdiBnRkz9SCtY();
        }
    }
}
