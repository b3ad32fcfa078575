/*
 * Turns an exception into an ErrorInfo record, appends it as an indented block to a log file and
 * returns it. LogException fills the record first. It then attaches a temporary trace listener
 * over the file so the Trace calls land there, and detaches and closes it afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace ErrorLogging
{
	internal sealed class ExceptionLogger : ExceptionLoggerBase
	{
		/// <summary>
		/// An exception that was never thrown has no TargetSite; its namespace, class and method
		/// fields then stay unset.
		/// </summary>
		public ErrorInfo LogException(string errNumber, Exception exception)
		{
			ErrorInfo errorInfo = new ErrorInfo();
			// The caller's number gets a fixed resource suffix appended.
			errorInfo.ErrNumber = errNumber + Resources.ResourceStrings.GetString(15170);
			MethodBase targetSite = exception.TargetSite;
			if (targetSite != null)
			{
				errorInfo.NameSpace = targetSite.ReflectedType.Namespace;
				errorInfo.ClassName = targetSite.ReflectedType.Name;
				errorInfo.MethodName = targetSite.Name;
			}
			// When the exception's text begins with this resource prefix, the record describes the
			// inner exception instead of the outer one.
			if (exception.ToString().StartsWith(Resources.ResourceStrings.GetString(14644)))
			{
				errorInfo.ErrSource = exception.InnerException.Source;
				errorInfo.ErrDescription = exception.InnerException.Message;
				errorInfo.ErrDetail = exception.InnerException.ToString();
			}
			else
			{
				errorInfo.ErrSource = exception.Source;
				errorInfo.ErrDescription = exception.Message;
				errorInfo.ErrDetail = exception.ToString();
			}
			// AppendText creates the file if it is absent and writes at its end.
			StreamWriter streamWriter = File.AppendText(LogPathResolver.Resolve(Resources.ResourceStrings.GetString(0)));
			TextWriterTraceListener listener = new TextWriterTraceListener(streamWriter);
			try
			{
				// Trace.Listeners is shared, so other registered listeners also receive these
				// lines while this one is attached.
				Trace.Listeners.Add(listener);
				Trace.WriteLine(Resources.ResourceStrings.GetString(168) + DateTime.Now + Resources.ResourceStrings.GetString(168));
				Trace.Indent();
				// Each field is written with its resource label as the Trace category prefix.
				Trace.WriteLine(errorInfo.ErrNumber, Resources.ResourceStrings.GetString(14724));
				Trace.WriteLine(errorInfo.NameSpace, Resources.ResourceStrings.GetString(14750));
				Trace.WriteLine(errorInfo.ClassName, Resources.ResourceStrings.GetString(14776));
				Trace.WriteLine(errorInfo.MethodName, Resources.ResourceStrings.GetString(14802));
				Trace.WriteLine(errorInfo.ErrSource, Resources.ResourceStrings.GetString(14828));
				Trace.WriteLine(errorInfo.ErrDescription, Resources.ResourceStrings.GetString(14854));
				Trace.WriteLine(errorInfo.ErrDetail, Resources.ResourceStrings.GetString(14888));
				Trace.Unindent();
				// A blank line separates consecutive records.
				Trace.WriteLine(string.Empty);
				Trace.Flush();
				listener.Flush();
				Trace.Listeners.Remove(listener);
			}
			finally
			{
				// Runs even when writing fails, so the file handle is released.
				listener.Close();
				streamWriter.Close();
			}
			return errorInfo;
		}
	}
}
