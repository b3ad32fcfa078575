using ErrorHandling;
using ErrorPages;
using ErrorReporting;

namespace ErrorDispatch
{
	/// <summary>
	/// Hands the error object over to the error redirector.
	/// </summary>
	sealed partial class ErrorDispatcher : IRequestHandler
	{
		#region "Methods"

		/// <summary>
		/// Passes the error object on to the error redirector.
		/// </summary>
		/// <param name="error">Instance of <em>custom</em> <see cref="ErrorInfo"/> error structure</param>
		public void Handle(ErrorInfo error)
		{
			// A new redirector is created for every error; nothing is cached between calls.
			new ErrorRedirector().Handle(error);
		}

		#endregion

		#region "Constructors"

		/// <summary>
		/// Initializes a new instance of the <see cref="ErrorDispatcher"/> class.
		/// </summary>
		public ErrorDispatcher()
		{
			Bootstrap.StartupHook.Touch();
		}

		#endregion
	}
}
