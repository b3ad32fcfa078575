using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using ErrorBuilding;
using ErrorReporting;
using PathUtilities;
using Resources;


namespace ErrorLogging
{
	/// <summary>
	/// Formats the error message with error object and writes it to <see cref="Trace"/> output.
	/// </summary>
	/// <remarks>
	/// <para>Adds a listener for the log file and outputs messages to all listeners in <see cref="Trace.Listeners"/> collection.</para>
	/// </remarks>
	sealed partial class ExceptionLogger : IResultFactory
	{
		#region "Methods"

		/// <summary>
		/// Builds the error object from the exception and writes it to the <see cref="Trace"/> output.
		/// </summary>
		/// <param name="errNumber">Error number of the error</param>
		/// <param name="exception">Exception to be described</param>
		public ErrorInfo CreateResult(string errNumber, Exception exception)
		{
			// Each call builds a new record; the record is returned to the caller after the log
			// entry is written.
			var err = new ErrorInfo();

			// The suffix from the resource table is appended to the caller's number.
			err.ErrNumber = string.Concat(errNumber, ResourceStrings.qx67IuhTRW(16078));

			// TargetSite can be null, for example when the exception was never thrown, so the
			// namespace, class and method fields stay unset then.
			MethodBase functionInfo = exception.TargetSite;
			if (functionInfo != null)
			{
				err.NameSpace = functionInfo.ReflectedType.Namespace;
				err.ClassName = functionInfo.ReflectedType.Name;
				err.MethodName = functionInfo.Name;
			}

			// When the text matches the resource prefix, the inner exception is reported instead;
			// InnerException must then be non-null.
			if (exception.ToString().StartsWith((string)GetString(15570)))
			{
				err.ErrSource = exception.InnerException.Source;
				err.ErrDescription = exception.InnerException.Message;
				err.ErrDetail = exception.InnerException.ToString();
			}
			else
			{
				err.ErrSource = exception.Source;
				err.ErrDescription = exception.Message;
				err.ErrDetail = exception.ToString();
			}

			// The file is opened for append on every call and created if absent.
			var logFileStream = File.AppendText((string)ConfigLoader.ResolveFilePath((string)GetString(0)));

			TextWriterTraceListener log = new TextWriterTraceListener(logFileStream);
			try
			{
				// The listener is attached only for this entry so earlier messages don't reach
				// this file.
				Trace.Listeners.Add(log);
				Trace.WriteLine(

				string.Concat(
				(string)GetString(168),

				System.DateTime.Now.ToString(),
				(string)GetString(168)));
				Trace.Indent();

				Trace.WriteLine(err.ErrNumber, (string)GetString(15650));
				Trace.WriteLine(err.NameSpace, ResourceStrings.qx67IuhTRW(15676));
				Trace.WriteLine(err.ClassName, (string)GetString(15702));
				Trace.WriteLine(err.MethodName, ResourceStrings.qx67IuhTRW(15728));
				Trace.WriteLine(err.ErrSource, ResourceStrings.qx67IuhTRW(15754));
				Trace.WriteLine(err.ErrDescription, ResourceStrings.qx67IuhTRW(15780));
				Trace.WriteLine(err.ErrDetail, (string)GetString(15814));

				Trace.Unindent();
				Trace.WriteLine("");
				Trace.Flush();
				// Only this listener is flushed; the others in the shared collection stay open.
				log.Flush();
				Trace.Listeners.Remove(log);
			}
			finally
			{
				// Runs even when writing fails, so the file handle is released.
				log.Close();
				logFileStream.Close();
			}

			return err;
		}

		internal static object GetString(int index)
		{
			return ResourceStrings.qx67IuhTRW(index);
		}

		#endregion



		#region "Constructors"

		/// <summary>
		/// Initializes a new instance of the <see cref="ExceptionLogger"/> class.
		/// Format the error message with error object and write it to built-in <see cref="Trace"/> output.
		/// </summary>
		public ExceptionLogger()
		{
			Bootstrap.StartupHook.Touch();
		}

		#endregion

	}

}
