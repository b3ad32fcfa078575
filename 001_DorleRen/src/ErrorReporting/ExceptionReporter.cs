/*
 * Turns a caught exception into an ErrorInfo record and appends that record as an indented block
 * to a log file through the System.Diagnostics trace system. BuildErrorInfo first fills the record
 * from the exception, or from its inner exception when the exception's text starts with a prefix
 * from MessageTable. It then attaches a temporary TextWriterTraceListener to the process-wide
 * Trace.Listeners, writes a timestamped header and one labelled line per field, and detaches and
 * closes the listener and file. The static helpers each wrap one cast and member access or library
 * call. Defining TRACE keeps the Trace calls, which are conditional on that symbol, in the
 * compiled code.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Web;
namespace ErrorReporting
{
    /// <summary>
    /// Holds no state between calls, so each BuildErrorInfo call opens, writes and closes the log
    /// file on its own.
    /// </summary>
    internal sealed class ExceptionReporter : ExceptionHandlerBase
    {
        /// <summary>
        /// If the exception was never thrown, TargetSite is null and the namespace, class and
        /// method fields stay unset.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ErrorInfo BuildErrorInfo(string errNumber, System.Exception exception)
        {
            // Fields never assigned stay null, and the trace lines for them then carry only their
            // category label.
            ErrorInfo info = new ErrorInfo();
            // The record's number is errNumber followed by the text for id 13056; string.Concat
            // treats a null errNumber as empty, so the number is then just that suffix.
            SetErrNumber(info, ConcatStrings(errNumber, MessageTable.AOdmfoyvyk(13056)));
            // TargetSite is the method that threw; namespace and class come from ReflectedType,
            // the type that method was obtained through.
            System.Reflection.MethodBase site = (System.Reflection.MethodBase)GetTargetSite(exception);
            if (site != null)
            {
                // Namespace is null for a type declared outside any namespace, and that null is
                // stored as is.
                SetNameSpace(info, GetReflectedType(site).Namespace);
                info.ClassName = (string)GetMemberName(GetReflectedType(site));
                SetMethodName(info, GetMemberName(site));
            }
            // When exception.ToString() starts with the text for id 12548, source, description and
            // detail come from the inner exception instead; InnerException is dereferenced here
            // without a check, so this branch needs the exception to carry one.
            if (StartsWithText(exception.ToString(), MessageTable.AOdmfoyvyk(12548)))
            {
                SetErrSource(info, GetSource(exception.InnerException));
                info.ErrDescription = (string)GetMessage(GetInnerException(exception));
                info.ErrDetail = GetInnerException(exception).ToString();
            }
            else
            {
                // Otherwise all three come from the exception itself, and ErrDetail holds its full
                // ToString text, including type, message, stack trace and any inner exceptions.
                info.ErrSource = exception.Source;
                info.ErrDescription = exception.Message;
                info.ErrDetail = exception.ToString();
            }
            // The log path is the text for id 0 passed through LogFileResolver.fVXmEGIDs;
            // File.AppendText creates a missing file and otherwise writes at its end, so earlier
            // entries are kept. If opening throws, no listener has been added yet.
            System.IO.StreamWriter writer = (System.IO.StreamWriter)OpenAppendWriter(LogFileResolver.fVXmEGIDs((string)LookupText(0)));
            System.Diagnostics.TextWriterTraceListener listener = new System.Diagnostics.TextWriterTraceListener((System.IO.TextWriter)writer);
            try
            {
                ((System.Diagnostics.TraceListenerCollection)GetTraceListeners()).Add(listener);
                // The header puts the text for id 168 on both sides of DateTime.Now, formatted as
                // local time in the current culture.
                WriteTraceLine(string.Concat((string)LookupText(168), System.DateTime.Now.ToString(), (string)LookupText(168)));
                // Indent raises the global Trace.IndentLevel, so the field lines below are written
                // indented until Unindent.
                System.Diagnostics.Trace.Indent();
                // Each field becomes one line of the form "category: value", with the category
                // text taken from MessageTable.
                WriteTraceEntry(GetErrNumber(info), MessageTable.AOdmfoyvyk(12628));
                WriteTraceEntry(GetNameSpace(info), LookupText(12654));
                WriteTraceEntry(GetClassName(info), LookupText(12680));
                WriteTraceEntry(GetMethodName(info), MessageTable.AOdmfoyvyk(12706));
                WriteTraceEntry(GetErrSource(info), MessageTable.AOdmfoyvyk(12732));
                WriteTraceEntry(GetErrDescription(info), MessageTable.AOdmfoyvyk(12758));
                // The detail text spans many lines; only its first line gets the category label
                // and indent, and the stack trace lines follow unlabelled.
                System.Diagnostics.Trace.WriteLine((string)GetErrDetail(info), MessageTable.AOdmfoyvyk(12792));
                // Restoring the level before the blank separator line lets the next entry's header
                // start at the earlier indent.
                System.Diagnostics.Trace.Unindent();
                WriteTraceLine("");
                // Trace.Flush flushes every listener in the shared collection, not just the one
                // added here.
                FlushTrace();
                // Only the listener added here is flushed; other registered listeners stay open.
                listener.Flush();
                // Removing the listener before the finally closes it keeps later Trace calls
                // elsewhere in the process from reaching a closed writer.
                RemoveTraceListener(System.Diagnostics.Trace.Listeners, listener);
            }
            finally
            {
                // Runs even when a trace write throws, so the file handle is released; closing the
                // writer after the listener has no further effect on the StreamWriter.
                CloseTraceListener(listener);
                CloseWriter(writer);
            }
            // The returned record is the same object whose fields were just logged.
            return info;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExceptionReporter()
        {
            // Runs DependencyBootstrap.uea5siczEJV2J on every construction, before any instance
            // method can be used.
            InitializeDependencies();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            // Both arguments must be strings or null; any other type throws InvalidCastException.
            return string.Concat((string)first, (string)second);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetErrNumber(object info, object value)
        {
            ((ErrorInfo)info).ErrNumber = (string)value;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTargetSite(object exception)
        {
            return ((System.Exception)exception).TargetSite;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Type GetReflectedType(object member)
        {
            return ((System.Reflection.MemberInfo)member).ReflectedType;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetNameSpace(object info, object value)
        {
            ((ErrorInfo)info).NameSpace = (string)value;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetMemberName(object member)
        {
            // For a Type this is the simple name without namespace or enclosing type, e.g.
            // "List`1" for a generic list.
            return ((System.Reflection.MemberInfo)member).Name;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetMethodName(object info, object value)
        {
            ((ErrorInfo)info).MethodName = (string)value;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool StartsWithText(object text, object prefix)
        {
            // StartsWith with a string argument compares using the current culture; an empty
            // prefix matches every text, and a null text throws.
            return ((string)text).StartsWith((string)prefix);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSource(object exception)
        {
            return ((Exception)exception).Source;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetErrSource(object info, object value)
        {
            ((ErrorInfo)info).ErrSource = (string)value;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetInnerException(object exception)
        {
            // Returns null when there is no inner exception; callers in BuildErrorInfo use the
            // result directly.
            return ((System.Exception)exception).InnerException;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetMessage(object exception)
        {
            return ((Exception)exception).Message;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object LookupText(int id)
        {
            // Only forwards the id; every label, the header marker and the log name pass through
            // here or MessageTable directly.
            return MessageTable.AOdmfoyvyk(id);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenAppendWriter(object path)
        {
            // The caller owns the returned UTF-8 StreamWriter and must close it.
            return File.AppendText((string)path);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTraceListeners()
        {
            // Returns the process-wide static collection, so adding or removing here affects all
            // Trace output.
            return Trace.Listeners;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteTraceLine(object message)
        {
            Trace.WriteLine((string)message);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetErrNumber(object info)
        {
            return ((ErrorInfo)info).ErrNumber;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteTraceEntry(object message, object category)
        {
            // With a non-null category the listener writes the category, ": ", then the message; a
            // null message leaves just the label.
            System.Diagnostics.Trace.WriteLine((string)message, (string)category);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetNameSpace(object info)
        {
            return ((ErrorInfo)info).NameSpace;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetClassName(object info)
        {
            return ((ErrorInfo)info).ClassName;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetMethodName(object info)
        {
            return ((ErrorInfo)info).MethodName;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetErrSource(object info)
        {
            return ((ErrorInfo)info).ErrSource;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetErrDescription(object info)
        {
            return ((ErrorInfo)info).ErrDescription;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetErrDetail(object info)
        {
            return ((ErrorInfo)info).ErrDetail;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void FlushTrace()
        {
            System.Diagnostics.Trace.Flush();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RemoveTraceListener(object listeners, object listener)
        {
            ((System.Diagnostics.TraceListenerCollection)listeners).Remove((System.Diagnostics.TraceListener)listener);
        }
        /// <summary>
        /// Closing a TextWriterTraceListener also closes the writer it wraps.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseTraceListener(object listener)
        {
            ((TraceListener)listener).Close();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseWriter(object writer)
        {
            ((TextWriter)writer).Close();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeDependencies()
        {
            // Static, so it needs no instance; the constructor is its caller here.
            DependencyBootstrap.uea5siczEJV2J();
        }
    }
}
