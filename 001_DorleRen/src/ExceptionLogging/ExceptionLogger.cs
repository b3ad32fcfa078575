/*
 * Builds an error record from an error number and an exception, filling in where the exception was
 * thrown plus its source, message and full text. It then appends that record as an indented block
 * to a log file through a temporary trace listener. When the exception text begins with a certain
 * resource prefix, the inner exception supplies the details instead. Each call opens, writes and
 * closes the file on its own.
 */
using System;
using System.Collections.Generic;
namespace ExceptionLogging
{
    internal sealed class ExceptionLogger : ErrorBuilding.IResultFactory
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ErrorReporting.ErrorInfo CreateResult(string errorNumber, Exception exception)
        {
            ErrorReporting.ErrorInfo info;
            System.Reflection.MethodBase method;
            System.IO.StreamWriter writer;
            System.Diagnostics.TextWriterTraceListener listener;
            info = new ErrorReporting.ErrorInfo();
            // The stored error number is the caller's value with a resource string appended to it.
            info.ErrNumber = errorNumber + Resources.ResourceStrings.qx67IuhTRW(15838);
            // TargetSite is null when the exception was never thrown or its frame is gone; the
            // location fields then stay unset.
            method = exception.TargetSite;
            if (method != null)
            {
                info.NameSpace = method.ReflectedType.Namespace;
                info.ClassName = method.ReflectedType.Name;
                info.MethodName = method.Name;
            }
            // This prefix test decides whose details are recorded: on a match the inner exception
            // gives source, message and detail; otherwise the exception itself does.
            if (exception.ToString().StartsWith(Resources.ResourceStrings.qx67IuhTRW(15570)))
            {
                info.ErrSource = exception.InnerException.Source;
                info.ErrDescription = exception.InnerException.Message;
                info.ErrDetail = exception.InnerException.ToString();
            }
            else
            {
                info.ErrSource = exception.Source;
                info.ErrDescription = exception.Message;
                info.ErrDetail = exception.ToString();
            }
            // AppendText creates the file if it is absent and writes at its end, so entries build
            // up across calls.
            writer = System.IO.File.AppendText(PathUtilities.ConfigLoader.ResolveFilePath(Resources.ResourceStrings.qx67IuhTRW(0)));
            listener = new System.Diagnostics.TextWriterTraceListener(writer);
            try
            {
                // Trace output goes to every registered listener, so this block also reaches any
                // other listener already attached.
                System.Diagnostics.Trace.Listeners.Add(listener);
                System.Diagnostics.Trace.WriteLine(Resources.ResourceStrings.qx67IuhTRW(168) + System.DateTime.Now.ToString() + Resources.ResourceStrings.qx67IuhTRW(168));
                System.Diagnostics.Trace.Indent();
                // Each value is written with a resource string as its category, which Trace prints
                // ahead of the value.
                System.Diagnostics.Trace.WriteLine(info.ErrNumber, Resources.ResourceStrings.qx67IuhTRW(15650));
                System.Diagnostics.Trace.WriteLine(info.NameSpace, Resources.ResourceStrings.qx67IuhTRW(15676));
                System.Diagnostics.Trace.WriteLine(info.ClassName, Resources.ResourceStrings.qx67IuhTRW(15702));
                System.Diagnostics.Trace.WriteLine(info.MethodName, Resources.ResourceStrings.qx67IuhTRW(15728));
                System.Diagnostics.Trace.WriteLine(info.ErrSource, Resources.ResourceStrings.qx67IuhTRW(15754));
                System.Diagnostics.Trace.WriteLine(info.ErrDescription, Resources.ResourceStrings.qx67IuhTRW(15780));
                System.Diagnostics.Trace.WriteLine(info.ErrDetail, Resources.ResourceStrings.qx67IuhTRW(15814));
                System.Diagnostics.Trace.Unindent();
                System.Diagnostics.Trace.WriteLine("");
                System.Diagnostics.Trace.Flush();
                listener.Flush();
                // Removing the listener before it is closed keeps later Trace output from going to
                // a closed writer.
                System.Diagnostics.Trace.Listeners.Remove(listener);
            }
            finally
            {
                // Closing here in finally releases the file handle even if writing throws.
                listener.Close();
                writer.Close();
            }
            return info;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExceptionLogger()
        {
            Bootstrap.StartupHook.Touch();
        }
    }
}
