/*
 * Turns an exception into an ErrorInfo record and appends it as an indented, timestamped block to
 * a log file. It writes by adding a trace listener on that file for the length of one write.
 * CreateResult fills the record and calls LogException before returning it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using ErrorBuilding;
using ErrorReporting;
using PathUtilities;

namespace ErrorLogging3
{
    /// <summary>
    /// -------------------------------------------------------------------------
    /// 『『类名称』』：ExceptionLogger
    /// 功　能　描　述：日志记录【默认】
    /// -------------------------------------------------------------------------
    /// </summary>
	internal sealed class ExceptionLogger : IResultFactory
    {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ErrorInfo CreateResult(string strMessage, Exception e)
        {
            // Builds the error record from the exception, appends it to the log file, and returns
            // it; the location fields stay unset when e has no TargetSite.
            ErrorInfo excepDetail = new ErrorInfo();
			// ErrNumber is the caller's message with a "%" appended; for example, "E100" becomes
			// "E100%".
			excepDetail.ErrNumber = strMessage + "%";
			MethodBase methodbase = e.TargetSite;
			if (methodbase != null)
			{
				excepDetail.NameSpace = methodbase.ReflectedType.Namespace;
				excepDetail.ClassName = methodbase.ReflectedType.Name;
				excepDetail.MethodName = methodbase.Name;
			}
			// ToString begins with the exception's type name, so for that wrapper type the inner
			// exception's details are recorded in place of the wrapper's.
			if (e.ToString().StartsWith("Semi.Common.Exceptions.SemiException"))
            {
				excepDetail.ErrSource = e.InnerException.Source;
				excepDetail.ErrDescription = e.InnerException.Message;
				excepDetail.ErrDetail = e.InnerException.ToString();
			}
            else
            {
				excepDetail.ErrSource = e.Source;
				excepDetail.ErrDescription = e.Message;
				excepDetail.ErrDetail = e.ToString();
			}
			this.LogException(excepDetail);
			return excepDetail;
		}

		private void LogException(ErrorInfo e)
        {
			// AppendText creates the file if it is absent and otherwise writes after earlier
			// entries.
			StreamWriter log = File.AppendText(ConfigLoader.ResolveFilePath(Resources.ResourceStrings.qx67IuhTRW(0)));
			TextWriterTraceListener logFile = new TextWriterTraceListener(log);
			try
            {
				// Trace.Listeners is global, so while this listener is attached these lines also
				// reach every other registered listener.
				Trace.Listeners.Add(logFile);
				Trace.WriteLine("/////////////////////" + System.DateTime.Now.ToString() + "/////////////////////");
				Trace.Indent();
				// Trace.WriteLine(value, category) prints each label before its value.
				Trace.WriteLine(e.ErrNumber, "错误号:");
				Trace.WriteLine(e.NameSpace, "名字空间:");
				Trace.WriteLine(e.ClassName, "类名:");
				Trace.WriteLine(e.MethodName, "函数名:");
				Trace.WriteLine(e.ErrSource, "错误函数:");
				Trace.WriteLine(e.ErrDescription, "错误生成:");
				Trace.WriteLine(e.ErrDetail, "Info:");
                Trace.Unindent();
				Trace.WriteLine("");
				Trace.Flush();
                // Only this log file's listener is flushed; other registered listeners stay open.
                logFile.Flush();
                Trace.Listeners.Remove(logFile);
            }
            finally
            {
				// Runs even if a write throws, so the file handle is always released.
				logFile.Close();
				log.Close();
			}
        }
    }
}
