/*
 * Declares a contract that turns a failure message and exception into a handling action.
 */
namespace ErrorReporting
{
	internal interface IExceptionReporter
	{
		FailureHandling.FailureAction HandleFailure(string message, System.Exception exception);
	}
}
