/*
 * Turns an exception into an ErrorInfo record and appends it to a log file by briefly attaching a
 * text trace listener to the process-wide Trace listeners, writing a timestamped header and one
 * labelled line per field, then detaching it. The path comes from SettingsLoader, and labels and
 * separators come from StringResources. The static helpers each cast their object arguments and
 * make a single call: field reads or writes, trace writes, or listener add, remove and close.
 * TRACE is defined here so the conditional Trace calls are compiled into this file whatever the
 * build settings.
 */
#define TRACE
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using ConfigCache;
namespace ErrorReporting
{
    internal sealed class ExceptionLogger : LoggerBase
    {
        /// <summary>
        /// Builds the record from the exception, writes it to the log and returns it; e is the
        /// caller's error-number prefix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ErrorInfo BuildErrorInfo(string e, Exception i)
        {
            ErrorInfo n;
            n = new ErrorInfo();
            // The caller's text is joined with a fixed resource suffix to form the error number.
            n.ErrNumber = e + StringResources.Resources.tiDHbGOnjg(17160);
            MethodBase o;
            // TargetSite is null when the exception was never thrown; the namespace, class and
            // method fields then stay unset.
            o = i.TargetSite;
            if (o != null)
            {
                n.NameSpace = o.ReflectedType.Namespace;
                n.ClassName = o.ReflectedType.Name;
                n.MethodName = o.Name;
            }
            // When the exception's string form starts with a given resource prefix, source,
            // message and detail are read from the inner exception rather than the outer one.
            if (i.ToString().StartsWith(StringResources.Resources.tiDHbGOnjg(16400)))
            {
                n.ErrSource = i.InnerException.Source;
                n.ErrDescription = i.InnerException.Message;
                n.ErrDetail = i.InnerException.ToString();
            }
            else
            {
                n.ErrSource = i.Source;
                n.ErrDescription = i.Message;
                n.ErrDetail = i.ToString();
            }
            StreamWriter s;
            // AppendText creates the file if it doesn't exist and otherwise appends to it.
            s = File.AppendText(SettingsLoader.ResolveSetting(StringResources.Resources.tiDHbGOnjg(430)));
            TextWriterTraceListener t;
            t = new TextWriterTraceListener(s);
            try
            {
                // Trace.Listeners is shared by the whole process, so these writes also go to any
                // other listener registered there.
                Trace.Listeners.Add(t);
                Trace.WriteLine(StringResources.Resources.tiDHbGOnjg(598) + DateTime.Now.ToString() + StringResources.Resources.tiDHbGOnjg(598));
                // Indent and Unindent change the global Trace indent level, so they must stay
                // paired or later trace output stays indented.
                Trace.Indent();
                // The two-argument WriteLine writes the category, a colon, then the message.
                Trace.WriteLine(n.ErrNumber, StringResources.Resources.tiDHbGOnjg(16480));
                Trace.WriteLine(n.NameSpace, StringResources.Resources.tiDHbGOnjg(16506));
                Trace.WriteLine(n.ClassName, StringResources.Resources.tiDHbGOnjg(16532));
                Trace.WriteLine(n.MethodName, StringResources.Resources.tiDHbGOnjg(16558));
                Trace.WriteLine(n.ErrSource, StringResources.Resources.tiDHbGOnjg(16584));
                Trace.WriteLine(n.ErrDescription, StringResources.Resources.tiDHbGOnjg(16610));
                Trace.WriteLine(n.ErrDetail, StringResources.Resources.tiDHbGOnjg(16644));
                Trace.Unindent();
                // The blank line separates one entry from the next.
                Trace.WriteLine("");
                Trace.Flush();
                // Only the listener added here is flushed; other registered listeners stay open.
                t.Flush();
                // The listener is detached before its writer is closed, so later trace output
                // doesn't reach the closed writer.
                Trace.Listeners.Remove(t);
                return n;
            }
            finally
            {
                // This runs after the return too, closing the listener and then its stream.
                t.Close();
                s.Close();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetErrorNumber(object e, object i)
        {
            ((ErrorInfo)e).ErrNumber = (string)i;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetReflectedType(object e)
        {
            return ((MemberInfo)e).ReflectedType;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMemberName(object e)
        {
            return ((MemberInfo)e).Name;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringStartsWith(object e, object i)
        {
            return ((string)e).StartsWith((string)i);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetInnerException(object e)
        {
            return ((Exception)e).InnerException;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetErrorDescription(object e, object i)
        {
            ((ErrorInfo)e).ErrDescription = (string)i;
        }
        /// <summary>
        /// Opens the given path for appending, creating the file if it is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object OpenLogFile(object e)
        {
            return File.AppendText((string)e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTraceListeners()
        {
            return Trace.Listeners;
        }
        /// <summary>
        /// Returns the index at which the listener was added to the collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddTraceListener(object e, object i)
        {
            return ((TraceListenerCollection)e).Add((TraceListener)i);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteTraceLine(object e)
        {
            Trace.WriteLine((string)e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void IndentTrace()
        {
            Trace.Indent();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNameSpace(object e)
        {
            return ((ErrorInfo)e).NameSpace;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteTraceMessage(object e, object i)
        {
            Trace.WriteLine((string)e, (string)i);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetErrorSource(object e)
        {
            return ((ErrorInfo)e).ErrSource;
        }
        /// <summary>
        /// Removing only detaches the listener; closing it is a separate call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RemoveTraceListener(object e, object i)
        {
            ((TraceListenerCollection)e).Remove((TraceListener)i);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseTraceListener(object e)
        {
            ((TraceListener)e).Close();
        }
    }
}
