/*
 * Hands each error to a freshly created TraceErrorSink.
 */
namespace TraceHandling
{
	internal sealed class TraceErrorHandler : ErrorHandlerBase
	{
		public void Handle(ErrorInfo e)
		{
			((ErrorHandlerBase)new TraceErrorSink()).Handle(e);
		}
	}
}
