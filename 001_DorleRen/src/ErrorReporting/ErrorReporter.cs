/*
 * Turns an exception and an error code into an ErrorInfo record and appends that record as an
 * indented block to a log file whose path comes from a resource string. BuildErrorInfo fills the
 * record first, then attaches a listener to the shared Trace pipeline just long enough to write
 * the record, and returns the record to the caller. Defining TRACE keeps the Trace calls below,
 * because they are compiled only when that symbol is set.
 */
#define TRACE

using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ErrorReporting
{
    internal sealed partial class ErrorReporter : ErrorHandlerBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ErrorReporter()
        {
            StartupInitializer.RuntimeHelper.Initialize();
            InitializeInstance(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ErrorInfo BuildErrorInfo(string errorCode, Exception error)
        {
            ErrorInfo errorInfo = new ErrorInfo();

            // The error code gets a fixed suffix from the string table before it is stored and
            // logged.
            errorInfo.ErrNumber = errorCode + StringResourceLookup.StringResources.GetString(15650);

            MethodBase targetSite = error.TargetSite;
            if (targetSite != null)
            {
                errorInfo.NameSpace = targetSite.ReflectedType.Namespace;
                errorInfo.ClassName = targetSite.ReflectedType.Name;
                errorInfo.MethodName = targetSite.Name;
            }

            // When the exception text starts with a particular resource string, the inner
            // exception supplies the source, message and detail instead of the outer exception.
            if (error.ToString().StartsWith(StringResourceLookup.StringResources.GetString(14874)))
            {
                errorInfo.ErrSource = error.InnerException.Source;
                errorInfo.ErrDescription = error.InnerException.Message;
                errorInfo.ErrDetail = error.InnerException.ToString();
            }
            else
            {
                errorInfo.ErrSource = error.Source;
                errorInfo.ErrDescription = error.Message;
                errorInfo.ErrDetail = error.ToString();
            }

            // File.AppendText creates the log file if it does not exist and otherwise writes at
            // its end, so earlier entries are kept.
            using (StreamWriter writer =
                File.AppendText(
                    (string)TextHelper.ResolvePath(
                        StringResourceLookup.StringResources.GetString(0)))) // open file
            {
                TextWriterTraceListener listener = new TextWriterTraceListener(writer);

                try
                {
                    // Trace.Listeners is shared by the whole process, so this listener is added
                    // only for this block and removed afterwards; any other registered listeners
                    // receive these lines too.
                    Trace.Listeners.Add(listener);

                    Trace.WriteLine(StringResourceLookup.StringResources.GetString(168) + DateTime.Now.ToString() + StringResourceLookup.StringResources.GetString(168));

                    Trace.Indent();

                    // Each line is written as a category followed by a message, with the resource
                    // string as the category label.
                    Trace.WriteLine(errorInfo.ErrNumber, StringResourceLookup.StringResources.GetString(14954));

                    Trace.WriteLine(errorInfo.NameSpace, StringResourceLookup.StringResources.GetString(14980));
                    Trace.WriteLine(errorInfo.ClassName, StringResourceLookup.StringResources.GetString(15006));

                    Trace.WriteLine(errorInfo.MethodName, StringResourceLookup.StringResources.GetString(15032));
                    Trace.WriteLine(errorInfo.ErrSource, StringResourceLookup.StringResources.GetString(15058));
                    Trace.WriteLine(errorInfo.ErrDescription, StringResourceLookup.StringResources.GetString(15084));
                    Trace.WriteLine(errorInfo.ErrDetail, StringResourceLookup.StringResources.GetString(15118));

                    Trace.Unindent();

                    Trace.WriteLine("");

                    Trace.Flush();
                    listener.Flush();

                    Trace.Listeners.Remove(listener);
                }
                finally
                {
                    listener.Close();
                    writer.Close();
                }
            }

            return errorInfo;
        }
    }
}
