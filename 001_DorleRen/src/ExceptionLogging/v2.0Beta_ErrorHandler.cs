/*
 * Turns an exception into a filled ErrorInfo record and appends a labelled entry for it to a log
 * file through System.Diagnostics.Trace. LogException reads the throwing method via TargetSite and
 * picks either the exception or its InnerException for source, message and detail. It then opens
 * the file named by ResolveLogPath, registers a TextWriterTraceListener on the process-wide
 * Trace.Listeners collection, writes a timestamped, indented block, and removes and closes the
 * listener. Most of the small static helpers wrap one cast plus one member access or Trace call.
 * Labels come from rpubWdmGCCPFZuc3cc1.StringTable.OLuExbLcGT by integer index.
 */
namespace ExceptionLogging
{
    /// <summary>
    /// Handles Fatal and non-Fatal Errors
    /// </summary>
    internal sealed partial class ExceptionLogger : qmFbFCbTklVRtFr7VKs.LoggerBase
    {

        /// <summary>
        /// NoInlining keeps this method and each helper below from being inlined by the JIT, so
        /// each runs as its own call frame.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public svaTTZb1jm7ykAXW5IN.ErrorInfo LogException(string
         errorNumber, System.Exception exception)
        {
            // The record is filled step by step and returned even when some of its fields stay
            // null.
            svaTTZb1jm7ykAXW5IN.ErrorInfo errorInfo = new svaTTZb1jm7ykAXW5IN.ErrorInfo();
            System.Reflection.MethodBase method = default(System.Reflection.MethodBase);
            System.IO.StreamWriter writer = default(System.IO.StreamWriter);
            System.Diagnostics.TextWriterTraceListener listener = default(System.Diagnostics.TextWriterTraceListener);

            // The caller's number gets the string-table entry 15228 appended as a suffix. A null
            // errorNumber yields just that suffix, because string concatenation treats null as
            // empty.
            errorInfo.ErrNumber = errorNumber + rpubWdmGCCPFZuc3cc1.StringTable.OLuExbLcGT(15228);
            // TargetSite is null when the exception was never thrown or its throwing method is
            // unknown; the namespace, class and method fields then stay unset.
            method = (System.Reflection.MethodBase)GetTargetSite(exception);
            if (method != null)
            {
                // ReflectedType is the type the method was obtained through. Its Namespace is null
                // for a type in the global namespace, which leaves NameSpace null.
                SetNamespaceName(errorInfo, ((System.Reflection.MemberInfo)method).ReflectedType.Namespace);
                errorInfo.ClassName = (string)GetMemberName(GetReflectedType(method));
                SetMethodName(errorInfo, GetMemberName(method));
            }
            // Exception.ToString normally begins with the outer exception's full type name. This
            // prefix test therefore decides by type text whether the wrapper or its InnerException
            // describes the error.
            if (StartsWithText(((object)exception).ToString(), GetString(14682)))
            {
                // This branch reads InnerException without a null check, so a matching exception
                // must carry an inner one. Otherwise the Source access throws
                // NullReferenceException.
                errorInfo.ErrSource = (string)GetSource(GetInnerException(exception));
                SetErrDescription(errorInfo, GetMessage(exception.InnerException));
                SetErrDetail(errorInfo, ((object)exception.InnerException).ToString());
            }
            else
            {
                // Otherwise the outer exception supplies all three fields. ErrDetail holds the
                // full ToString text, which includes the stack trace and any nested inner
                // exceptions.
                errorInfo.ErrSource = exception.Source;
                errorInfo.ErrDescription = (string)GetMessage(exception);
                errorInfo.ErrDetail = ((object)exception).ToString();
            }

            // File.AppendText creates the file if it is absent and appends otherwise. It runs
            // before the try, so a failure to open leaves no listener registered and nothing to
            // close.
            writer = System.IO.File.AppendText((string)ResolveLogPath(rpubWdmGCCPFZuc3cc1.StringTable.OLuExbLcGT(0)));
            listener = new System.Diagnostics.TextWriterTraceListener(writer);
            try
            {
                // Trace.Listeners is shared by the whole process. While this listener is
                // registered, Trace output from any other code also lands in this file, and each
                // line below also reaches every listener already registered.
                AddTraceListener(GetTraceListeners(), listener);
                // The timestamp sits between two copies of the string at index 168 and uses
                // DateTime.Now formatted with the current culture.
                System.Diagnostics.Trace.WriteLine((string)GetString(168)
                 + System.DateTime.Now.ToString() + (string)GetString(168));
                // Indent raises the global Trace.IndentLevel by one for the field lines below, and
                // UnindentTrace lowers it again, so the two must stay paired.
                IndentTrace();
                // Trace.WriteLine(message, category) writes the category, a colon and then the
                // message, so each field appears after its own label.
                WriteTraceEntry(errorInfo.ErrNumber, GetString(14762));
                System.Diagnostics.Trace.WriteLine((string)GetNamespaceName(errorInfo), (string)GetString(14788));
                WriteTraceEntry(errorInfo.ClassName, rpubWdmGCCPFZuc3cc1.StringTable.OLuExbLcGT(14814));
                WriteTraceEntry(GetMethodName(errorInfo), rpubWdmGCCPFZuc3cc1.StringTable.OLuExbLcGT(14840));
                WriteTraceEntry(errorInfo.ErrSource, GetString(14866));
                System.Diagnostics.Trace.WriteLine((string)GetErrDescription(errorInfo), (string)GetString(14892));
                WriteTraceEntry(GetErrDetail(errorInfo), rpubWdmGCCPFZuc3cc1.StringTable.OLuExbLcGT(14926));
                UnindentTrace();
                // The blank line ends the entry so that consecutive entries in the file stay
                // apart.
                WriteTraceLine("");
                // Flush pushes buffered text from every registered listener into its output before
                // this listener is closed.
                System.Diagnostics.Trace.Flush();
                // Only the listener added here is closed; other registered listeners stay open.
                CloseTraceListener(listener);
                // Removing the listener keeps later Trace output from other code out of this file.
                RemoveTraceListener(GetTraceListeners(), listener);
            }
            finally
            {
                // The finally closes the listener and the writer whether the writes succeeded or
                // threw, so the file handle is released.
                CloseTraceListener(listener);
                CloseWriter(writer);
            }
            return errorInfo;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExceptionLogger()
        {
            // Each construction first calls AppInitializer.PdiBnRkz9SCtY, then passes the new
            // instance to E4nuDhfqIBcIllfK2hT, in that order.
            N7xOXXmRYPFhJIlKDS0.AppInitializer.PdiBnRkz9SCtY();
            E4nuDhfqIBcIllfK2hT(this);

        }    
        /// <summary>
        /// Helpers take and return object and cast inside. An argument of the wrong type throws
        /// InvalidCastException, while a null argument passes the cast but throws
        /// NullReferenceException at the member access.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetTargetSite(object exception)
		{
			return ((System.Exception)exception).TargetSite;
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetNamespaceName(object errorInfo,object value)
		{
			((svaTTZb1jm7ykAXW5IN.ErrorInfo)errorInfo).NameSpace = (string)value;
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Type GetReflectedType(object member)
		{
			// For an inherited method, ReflectedType can be the derived type it was retrieved from
			// rather than the declaring type.
			return ((System.Reflection.MemberInfo)member).ReflectedType;
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetMemberName(object member)
		{
			return ((System.Reflection.MemberInfo)member).Name;
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetMethodName(object errorInfo,object value)
		{
			((svaTTZb1jm7ykAXW5IN.ErrorInfo)errorInfo).MethodName = (string)value;
		}
    
    
        /// <summary>
        /// Looks up the text at index through StringTable.OLuExbLcGT. LogException also calls that
        /// lookup directly, with the same effect.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetString(int index)
		{
			return rpubWdmGCCPFZuc3cc1.StringTable.OLuExbLcGT(index);
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool StartsWithText(object text,object prefix)
		{
			// StartsWith with a string argument compares using the current culture, and a null
			// prefix throws ArgumentNullException.
			return ((string)text).StartsWith((string)prefix);
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetInnerException(object exception)
		{
			return ((System.Exception)exception).InnerException;
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSource(object exception)
		{
			return ((System.Exception)exception).Source;
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetMessage(object exception)
		{
			return ((System.Exception)exception).Message;
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetErrDescription(object errorInfo,object value)
		{
			((svaTTZb1jm7ykAXW5IN.ErrorInfo)errorInfo).ErrDescription = (string)value;
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetErrDetail(object errorInfo,object value)
		{
			((svaTTZb1jm7ykAXW5IN.ErrorInfo)errorInfo).ErrDetail = (string)value;
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ResolveLogPath(object fileName)
		{
			// Passes the file name to LogPathProvider.PjZEgh3iV and returns its result as the path
			// that AppendText opens.
			return dTjYnoILLrgcdwFiIB.LogPathProvider.PjZEgh3iV((string)fileName);
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetTraceListeners()
		{
			// Returns the shared static collection itself, so adds and removes through it change
			// tracing for the whole process.
			return System.Diagnostics.Trace.Listeners;
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int AddTraceListener(object listeners,object listener)
		{
			// Add returns the listener's index in the collection, which LogException ignores.
			return ((System.Diagnostics.TraceListenerCollection)listeners).Add((System.Diagnostics.TraceListener)listener);
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void IndentTrace()
		{
			System.Diagnostics.Trace.Indent();
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void WriteTraceEntry(object message,object category)
		{
			System.Diagnostics.Trace.WriteLine((string)message,(string)category);
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNamespaceName(object errorInfo)
		{
			return ((svaTTZb1jm7ykAXW5IN.ErrorInfo)errorInfo).NameSpace;
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetMethodName(object errorInfo)
		{
			return ((svaTTZb1jm7ykAXW5IN.ErrorInfo)errorInfo).MethodName;
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetErrDescription(object errorInfo)
		{
			return ((svaTTZb1jm7ykAXW5IN.ErrorInfo)errorInfo).ErrDescription;
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetErrDetail(object errorInfo)
		{
			return ((svaTTZb1jm7ykAXW5IN.ErrorInfo)errorInfo).ErrDetail;
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void UnindentTrace()
		{
			System.Diagnostics.Trace.Unindent();
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void WriteTraceLine(object message)
		{
			// Writes without a category. LogException calls it with an empty string to emit a
			// blank line.
			System.Diagnostics.Trace.WriteLine((string)message);
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CloseTrace()
		{
			// Trace.Close flushes and closes every registered listener, not only one.
			System.Diagnostics.Trace.Close();
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RemoveTraceListener(object listeners,object listener)
		{
			((System.Diagnostics.TraceListenerCollection)listeners).Remove((System.Diagnostics.TraceListener)listener);
		}
    
    
        /// <summary>
        /// Closing a TextWriterTraceListener also closes the writer it wraps.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CloseTraceListener(object listener)
		{
			((System.Diagnostics.TraceListener)listener).Close();
		}
    
    
        /// <summary>
        /// TextWriter.Close flushes remaining text and releases the underlying stream.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CloseWriter(object writer)
		{
			((System.IO.TextWriter)writer).Close();
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool AlwaysTrue()
		{
			return true;
		}
    
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool AlwaysFalse()
		{
			return false;
		}
    }
}
