/*
 * Turns an exception into an ErrorInfo record and appends that record as an indented block to a
 * text log through the global Trace system. LogException fills the record from the exception's
 * throw site, source, message and text. When the text starts with a stored prefix it switches to
 * the inner exception, and for a listed set of class and namespace pairs it blanks the location
 * fields. It then attaches a temporary listener over the log file, writes the record one field per
 * line, and detaches and closes the listener. The small static helpers are one-step casts and
 * calls used by that method and the constructor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ErrorLogging
{
	internal sealed partial class ExceptionLogger : LoggerBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ErrorInfo LogException(string e, Exception i)
		{
			ErrorInfo o = new ErrorInfo();
			// string.Concat treats a null prefix as empty, so ErrNumber always holds at least the
			// table suffix.
			SetErrorNumber(o, string.Concat(e, (string)GetString(15246)));
			MethodBase targetSite = i.TargetSite;
			// ReflectedType comes from TargetSite, which is null when the exception was never
			// thrown, as with a newed-up Exception passed straight in; the location fields then
			// stay unset.
			if (targetSite != null)
			{
				// The namespace comes from ReflectedType, the same type whose name becomes
				// ClassName on the next line, so the two fields describe one type.
				o.NameSpace = GetDeclaringType(targetSite).Namespace;
				SetClassName(o, GetMemberName(((MemberInfo)targetSite).ReflectedType));
				SetMethodName(o, GetMemberName(targetSite));
			}
			// When the exception's full text starts with this table string, the source, message
			// and detail all come from the inner exception. The location fields set above still
			// describe the outer throw site.
			if (MessageStartsWith(i.ToString(), GetString(14682)))
			{
				SetErrSource(o, GetExceptionSource(i.InnerException));
				o.ErrDescription = ((Exception)GetInnerException(i)).Message;
				SetErrDetail(o, ((object)i.InnerException).ToString());
			}
			else
			{
				SetErrSource(o, i.Source);
				o.ErrDescription = (string)GetExceptionMessage(i);
				SetErrDetail(o, ((object)i).ToString());
				// The null check matters because StringEquals calls Equals on its first argument
				// and would throw on a null method name.
				if (GetMethodName(o) != null && StringEquals(GetMethodName(o), GetString(15282)))
				{
					bool isHiddenLocation =
						(((string)GetClassName(o)).Equals((string)GetString(15310)) && ((string)GetNamespace(o)).Equals((string)GetString(14520)))
						|| (StringEquals(o.ClassName, GetString(1346)) && StringEquals(o.NameSpace, GetString(1282)))
						|| (StringEquals(o.ClassName, GetString(15348)) && StringEquals(GetNamespace(o), GetString(15366)))
						|| (((string)GetClassName(o)).Equals((string)GetString(14478)) && StringEquals(GetNamespace(o), GetString(13754)))
						|| (o.ClassName.Equals((string)GetString(14362)) && StringEquals(o.NameSpace, GetString(13754)))
						|| (StringEquals(GetClassName(o), GetString(14328)) && StringEquals(GetNamespace(o), GetString(13754)))
						|| (((string)GetClassName(o)).Equals((string)GetString(14296)) && StringEquals(o.NameSpace, GetString(13754)));
					// The method name test plus any one of the seven class and namespace pairs
					// overwrites all five location and detail fields with the same table string.
					// ErrNumber and ErrDescription are kept as they were.
					if (isHiddenLocation)
					{
						o.NameSpace = (string)GetString(14520);
						o.ClassName = (string)GetString(14520);
						o.MethodName = (string)GetString(14520);
						SetErrSource(o, GetString(14520));
						o.ErrDetail = (string)GetString(14520);
					}
				}
			}
			// AppendText creates the file if it is absent and appends otherwise, so entries build
			// up across calls.
			StreamWriter streamWriter = File.AppendText(LogPathProvider.GetLogPath((string)GetString(0)));
			TextWriterTraceListener textWriterTraceListener = new TextWriterTraceListener(streamWriter);
			try
			{
				// The listener joins the process-wide collection, so every Trace line written
				// below also reaches any other registered listener.
				Trace.Listeners.Add(textWriterTraceListener);
				// The header line is the local time, in the current culture's default format,
				// placed between two copies of one table string.
				WriteTraceLine(ConcatThree(GetString(168), DateTime.Now.ToString(), GetString(168)));
				Trace.Indent();
				// Trace.WriteLine with a category writes "category: message", giving one labelled
				// line per field.
				WriteTraceLineCategory(o.ErrNumber, GetString(14762));
				WriteTraceLineCategory(GetNamespace(o), GetString(14788));
				WriteTraceLineCategory(o.ClassName, GetString(14814));
				WriteTraceLineCategory(GetMethodName(o), GetString(14840));
				WriteTraceLineCategory(GetErrSource(o), GetString(14866));
				Trace.WriteLine((string)GetErrDescription(o), (string)GetString(14892));
				Trace.WriteLine(o.ErrDetail, (string)GetString(14926));
				// The indent level is shared by all Trace output, so this Unindent has to pair
				// with the Indent above.
				Trace.Unindent();
				// The blank line separates this entry from the next one in the file.
				Trace.WriteLine("");
				Trace.Flush();
				// Only the listener added here is flushed; any other registered listener stays
				// open.
				textWriterTraceListener.Flush();
				RemoveTraceListener(GetTraceListeners(), textWriterTraceListener);
			}
			finally
			{
				// This runs even if writing throws, so the listener and then the file handle are
				// closed.
				textWriterTraceListener.Close();
				streamWriter.Close();
			}
			return o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ExceptionLogger()
		{
			// The application initializer runs before the base logger setup receives this
			// instance.
			InitializeDependencies();
			InitializeLogger(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetErrorNumber(object e, object i)
		{
			((ErrorInfo)e).ErrNumber = (string)i;
		}

		/// <summary>
		/// This returns ReflectedType rather than DeclaringType, so for an inherited member it
		/// gives the type the member was obtained through.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type GetDeclaringType(object e)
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetString(int e)
		{
			return StringTable.GetString(e);
		}

		/// <summary>
		/// The comparison uses the current culture's rules, not ordinal ones.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool MessageStartsWith(object e, object i)
		{
			return ((string)e).StartsWith((string)i);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetExceptionSource(object e)
		{
			return ((Exception)e).Source;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetErrSource(object e, object i)
		{
			((ErrorInfo)e).ErrSource = (string)i;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetInnerException(object e)
		{
			return ((Exception)e).InnerException;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetErrDetail(object e, object i)
		{
			((ErrorInfo)e).ErrDetail = (string)i;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetExceptionMessage(object e)
		{
			return ((Exception)e).Message;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMethodName(object e)
		{
			return ((ErrorInfo)e).MethodName;
		}

		/// <summary>
		/// This is an ordinal comparison, and a null first argument throws NullReferenceException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringEquals(object e, object i)
		{
			return ((string)e).Equals((string)i);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetClassName(object e)
		{
			return ((ErrorInfo)e).ClassName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetNamespace(object e)
		{
			return ((ErrorInfo)e).NameSpace;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatThree(object e, object i, object o)
		{
			return string.Concat((string)e, (string)i, (string)o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteTraceLine(object e)
		{
			Trace.WriteLine((string)e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteTraceLineCategory(object e, object i)
		{
			Trace.WriteLine((string)e, (string)i);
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void UnindentTrace()
		{
			Trace.Unindent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTraceListeners()
		{
			return Trace.Listeners;
		}

		/// <summary>
		/// Remove takes out only the given listener and leaves any others registered.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemoveTraceListener(object e, object i)
		{
			((TraceListenerCollection)e).Remove((TraceListener)i);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeDependencies()
		{
			AppInitializer.Initialize();
		}
	}
}
