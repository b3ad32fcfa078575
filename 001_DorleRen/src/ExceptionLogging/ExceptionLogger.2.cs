/*
 * Turns an exception into an ErrorInfo and appends it as a timestamped, indented block to a trace
 * log file. The error number, the reflected namespace, class and method, and the source, message
 * and detail are filled in first. They are then written through a listener that sits on an
 * appended stream. That listener is briefly added to the shared Trace.Listeners, written to,
 * flushed and removed, so any other listeners registered at that moment get the same lines. The
 * returned ErrorInfo holds exactly the values that were logged.
 */
#define TRACE

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace ExceptionLogging
{
    internal sealed class ExceptionLogger : ExceptionHandlerBase
    {
        /// <summary>
        /// Catch any exception and update the error object
        /// </summary>
        /// <param name="ErrorNumber">Error Number</param>
        /// <param name="exception">Exception</param>
        /// <returns>Error with all fields</returns>
        public ErrorInfo LogException(string ErrorNumber, Exception exception)
        {
            // get class and method name that exception caused on 
            ErrorInfo errorObject = new ErrorInfo();
            // The caller's number gets a fixed suffix appended, so "E1" is stored as "E1My()".
            errorObject.ErrNumber = ErrorNumber + "My()";

            // TargetSite is null for an exception that was never thrown; these fields then stay
            // unset.
            MemberInfo memberInfo = exception.TargetSite;
            if (memberInfo != null)
            {
                // ReflectedType is the type the failing member was reached through.
                errorObject.NameSpace = memberInfo.ReflectedType.Namespace;
                errorObject.ClassName = memberInfo.ReflectedType.Name;
                errorObject.MethodName = memberInfo.Name;
            }

            StreamWriter streamWriter;
            TextWriterTraceListener textWriterTraceListener;
            
            // Exception text starting with "In Method:" marks a wrapper whose inner exception
            // holds the real error, so InnerException must be non-null on this path.
            if (exception.ToString().StartsWith("In Method:"))
            {
                errorObject.ErrSource = exception.InnerException.Source;
                errorObject.ErrDescription = exception.InnerException.Message;
                errorObject.ErrDetail = exception.InnerException.ToString();
            }
            else
            {
                errorObject.ErrSource = exception.Source;
                errorObject.ErrDescription = exception.Message;
                errorObject.ErrDetail = exception.ToString();
            }

            // File.AppendText creates the file if it is missing and otherwise adds to its end.
            streamWriter = File.AppendText(LogFileResolver.fVXmEGIDs("C:\\Trace.log"));
            textWriterTraceListener = new System.Diagnostics.TextWriterTraceListener(streamWriter);

            try
            {
                Trace.Listeners.Add(textWriterTraceListener);
                Trace.WriteLine("==========" + DateTime.Now.ToString() + "==========");
                Trace.Indent();
                // The second argument is written as a category before the value, so each label
                // precedes its field.
                Trace.WriteLine(errorObject.ErrNumber, "Error Number:       \t");
                Trace.WriteLine(errorObject.NameSpace, "Namespace:          \t");
                Trace.WriteLine(errorObject.ClassName, "Class Name:         \t");
                Trace.WriteLine(errorObject.MethodName, "Method Name:        \t");
                Trace.WriteLine(errorObject.ErrSource, "Error Source:       \t");
                Trace.WriteLine(errorObject.ErrDescription, "Error Description:  \t");
                Trace.WriteLine(errorObject.ErrDetail, "Error Details:      \t");
                Trace.Unindent();
                Trace.WriteLine("");
                Trace.Flush();
                textWriterTraceListener.Flush();
                // Removing the listener before it is closed in the finally block keeps later Trace
                // calls off a closed writer.
                Trace.Listeners.Remove(textWriterTraceListener);
            }
            finally
            {
                textWriterTraceListener.Close();
                streamWriter.Close();
            }

            return errorObject;
        }
    }
}
