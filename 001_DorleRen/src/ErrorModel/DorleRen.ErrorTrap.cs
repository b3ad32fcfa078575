/*
 * Builds an error record from an exception and appends it to a trace file. ErrorInfo holds seven
 * text fields describing one error, and its constructor passes itself to InitializeInstance before
 * any field is set. ExceptionReporter.BuildErrorInfo fills a new ErrorInfo from the exception's
 * TargetSite, source, message and full text. It then writes every field through a temporary trace
 * listener on a file whose path comes from PathBuilder, and returns the record. TRACE is defined
 * here so that the Trace calls below are compiled in.
 */
#define TRACE

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using ErrorModel;

namespace ErrorModel
{
    internal sealed partial class ErrorInfo
    {
        string errorNumber;
        string nameSpace;
        string className;
        string methodName;
        string source;
        string description;
        string detail;

        internal string ErrNumber
        {
            get { return this.errorNumber; }
            set { this.errorNumber = value; }
        }

        internal string NameSpace
        {
            get { return this.nameSpace; }
            set { this.nameSpace = value; }
        }

        internal string ClassName
        {
            get { return this.className; }
            set { this.className = value; }
        }

        internal string MethodName
        {
            get { return this.methodName; }
            set { this.methodName = value; }
        }

        internal string ErrSource
        {
            get { return this.source; }
            set { this.source = value; }
        }

        internal string ErrDescription
        {
            get { return this.description; }
            set { this.description = value; }
        }

        internal string ErrDetail
        {
            get { return this.detail; }
            set { this.detail = value; }
        }

        public ErrorInfo()
        {
            InitializeInstance(this);
        }
    }
}

namespace ExceptionReporting
{
    internal sealed class ExceptionReporter : ExceptionReporterBase
    {
        /// <summary>
        /// Returns the filled record only after the trace entry is written, so an exception from
        /// opening or writing the file reaches the caller and no record is returned.
        /// </summary>
        public ErrorInfo BuildErrorInfo(string message, Exception exception)
        {
            ErrorInfo    e        = null;
            MethodBase   Member   = null;
            StreamWriter traceLog = null;

            TextWriterTraceListener textWriterTrace = null;

            //•add error object
            e = new ErrorInfo();
            // The error number is the caller's message with Q appended, so "E12" becomes "E12Q".
            e.ErrNumber = message + "Q";

            // TargetSite and its ReflectedType give the namespace, class and method; for an
            // exception that was never thrown TargetSite is null and they stay unset.
            Member       = exception.TargetSite;
            if (Member != null)
            {
                e.NameSpace  = Member.ReflectedType.Namespace;
                e.ClassName  = Member.ReflectedType.Name;
                e.MethodName = Member.Name;
            }

            //•trace error value
            if (exception.ToString().StartsWith("ExecuteReader requires an open and available Connection"))
            {
                // When the exception text begins with that connection message, the inner
                // exception's source, message and text are recorded in place of the outer
                // exception's.
                e.ErrSource      = exception.InnerException.Source;
                e.ErrDescription = exception.InnerException.Message;
                e.ErrDetail      = exception.InnerException.ToString();
            }
            else
            {
                e.ErrSource      = exception.Source;
                e.ErrDescription = exception.Message;
                e.ErrDetail      = exception.ToString();
            }

            // Locking the shared listener collection stops two calls of this method from
            // registering listeners at once, so one call's entry never reaches another call's
            // file.
            lock (Trace.Listeners)
            {
                // AppendText creates the file if it is absent and otherwise appends, so entries
                // accumulate across calls.
                traceLog = File.AppendText(PathBuilder.GetPath(@"tempErrorTrace.txt"));
                textWriterTrace = new TextWriterTraceListener(traceLog);

                try
                {
                    Trace.Listeners.Add(textWriterTrace);
                    Trace.WriteLine("==" + DateTime.Now.ToString() + "==");
                    Trace.Indent();

                    // With a category, each line is written as "category: value", indented one
                    // level under the timestamp header.
                    Trace.WriteLine(e.ErrNumber, "Error Number");
                    Trace.WriteLine(e.NameSpace, "NameSpace");
                    Trace.WriteLine(e.ClassName, "ClassName");
                    Trace.WriteLine(e.MethodName, "MethodName");
                    Trace.WriteLine(e.ErrSource, "Error Source");
                    Trace.WriteLine(e.ErrDescription, "Error Message");
                    Trace.WriteLine(e.ErrDetail, "Error Detail" + "\r\n");
                    Trace.Unindent();
                    Trace.WriteLine("");

                    Trace.Flush();
                    textWriterTrace.Flush();
                    // Removing the listener after flushing keeps later Trace output from going to
                    // a writer that is about to be closed.
                    Trace.Listeners.Remove(textWriterTrace);
                }
                finally
                {
                    // Closing in finally releases the file handle even if a write throws.
                    textWriterTrace.Close();
                    traceLog.Close();
                }
            }

            return e;
        }
    }
}
