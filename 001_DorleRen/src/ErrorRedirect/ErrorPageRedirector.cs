/*
 * Turns a caught exception into an error record, writes the record to a log file, and moves the
 * current web request to an error page whose path carries the record's fields.
 * TraceErrorInfoProvider.BuildErrorInfo fills an ErrorInfo from the exception and appends a
 * timestamped, indented block through System.Diagnostics.Trace by attaching a temporary file
 * listener to the process-wide Trace.Listeners. ErrorReportModule.Report passes a record to a new
 * ErrorPageRedirector, which builds a server path from the application root plus every field and
 * calls Server.Transfer. The TRACE symbol is defined because Trace methods are conditional on it
 * and would otherwise be compiled out of this file.
 */
#define TRACE
using System;
using System.Reflection;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
namespace ErrorRedirect {
    /// <summary>
    /// Reporter that, while an ASP.NET request is running, hands the request over to an error page
    /// built from the record.
    /// </summary>
    sealed class ErrorPageRedirector:ErrorReporter {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Report(ErrorInfo e)
        {
            // Outside a request HttpContext.Current is null, and the report is dropped without any
            // output.
            if (HttpContext.Current!= null)
            {
                // Exceptions raised while building the path or during the transfer are caught here
                // and discarded.
                try
                {
                    // The page path starts as the result of QANs0hMSh on string 20 and is then
                    // prefixed with the application root.
                    string _strApplicationPath = sZ9cROQxgeHRNTk0l1.yhMShDhLmCNPH9TGMs.QANs0hMSh(
                    KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(20));
                    // ApplicationPath is "/" for an application at the site root, so length 1
                    // means no separator is needed; for "/shop" the result is "/shop" + separator
                    // + page, while at the root it is "/" + page.
                    if (((HttpContext.Current).Request).ApplicationPath.Length !=
                    1)
                    {
                        _strApplicationPath = ((HttpContext.Current).Request).ApplicationPath +
                        KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14640) + _strApplicationPath;
                    }
                    else
                    {
                        _strApplicationPath = ((HttpContext.Current).Request).ApplicationPath +
                        _strApplicationPath;
                    }
                    // Each field follows its own string from AQfIB4BFsq; a null field adds
                    // nothing, because string concatenation treats null as empty.
                    _strApplicationPath = _strApplicationPath
                    + KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14646) + e.NameSpace
                    + KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14672) + e.ClassName
                    + KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14698) + e.MethodName
                    + KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14726) + e.ErrNumber
                    + KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14752) + e.ErrSource
                    + KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14778) + e.ErrDescription
                    + KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14814) + e.ErrDetail;
                    ((HttpContext.Current).Server).Transfer(_strApplicationPath);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Returns null when no request is running on the current thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentContext()
        {
            return HttpContext.Current;
        }
        /// <summary>
        /// The helpers below cast their object argument, so an argument of the wrong type throws
        /// InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRequest(object e)
        {
            return ((HttpContext)e).Request;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetStringLength(object e)
        {
            return ((string)e).Length;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetApplicationPath(object e)
        {
            return ((HttpRequest)e).ApplicationPath;
        }
        /// <summary>
        /// Null operands are concatenated as empty strings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatPaths(object e, object i)
        {
            return ((string)e) + ((string)i);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThreePaths(object e, object i, object o)
        {
            return ((string)e) + ((string)i) + ((string)o);
        }
        /// <summary>
        /// Same string lookup that Report uses for its separators.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetString(int e)
        {
            return KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNameSpace(object e)
        {
            return ((ErrorInfo)e).NameSpace;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetClassName(object e)
        {
            return ((ErrorInfo)e).ClassName;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetErrSource(object e)
        {
            return ((ErrorInfo)e).ErrSource;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetErrDescription(object e)
        {
            return ((ErrorInfo)e).ErrDescription;
        }
        /// <summary>
        /// Null elements count as empty, but a null array throws ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object JoinStrings(object e)
        {
            return string.Concat((string[])e);
        }
        /// <summary>
        /// Constant result with no condition behind it; IsRedirectBlocked below is its constant
        /// opposite.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsRedirectAllowed()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsRedirectBlocked()
        {
            return false;
        }
        /// <summary>
        /// Report in ErrorReportModule creates a new instance for each report, so this constructor
        /// runs once per error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ErrorPageRedirector()
        {
            Support.SyncPoints.Marker();
        }
    }
}
namespace ErrorTraceProviders {
    using System.Diagnostics;
    using System.Reflection;
    using System.IO;
    /// <summary>
    /// Provider that converts an exception into an ErrorInfo and appends that record to a trace log
    /// file before returning it.
    /// </summary>
    sealed class TraceErrorInfoProvider:ErrorInfoProviderBase {
        /// <summary>
        /// Fills a new record, writes it to the log under a lock, and returns it. If opening or
        /// writing the file throws, the exception reaches the caller and no record is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ErrorInfo BuildErrorInfo
            (
            string strFilename, System.Exception objException)
        {
            ErrorInfo objQFW;MethodBase objMethodBase;
            StreamWriter fileWriteStream; TextWriterTraceListener traceWriter;
            objQFW = new ErrorInfo();
            // ErrNumber holds the file name plus a fixed suffix, not a number; a null file name
            // leaves only the suffix.
            objQFW.ErrNumber = strFilename + KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14840);
            // TargetSite is null for an exception that was never thrown, and the location fields
            // then stay unset; ReflectedType is null for a method with no declaring type, which
            // still throws before the record is filled.
            objMethodBase = objException.TargetSite;
            if (objMethodBase != null)
            {
                objQFW.NameSpace = objMethodBase.ReflectedType.Namespace;
                objQFW.ClassName = objMethodBase.ReflectedType.Name;
                objQFW.MethodName = objMethodBase.Name;
            }
            // Exception.ToString begins with the exception's type name, so this prefix test
            // chooses by the outer exception's type and then takes the details from the wrapped
            // exception. The branch requires InnerException to be non-null. StartsWith(string)
            // compares using the current culture.
            if (objException.ToString().StartsWith(
            KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14332)))
            {
                objQFW.ErrSource = objException.InnerException.Source;
                objQFW.ErrDescription = objException.InnerException.Message;
                objQFW.ErrDetail = objException.InnerException.ToString();
            }
            else
            {
                objQFW.ErrSource = objException.Source;
                objQFW.ErrDescription = objException.Message;
                objQFW.ErrDetail = (objException).ToString();
            }
            // Locking Trace.Listeners keeps two calls of this method from interleaving their
            // blocks or adding and removing listeners at the same time. Trace output also reaches
            // every other registered listener, not only the file.
            lock (Trace.Listeners)
            {
                // AppendText creates the file if it is missing and appends otherwise. If this
                // throws, the lock is released and no listener has been created.
                fileWriteStream = File.AppendText(
                sZ9cROQxgeHRNTk0l1.yhMShDhLmCNPH9TGMs.QANs0hMSh(KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(0)));
                traceWriter = new TextWriterTraceListener(fileWriteStream);
                try
                {
                    Trace.Listeners.Add(traceWriter);
                    // Header line: the local time in current-culture format, with string 168 on
                    // both sides.
                    Trace.WriteLine(KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(168) + (System.DateTime.Now).ToString() + KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(168));
                    // Indent raises the global Trace.IndentLevel so each field line is offset; the
                    // Unindent call below restores it for later Trace output.
                    Trace.Indent();
                    // WriteLine(message, category) writes "category: message", so each field is
                    // labelled with its own string.
                    Trace.WriteLine(objQFW.ErrNumber, KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14412));
                    Trace.WriteLine(
                    objQFW.NameSpace,
                    KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14438));
                    Trace.WriteLine(
                    objQFW.ClassName,
                    KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14464));
                    Trace.WriteLine(objQFW.MethodName, KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14490));
                    Trace.WriteLine(objQFW.ErrSource, KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14516));
                    Trace.WriteLine(
                    objQFW.ErrDescription, KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14542));
                    Trace.WriteLine(objQFW.ErrDetail, KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(14576));
                    Trace.Unindent();
                    // The empty line separates this block from the next one, and Flush pushes
                    // buffered text to all listeners.
                    Trace.WriteLine("");Trace.Flush();
                    traceWriter.Flush();
                    // Removing the listener before it is closed keeps later Trace output from
                    // reaching a closed writer.
                    Trace.Listeners.Remove(traceWriter);
                }
                finally
                {
                    // Closing the TextWriterTraceListener also closes the stream it wraps; the
                    // second close on the already closed StreamWriter is allowed.
                    CloseListener(traceWriter);
                    CloseWriter(fileWriteStream);
                }
            }
            return objQFW; 
        }

        /// <summary>
        /// InitializeBase only calls Support.SyncPoints.Marker.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TraceErrorInfoProvider()
        {
            InitializeBase();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetString(int e)
        {
            return KoMiBlerNp2u7MowlYG.geZlXMyzdyB9lgAmPq0.AQfIB4BFsq(e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object e, object i)
        {
            return ((string)e) + ((string)i);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetErrNumber(object e, object i)
        {
            ((ErrorInfo)e).ErrNumber = (string)i;
        }
        /// <summary>
        /// TargetSite is null for an exception that was never thrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTargetSite(object e)
        {
            return ((System.Exception)e).TargetSite;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Type GetReflectedType(object e)
        {
            return ((MemberInfo)e).ReflectedType;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetNameSpace(object e, object i)
        {
            ((ErrorInfo)e).NameSpace = (string)i;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMemberName(object e)
        {
            return ((MemberInfo)e).Name;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMethodName(object e, object i)
        {
            ((ErrorInfo)e).MethodName = (string)i;
        }
        /// <summary>
        /// StartsWith(string) here is culture-sensitive, like the test in BuildErrorInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringStartsWith(object e, object i)
        {
            return ((string)e).StartsWith((string)i);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetInnerException(object e)
        {
            return ((System.Exception)e).InnerException;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExceptionSource(object e)
        {
            return ((System.Exception)e).Source;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetErrSource(object e, object i)
        {
            ((ErrorInfo)e).ErrSource = (string)i;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object e)
        {
            return ((System.Exception)e).Message;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetErrDescription(object e, object i)
        {
            ((ErrorInfo)e).ErrDescription = (string)i;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetErrDetail(object e, object i)
        {
            ((ErrorInfo)e).ErrDetail = (string)i;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object MapPath(object e)
        {
            return sZ9cROQxgeHRNTk0l1.yhMShDhLmCNPH9TGMs.QANs0hMSh((string)e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTraceListeners()
        {
            return Trace.Listeners;
        }
        /// <summary>
        /// Returns the index at which the listener was added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddTraceListener(object e, object i)
        {
            return ((TraceListenerCollection)e).Add((TraceListener)i);
        }
        /// <summary>
        /// Local time, the same clock as the log header.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.DateTime GetNow()
        {
            return System.DateTime.Now;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void IndentTrace()
        {
            Trace.Indent();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetErrNumber(object e)
        {
            return ((ErrorInfo)e).ErrNumber;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteTrace(object e, object i)
        {
            Trace.WriteLine((string)e,(string)i);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMethodName(object e)
        {
            return ((ErrorInfo)e).MethodName;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetErrorDescription(object e)
        {
            return ((ErrorInfo)e).ErrDescription;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UnindentTrace()
        {
            Trace.Unindent();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteTraceLine(object e)
        {
            Trace.WriteLine((string)e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FlushTrace()
        {
            Trace.Flush();
        }
        /// <summary>
        /// Also closes the writer the listener wraps.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseListener(object e)
        {
            ((TraceListener)e).Close();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseWriter(object e)
        {
            ((System.IO.TextWriter)e).Close();
        }
        /// <summary>
        /// Constant result; IsTraceDisabled below is its constant opposite.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsTraceEnabled()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsTraceDisabled()
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeBase()
        {
            Support.SyncPoints.Marker();
        }
    }
}
namespace ErrorHandling {
    using System.Diagnostics;
    using System.Reflection;
    /// <summary>
    /// Reporter that forwards every record to a new ErrorPageRedirector, so it behaves exactly like
    /// that class, including doing nothing outside a request.
    /// </summary>
    sealed class ErrorReportModule:ErrorReporter {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Report(ErrorInfo e)
        {
            (new ErrorRedirect.ErrorPageRedirector()).Report(e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ErrorReportModule()
        {
            Support.SyncPoints.Marker(); 
        }
        /// <summary>
        /// Both flags below return constants, not configuration.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsEnabled()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsDisabled()
        {
            return false;
        }
    }
}
