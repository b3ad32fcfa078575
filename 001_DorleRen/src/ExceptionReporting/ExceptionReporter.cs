/*
 * Builds an ErrorInfo record from a caller's code and an exception and appends it to a text file
 * as a timestamped, indented block. The block is written by a listener that is added to Trace only
 * for the duration of the write. TRACE is defined so the Trace calls stay compiled.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Diagnostics;
namespace ExceptionReporting
{
    sealed class ExceptionReporter : ErrorHandlerBase
    {
        public ExceptionReporter()
        {
            InitializeBootstrap();
        }

        internal static void InitializeBootstrap()
        {
            Bootstrapper.faXLA07zj3ZaG();
        }

        public ErrorInfo uCIKsKBj8x(String e, Exception i)
        {
            ErrorInfo n = new ErrorInfo();
            // For example, the code "E42" is stored as "E42::".
            n.ErrNumber = e + "::";
            // With no TargetSite, which is the case for an exception that was never thrown,
            // NameSpace, ClassName and MethodName stay unset.
            System.Reflection.MethodBase o = i.TargetSite;
            if (o != null)
            {
                n.NameSpace = o.ReflectedType.Namespace;
                n.ClassName = o.ReflectedType.Name;
                n.MethodName = o.Name;
            }
            // Text starting with "at " switches source, message and detail to InnerException.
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
            StreamWriter s = File.AppendText(PathResolver.TsCub5EPi(StringTable.xQUcgYZZuD(430)));
            TextWriterTraceListener t = new TextWriterTraceListener(s);
            try
            {
                Trace.Listeners.Add(t);
                // Entry 598 brackets the local timestamp to mark where each record starts.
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
                t.Flush();
                Trace.Listeners.Remove(t);
            }
            finally
            {
                // This runs even when writing throws, so the file handle is released.
                t.Close();
                s.Close();
            }

            return n;
        }

    }
}
