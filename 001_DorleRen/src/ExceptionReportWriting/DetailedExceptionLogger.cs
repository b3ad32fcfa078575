/*
 * Builds an ErrorInfo from an exception and a caller-supplied error number, then appends a
 * labelled record of it to a log file. CreateResult fills the location fields from TargetSite and
 * takes message and detail from either the exception or its inner exception. Only after that does
 * it open the file. A temporary TextWriterTraceListener writes the record, and it sits in the
 * shared Trace.Listeners collection only while the record is written, so every other registered
 * listener receives the same lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using ErrorReporting;
using Bootstrap;
using ErrorBuilding;
using PathUtilities;
using Resources;

namespace ExceptionReportWriting
{
    sealed class DetailedExceptionLogger : IResultFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)] 
        public ErrorInfo CreateResult(string e, Exception i)
        {
            ErrorInfo o; StreamWriter s; TextWriterTraceListener t; MethodBase p;
            // An exception that was never thrown has no TargetSite; its location stays unset.
            p = i.TargetSite;
            o = new ErrorInfo();
            // The error number is the caller's value with a fixed resource string appended.
            o.ErrNumber = e + ResourceStrings.qx67IuhTRW(16116);
            if (p != null)
            {
                o.MethodName = p.Name;
                // Namespace and class come from ReflectedType, the type through which the method
                // was obtained.
                o.NameSpace = p.ReflectedType.Namespace;
                o.ClassName = p.ReflectedType.Name;
            }
            // When the exception's text starts with a fixed resource prefix, the inner exception
            // supplies source, message and detail instead of the outer one.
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
            // AppendText creates the file at the resolved path if it is absent and writes at its
            // end.
            s = File.AppendText(ConfigLoader.ResolveFilePath(ResourceStrings.qx67IuhTRW(0)));
            t = new TextWriterTraceListener(s);
            try
            {
                Trace.Listeners.Add(t);
                // Each record opens with a local timestamp framed by the same string on both
                // sides; the fields below are indented one level and each carries its own category
                // label.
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
                // A blank line separates this record from the next one appended to the file.
                Trace.WriteLine("");
                Trace.Flush();
                // Only the listener added above is flushed; other registered listeners stay open.
                t.Flush();
                // Removing the listener keeps later Trace output out of this file.
                Trace.Listeners.Remove(t);
            }
            finally
            {
                // Listener and writer are closed even when writing throws, releasing the file on
                // every call.
                t.Close();
                s.Close();
            }
            // The caller receives the same ErrorInfo that was written to the log.
            return o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public DetailedExceptionLogger() { StartupHook.Touch(); }
    }
}
