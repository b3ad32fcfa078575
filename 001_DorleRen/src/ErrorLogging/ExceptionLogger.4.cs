#define TRACE
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace ErrorLogging
{
    internal sealed class ExceptionLogger : ErrorHandlerBase
    {
        #region "---===Logging===---"
        /// <summary>
        /// Writes the details of an Exception object to the text log file.
        /// </summary>
        /// <param name="errorCode">Error code prefix</param>
        /// <param name="ex">Exception object</param>
        /// <returns>ErrorInfo object holding the logged details</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public ErrorInfo BuildErrorReport(string errorCode, Exception ex)
        {
            ErrorInfo errInformation = new ErrorInfo();
            // TargetSite supplies the namespace, class and method; for an exception that was never
            // thrown it is null and those fields stay unset.
            MethodBase methodInfo = (MethodBase)ex.TargetSite;

            // The error code gets a fixed "000" suffix, so "E12" is reported as "E12000".
            errInformation.ErrNumber = string.Concat(errorCode, "000");
            if (methodInfo != null)
            {
                errInformation.NameSpace = methodInfo.ReflectedType.Namespace;
                errInformation.ClassName = methodInfo.ReflectedType.Name;
                errInformation.MethodName = methodInfo.Name;
            }
            // When the text starts with this string-table entry, the inner exception's details are
            // reported instead, so InnerException must be set.
            if (ex.ToString().StartsWith(StringTable.GetString(16400)))
            {
                errInformation.ErrSource = ex.InnerException.Source;
                errInformation.ErrDescription = ex.InnerException.Message;
                errInformation.ErrDetail = ex.InnerException.ToString();
            }
            else
            {
                errInformation.ErrSource = ex.Source;
                errInformation.ErrDescription = ex.Message;
                errInformation.ErrDetail = ex.ToString();
            }

            #region "======== Text File Log ========
            // The file is appended to, or created if absent, so earlier entries are kept.
            StreamWriter writer = File.AppendText(PathResolver.NormalizePath(StringTable.GetString(430)));
            TextWriterTraceListener tracer = new System.Diagnostics.TextWriterTraceListener(writer);

            try
            {
                // Trace calls only run because TRACE is defined at the top of this file.
                Trace.Listeners.Add(tracer);
                Trace.WriteLine("(" + DateTime.Now.ToString() + ")");
                Trace.Indent();

                Trace.WriteLine(errInformation.ErrNumber, "ErrNumber");
                Trace.WriteLine(errInformation.NameSpace, "NameSpace");
                Trace.WriteLine(errInformation.ClassName, "ClassName");
                Trace.WriteLine(errInformation.MethodName, "Method");
                Trace.WriteLine(errInformation.ErrSource, "Source");
                Trace.WriteLine(errInformation.ErrDescription, "Description");
                Trace.WriteLine(errInformation.ErrDetail, "Detail");
                // The indent level is shared by all Trace output, so it must be restored.
                Trace.Unindent();
                Trace.WriteLine("");
                Trace.Flush();
                // Only this listener is flushed; it is removed afterwards to keep it from being
                // reused.
                tracer.Flush();
                Trace.Listeners.Remove(tracer);
            }
            finally { tracer.Close(); writer.Close(); }
            #endregion

            return errInformation;
        }
        #endregion
    }
}
