/*
 * Hands each error to a freshly created TraceErrorSink.
 */
namespace ErrorHandling
{
	internal sealed class DefaultErrorHandler : ErrorHandlerBase
	{
		public void Handle(ErrorInfo e)
		{
			((ErrorHandlerBase)new TraceErrorSink()).Handle(e);
		}
	}
}
