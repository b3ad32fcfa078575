/*
 * Turns an exception plus an error number into an ErrorInfo and appends a labelled record of it to
 * a log file. It follows the same steps as DetailedExceptionLogger, but appends a different fixed
 * suffix to the number. Location fields come from TargetSite. Message and detail come from the
 * exception, or from its inner exception when the exception's text begins with a set prefix. A
 * listener attached to the global Trace.Listeners collection for the length of one record writes
 * the fields.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using ErrorReporting;
using ErrorForwarding;
using ErrorBuilding;
using Bootstrap;
using PathUtilities;
using Resources;

namespace ExceptionTraceLogging
{
    sealed partial class TraceExceptionLogger : IResultFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)] 
        public ErrorInfo CreateResult(string e, Exception i)
        {
            ErrorInfo o; StreamWriter s; TextWriterTraceListener t; MethodBase p;
            // TargetSite is null when the exception was never thrown; the method, namespace and
            // class fields then stay unset.
            p = i.TargetSite;
            o = new ErrorInfo();
            // The caller's number is joined with a suffix distinct from the one
            // DetailedExceptionLogger uses.
            o.ErrNumber = e + ResourceStrings.qx67IuhTRW(16096);
            if (p != null)
            {
                o.MethodName = p.Name;
                // ReflectedType is the type through which the method was retrieved, which gives
                // the namespace and class name.
                o.NameSpace = p.ReflectedType.Namespace;
                o.ClassName = p.ReflectedType.Name;
            }

            // A matching prefix on the exception text redirects source, message and detail to the
            // inner exception.
            if (i.ToString().StartsWith(ResourceStrings.qx67IuhTRW(15570)))
            {
                o.ErrSource = i.InnerException.Source;
                o.ErrDescription = i.InnerException.Message;
                o.ErrDetail = i.InnerException.ToString();
            }
            else
            {
                o.ErrSource = i.Source;
                o.ErrDescription = i.Message;
                o.ErrDetail = i.ToString();
            }
            // The resolved file is opened for appending, so earlier records are kept.
            s = File.AppendText(ConfigLoader.ResolveFilePath(ResourceStrings.qx67IuhTRW(0)));
            t = new TextWriterTraceListener(s);
            try
            {
                Trace.Listeners.Add(t);
                // Because Trace writes to all registered listeners, this timestamp and the
                // indented, labelled fields reach other listeners too.
                Trace.WriteLine(ResourceStrings.qx67IuhTRW(168) + DateTime.Now.ToString() + ResourceStrings.qx67IuhTRW(168));
                Trace.Indent();
                Trace.WriteLine(o.ErrNumber, ResourceStrings.qx67IuhTRW(15650));
                Trace.WriteLine(o.NameSpace, ResourceStrings.qx67IuhTRW(15676));
                Trace.WriteLine(o.ClassName, ResourceStrings.qx67IuhTRW(15702));
                Trace.WriteLine(o.MethodName, ResourceStrings.qx67IuhTRW(15728));
                Trace.WriteLine(o.ErrSource, ResourceStrings.qx67IuhTRW(15754));
                Trace.WriteLine(o.ErrDescription, ResourceStrings.qx67IuhTRW(15780));
                Trace.WriteLine(o.ErrDetail, ResourceStrings.qx67IuhTRW(15814));
                Trace.Unindent();
                // An empty line marks the end of the record.
                Trace.WriteLine("");
                Trace.Flush();
                // Only this listener is flushed; other registered listeners stay open.
                t.Flush();
                // Detaching the listener stops later Trace calls from writing here.
                Trace.Listeners.Remove(t);
            }
            finally
            {
                // The finally block closes listener and writer even if a write throws.
                t.Close();
                s.Close();
            }
            // The logged ErrorInfo is returned to the caller.
            return o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public TraceExceptionLogger() { StartupHook.Touch(); }
    }
}
