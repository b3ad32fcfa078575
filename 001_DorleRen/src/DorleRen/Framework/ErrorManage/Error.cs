using System;
using System.Diagnostics;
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
		/// Writes the entry to the log file (setting RS0), then transfers the current request to
		/// the error page (setting RS20). The logger adds its listener to the process-wide trace
		/// listeners, so the entry is written under a lock on <see cref="Trace.Listeners"/>, which
		/// the product's trace line (ApplicationContext.PlatformCulture) takes too: one entry at a
		/// time, and no other line inside it.
		/// </summary>
		public void PrintError(string errNumber, Exception err)
		{
			ErrorInfo info;
			lock (Trace.Listeners)
			{
				info = new ExceptionLogger().CreateResult(errNumber, err);
			}
			new ErrorDispatcher().Handle(info);
		}

		/// <summary>
		/// Runs <see cref="PrintError"/> on a thread-pool task.
		/// </summary>
		public Task PrintErrorAsync(string errNumber, Exception err)
		{
			return Task.Run(() => PrintError(errNumber, err));
		}
	}
}
