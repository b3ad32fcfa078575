/*
 * Turns a caller's code and an exception into an ErrorInfo record, then appends it as a
 * timestamped, indented block to a text file through a trace listener registered only while
 * writing. LogException uses no instance state. TRACE is defined here so the Trace calls are
 * compiled in whatever the build settings.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Diagnostics;
namespace ExceptionLogging
{
    sealed partial class ExceptionLogger : ErrorHandlerBase
    {
        /// <summary>
        /// Bootstrap runs first, so it has finished before this instance is passed to
        /// ShqSayWDJvqMl5XQFBt.
        /// </summary>
        public ExceptionLogger()
        {
            InitializeBootstrap();
            ShqSayWDJvqMl5XQFBt(this);
        }

        internal static void InitializeBootstrap()
        {
            Bootstrapper.faXLA07zj3ZaG();
        }

        public ErrorInfo LogException(String e, Exception i)
        {
            ErrorInfo n = new ErrorInfo();
            // The code gains a "::" suffix: "E42" becomes "E42::", and a null code gives just
            // "::".
            n.ErrNumber = e + "::";
            // An exception never thrown has no TargetSite and leaves these fields unset;
            // ReflectedType is not checked, so one raised from a dynamic method fails here.
            System.Reflection.MethodBase o = i.TargetSite;
            if (o != null)
            {
                n.NameSpace = o.ReflectedType.Namespace;
                n.ClassName = o.ReflectedType.Name;
                n.MethodName = o.Name;
            }
            // When the exception text begins with "at ", the details come from InnerException,
            // which must then be non-null.
            if (i.ToString().StartsWith("at "))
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
            // AppendText creates the file if it is missing and writes at its end. The path is what
            // PathResolver.TsCub5EPi returns for entry 430.
            StreamWriter s = File.AppendText(PathResolver.TsCub5EPi(StringTable.xQUcgYZZuD(430)));
            TextWriterTraceListener t = new TextWriterTraceListener(s);
            try
            {
                // Trace.Listeners is process-wide, so other trace output written during this
                // window also lands in the file.
                Trace.Listeners.Add(t);
                Trace.WriteLine(StringTable.xQUcgYZZuD(598) + DateTime.Now.ToString() + StringTable.xQUcgYZZuD(598));
                Trace.Indent();
                Trace.WriteLine(n.ErrNumber, "Error Number");
                Trace.WriteLine(n.NameSpace, "NameSpace Name");
                Trace.WriteLine(n.ClassName, "Class Name");
                Trace.WriteLine(n.MethodName, "Method Name");
                Trace.WriteLine(n.ErrSource, "Error Source:");
                Trace.WriteLine(n.ErrDescription, "Error Description");
                Trace.WriteLine(n.ErrDetail, "Error Detail");
                Trace.Unindent();
                Trace.WriteLine("");
                Trace.Flush();
                // Only t is flushed; other registered listeners stay open.
                t.Flush();
                Trace.Listeners.Remove(t);
            }
            finally
            {
                t.Close();
                s.Close();
            }

            return n;
        }

    }
}
