using System;
using System.Threading.Tasks;
using ErrorDispatch;
using ErrorLogging;
using ErrorReporting;

namespace DorleRen.Framework.ErrorManage
{
	/// <summary>
	/// Writes the error to the log file, then hands it on to the error page of the current request.
	/// </summary>
	public sealed class Error : IError
	{
		/// <summary>
		/// The logger adds and closes process-wide trace listeners, so one entry is written at a
		/// time.
		/// </summary>
		private static readonly object LogLock = new object();

		public void PrintError(string errNumber, Exception err)
		{
			ErrorInfo info;
			lock (LogLock)
			{
				info = new ExceptionLogger().CreateResult(errNumber, err);
			}
			new ErrorDispatcher().Handle(info);
		}

		public Task PrintErrorAsync(string errNumber, Exception err)
		{
			return Task.Run(() => PrintError(errNumber, err));
		}
	}
}
