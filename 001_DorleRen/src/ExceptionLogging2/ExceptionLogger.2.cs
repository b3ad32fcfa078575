/*
 * Turns an exception into an ErrorInfo record and appends a formatted entry for it to a log file.
 * HandleException fills in the error number, the location taken from the throwing method, and the
 * source, message and full text. It then attaches a temporary listener on the file to the global
 * Trace and writes the fields as labelled, indented lines. The listener is detached before the
 * record is returned to the caller.
 */
using System;
using System.Collections.Generic;
using ExceptionLogging2;

namespace ExceptionLogging2
{
    internal sealed class ExceptionLogger : ExceptionHandlerBase
    {
        public ExceptionLogger()
        {
        }

        public ErrorInfo HandleException(string errorCode, System.Exception exception)
        {
            ErrorInfo errorInfo = new ErrorInfo();
            // The error number is the caller's code with a fixed piece of table text appended
            // after it.
            errorInfo.ErrNumber = errorCode + MessageTable.AOdmfoyvyk(12534);
            // TargetSite is null for an exception that was never thrown, and then these fields
            // stay unset.
            System.Reflection.MethodBase method = exception.TargetSite;

            if (method != null)
            {
                errorInfo.NameSpace = method.ReflectedType.Namespace;
                errorInfo.ClassName = method.ReflectedType.Name;
                errorInfo.MethodName = method.Name;
            }

            #region Trap known infrastructure exceptions

            // When the exception's full text starts with "XYZ", the source, message and detail
            // come from the inner exception rather than the outer one, so the logged entry
            // describes the wrapped error.
            if (exception.ToString().StartsWith("XYZ"))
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

            #endregion

            // AppendText creates the file if it does not exist and otherwise adds to its end, so
            // earlier entries are kept.
            System.IO.StreamWriter writer = (System.IO.StreamWriter)System.IO.File.AppendText(LogFileResolver.fVXmEGIDs(MessageTable.AOdmfoyvyk(0)));
            System.Diagnostics.TextWriterTraceListener listener = new System.Diagnostics.TextWriterTraceListener(writer);

            try
            {
                // Trace writes go to every registered listener, so this entry also reaches any
                // listeners added elsewhere, not only the file.
                System.Diagnostics.Trace.Listeners.Add(listener);
                System.Diagnostics.Trace.WriteLine(MessageTable.AOdmfoyvyk(168) + System.DateTime.Now.ToString() + MessageTable.AOdmfoyvyk(168));
                System.Diagnostics.Trace.Indent();
                // The two-argument WriteLine prefixes the message with its category, for example
                // "Error: " followed by the number.
                System.Diagnostics.Trace.WriteLine(errorInfo.ErrNumber, "Error");

                System.Diagnostics.Trace.WriteLine(errorInfo.NameSpace, "NameSpace");
                System.Diagnostics.Trace.WriteLine(errorInfo.ClassName, "Class Name");
                System.Diagnostics.Trace.WriteLine(errorInfo.MethodName, "Method");
                System.Diagnostics.Trace.WriteLine(errorInfo.ErrSource, "Error Source");
                System.Diagnostics.Trace.WriteLine(errorInfo.ErrDescription, "Internal Exception");
                System.Diagnostics.Trace.WriteLine(errorInfo.ErrDetail, MessageTable.AOdmfoyvyk(12792));

                System.Diagnostics.Trace.Unindent();
                System.Diagnostics.Trace.WriteLine("");

                System.Diagnostics.Trace.Flush();
                // Only this listener is flushed here; other registered listeners stay open.
                listener.Flush();
                // Removing the listener before it is closed keeps later Trace writes elsewhere
                // from reaching a closed writer.
                System.Diagnostics.Trace.Listeners.Remove(listener);
            }
            finally
            {
                // Runs even if a write above throws, so the file handle is released in every case.
                listener.Close();
                writer.Close();
            }

            return errorInfo;
        }

    }
}
