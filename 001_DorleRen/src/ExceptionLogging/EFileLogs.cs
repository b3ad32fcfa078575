/*
 * Turns an exception into an ErrorInfo record and appends that record to a log file, and also
 * routes an ErrorInfo to an ErrorRedirector. CreateResult fills the record first, then writes it
 * through a TextWriterTraceListener that is registered on the global Trace.Listeners only while
 * the entry is written. Both constructors call StartupHook.Touch before doing anything else.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace ExceptionLogging
{
    using ErrorBuilding;
    using ErrorReporting;
    using Resources;

    internal sealed partial class ExceptionReporter : IResultFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ErrorInfo CreateResult(string e, Exception i)
        {
            ErrorInfo result = new ErrorInfo();
            // The error number is the caller's string followed by a fixed resource string, so the
            // same input always gives the same number.
            result.ErrNumber = e + ResourceStrings.qx67IuhTRW(16330);
            MethodBase method = i.TargetSite;
            // An exception that was never thrown has no TargetSite; its location stays unset.
            if (method != null)
            {
                result.NameSpace = method.ReflectedType.Namespace;
                result.ClassName = method.ReflectedType.Name;
                result.MethodName = method.Name;
            }
            // When the exception's text starts with the resource prefix, the source, message and
            // detail come from the inner exception instead, which must then be non-null.
            if (!i.ToString().StartsWith(ResourceStrings.qx67IuhTRW(15570)))
            {
                result.ErrSource = i.Source;
                result.ErrDescription = i.Message;
                result.ErrDetail = i.ToString();
            }
            else
            {
                result.ErrSource = i.InnerException.Source;
                result.ErrDescription = i.InnerException.Message;
                result.ErrDetail = i.InnerException.ToString();
            }

            // File.AppendText creates the file if it is missing and otherwise adds to its end, so
            // earlier entries are kept.
            StreamWriter writer = File.AppendText(
                PathUtilities.ConfigLoader.ResolveFilePath(ResourceStrings.qx67IuhTRW(0)));
            TextWriterTraceListener listener = new TextWriterTraceListener(writer);
            try
            {
                // Trace.Listeners is process-wide, so these lines also reach any other listener
                // registered at the time.
                Trace.Listeners.Add(listener);
                Trace.WriteLine(ResourceStrings.qx67IuhTRW(168) + DateTime.Now.ToString() + ResourceStrings.qx67IuhTRW(168));
                Trace.Indent();
                // Each field is written under its own category label, indented below the timestamp
                // line.
                Trace.WriteLine(result.ErrNumber, ResourceStrings.qx67IuhTRW(15650));
                Trace.WriteLine(result.NameSpace, ResourceStrings.qx67IuhTRW(15676));
                Trace.WriteLine(result.ClassName, ResourceStrings.qx67IuhTRW(15702));
                Trace.WriteLine(result.MethodName, ResourceStrings.qx67IuhTRW(15728));
                Trace.WriteLine(result.ErrSource, ResourceStrings.qx67IuhTRW(15754));
                Trace.WriteLine(result.ErrDescription, ResourceStrings.qx67IuhTRW(15780));
                Trace.WriteLine(result.ErrDetail, ResourceStrings.qx67IuhTRW(15814));
                Trace.Unindent();
                // The blank line separates this entry from the next one.
                Trace.WriteLine("");
                Trace.Flush();
                // Only the file listener added here is flushed; other registered listeners stay
                // open.
                listener.Flush();
                Trace.Listeners.Remove(listener);
            }
            finally
            {
                // The finally block closes the listener and the file even when writing throws.
                listener.Close();
                writer.Close();
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExceptionReporter()
        {
            Bootstrap.StartupHook.Touch();
        }
    }
}


namespace ErrorHandling2
{
    using Bootstrap;
    using ErrorHandling;
    using ErrorPages;
    using ErrorReporting;

    internal sealed class ErrorDispatcher : IRequestHandler
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Handle(ErrorInfo e)
        {
            // A new ErrorRedirector is created on every call, so no handler state carries over
            // between errors.
            IRequestHandler handler = new ErrorRedirector();
            handler.Handle(e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ErrorDispatcher()
        {
            StartupHook.Touch();
        }
    }
}
