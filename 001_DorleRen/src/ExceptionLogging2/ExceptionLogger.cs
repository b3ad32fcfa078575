/*
 * Turns an exception into an ErrorInfo record and appends it as an indented, labelled block to a
 * log file through System.Diagnostics.Trace. The record is filled first, and the field values come
 * from the exception or from its inner exception. A temporary TextWriterTraceListener is then
 * added to the process-wide Trace.Listeners, the block is written, and the listener is removed and
 * closed. The many small static helpers each cast their object arguments to the concrete type and
 * make one member access or call. The labels, the header frame and the log path all come from
 * StringTable.
 */
#pragma warning disable CS8032
#pragma warning disable CS0168
#pragma warning disable CS0169
#pragma warning disable CS0219
#pragma warning disable CS8618
#pragma warning disable CS8600
#pragma warning disable CS8601
#pragma warning disable CS8602
#pragma warning disable CS8603
#pragma warning disable CS8604
#pragma warning disable CS8625
#pragma warning disable CS0282
#pragma warning disable SYSLIB0011
#pragma warning disable CA2211
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.CompilerServices;
namespace ExceptionLogging2
{
    #pragma warning disable
    internal sealed partial class ExceptionLogger : LoggerBase
    {
        /// <summary>
        /// Builds an ErrorInfo from the exception and appends it to the log file as one labelled
        /// block. If the exception has no TargetSite, as for one created but never thrown, the
        /// namespace, class and method fields stay unset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ErrorInfo BuildErrorInfo(string e, Exception i)
        {
            ErrorInfo result = new ErrorInfo();
            // ErrNumber is the caller's text with a fixed table suffix added; a null first
            // argument concatenates as empty, so ErrNumber is then only the suffix.
            SetErrNumber(result, ConcatStrings(e, StringTable.OLuExbLcGT(15190)));
            MethodBase methodBase = i.TargetSite;
            if (methodBase != null)
            {
                result.NameSpace = methodBase.ReflectedType.Namespace;
                SetClassName(result, GetMemberName(GetReflectedType(methodBase)));
                SetMethodName(result, GetMemberName(methodBase));
            }
            // When the exception's full text starts with a fixed table string, source, description
            // and detail are taken from InnerException. In that case InnerException must be
            // non-null, or the member access throws NullReferenceException.
            if (StartsWithText(i.ToString(), StringTable.OLuExbLcGT(14682)))
            {
                SetErrSource(result, GetSource(GetInnerException(i)));
                result.ErrDescription = (string)GetMessage(i.InnerException);
                SetErrDetail(result, i.InnerException.ToString());
            }
            else
            {
                // Otherwise all three fields describe the outer exception itself.
                SetErrSource(result, i.Source);
                SetErrDescription(result, GetMessage(i));
                SetErrDetail(result, i.ToString());
            }
            // File.AppendText creates the file if it is missing and appends to it if it exists.
            // The path comes from LogPathProvider given table entry 0.
            StreamWriter streamWriter = File.AppendText(LogPathProvider.PjZEgh3iV(StringTable.OLuExbLcGT(0)));
            // While this listener is registered, every Trace write goes to this file and to any
            // other listener already in the collection.
            TextWriterTraceListener textWriterTraceListener = new TextWriterTraceListener(streamWriter);
            // The Remove call sits inside try, so removal happens only when the writes complete.
            // The finally block closes the listener and the writer on both paths.
            try
            {
                ((TraceListenerCollection)GetTraceListeners()).Add(textWriterTraceListener);
                // The header is the local timestamp, framed on both sides by the same table
                // string.
                WriteTrace(string.Concat((string)GetString(168), GetNow().ToString(), (string)GetString(168)));
                // The indent applies to the field lines that follow, and UnindentTrace must
                // balance it before the blank separator line.
                IndentTrace();
                // Trace.WriteLine(message, category) writes the category as a prefix, so each
                // field appears after its table label.
                Trace.WriteLine(result.ErrNumber, StringTable.OLuExbLcGT(14762));
                Trace.WriteLine(result.NameSpace, (string)GetString(14788));
                Trace.WriteLine((string)GetClassName(result), StringTable.OLuExbLcGT(14814));
                WriteTraceLabeled(result.MethodName, StringTable.OLuExbLcGT(14840));
                WriteTraceLabeled(result.ErrSource, GetString(14866));
                Trace.WriteLine(result.ErrDescription, (string)GetString(14892));
                WriteTraceLabeled(result.ErrDetail, StringTable.OLuExbLcGT(14926));
                UnindentTrace();
                // The blank line keeps successive error blocks apart in the file.
                Trace.WriteLine("");
                FlushTrace();
                // Only the listener added here is flushed; other registered listeners stay open.
                textWriterTraceListener.Flush();
                // The listener is removed before it is closed, so later Trace output from
                // elsewhere does not reach a closed writer.
                Trace.Listeners.Remove(textWriterTraceListener);
            }
            finally
            {
                // The listener is closed before the stream writer it wraps.
                textWriterTraceListener.Close();
                CloseWriter(streamWriter);
            }
            // The caller gets the filled record back only after the block has been written.
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExceptionLogger()
        {
            // This follows the same order as the other constructor: the static initializer runs
            // before CompleteConstruction receives the instance.
            InitializeBase();
            CompleteConstruction(this);
        }
        /// <summary>
        /// Each helper from here down casts its object arguments, so a wrong argument type throws
        /// InvalidCastException at that point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object e, object i)
        {
            return (string)e + (string)i;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetErrNumber(object e, object i)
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
        internal static void SetClassName(object e, object i)
        {
            ((ErrorInfo)e).ClassName = (string)i;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMethodName(object e, object i)
        {
            ((ErrorInfo)e).MethodName = (string)i;
        }
        /// <summary>
        /// String.StartsWith(string) compares using the current culture, so the branch above can
        /// depend on culture settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StartsWithText(object e, object i)
        {
            return ((string)e).StartsWith((string)i);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetInnerException(object e)
        {
            return ((Exception)e).InnerException;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSource(object e)
        {
            return ((Exception)e).Source;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetErrSource(object e, object i)
        {
            ((ErrorInfo)e).ErrSource = (string)i;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMessage(object e)
        {
            return ((Exception)e).Message;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetErrDetail(object e, object i)
        {
            ((ErrorInfo)e).ErrDetail = (string)i;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetErrDescription(object e, object i)
        {
            ((ErrorInfo)e).ErrDescription = (string)i;
        }
        /// <summary>
        /// The collection is static and shared across the process, which is why the listener added
        /// above must be removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTraceListeners()
        {
            return Trace.Listeners;
        }
        /// <summary>
        /// This returns the same value as calling StringTable.OLuExbLcGT directly, and both forms
        /// are used above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetString(int e)
        {
            return StringTable.OLuExbLcGT(e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetNow()
        {
            // The header timestamp uses local time, not UTC.
            return DateTime.Now;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteTrace(object e)
        {
            Trace.WriteLine((string)e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void IndentTrace()
        {
            Trace.Indent();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetClassName(object e)
        {
            return ((ErrorInfo)e).ClassName;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteTraceLabeled(object e, object i)
        {
            Trace.WriteLine((string)e, (string)i);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UnindentTrace()
        {
            Trace.Unindent();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FlushTrace()
        {
            Trace.Flush();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseWriter(object e)
        {
            ((TextWriter)e).Close();
        }
        /// <summary>
        /// This calls the same static AppInitializer method as ErrorReportForwarder does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeBase()
        {
            AppInitializer.PdiBnRkz9SCtY();
        }
    }
}
