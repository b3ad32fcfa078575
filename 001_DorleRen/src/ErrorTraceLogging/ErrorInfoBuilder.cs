/*
 * Turns an exception into an ErrorInfo, appends it as one formatted entry to a log file, and
 * returns it. For a generic ServiceModel FaultException that has an inner exception, the source,
 * description and detail come from the inner exception. The entry is written through the global
 * Trace listeners, so any listener already attached also receives it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using ErrorReporting;


namespace ErrorTraceLogging
{
    sealed class ErrorInfoBuilder : ErrorBuilding.IResultFactory
    {
        public ErrorInfo CreateResult(string EventID, Exception e)
        {
            ErrorInfo er = new ErrorInfo();
            // Example: EventID "E12" gives "E12DS"; a null EventID gives just "DS".
            er.ErrNumber = EventID + "DS";
            er.ErrDetail = e.ToString();
            MethodBase me = e.TargetSite;
            er.ErrDescription = e.Message;
            // TargetSite is null for an exception that was never thrown, and then the three
            // location fields stay null.
            if (me != null)
            {
                er.NameSpace = me.ReflectedType.Namespace;
                er.ClassName = me.ReflectedType.Name;
                er.MethodName = me.Name;
            }
            // This test matches the start of the ToString text, which begins with the full type
            // name. Only the generic FaultException<T> qualifies, not plain FaultException, and
            // the location fields still describe the outer exception.
            if (e.ToString().StartsWith("System.ServiceModel.FaultException`1") && e.InnerException != null)
            {
                er.ErrSource = e.InnerException.Source;
                er.ErrDescription = e.InnerException.Message;
                er.ErrDetail = e.InnerException.ToString();
            }
            else
            {
                er.ErrSource = e.Source;
            }

            StreamWriter swerroltxt = null;
            string _fileNameOl;
            _fileNameOl = PathUtilities.ConfigLoader.ResolveFilePath(Resources.ResourceStrings.qx67IuhTRW(0));
            // Entries are written under the lock that Error takes, so no other entry reaches this
            // file or these listeners meanwhile.
            lock (System.Diagnostics.Trace.Listeners)
            {
                // AppendText creates the file if it is missing and writes at its end.
                swerroltxt = File.AppendText(_fileNameOl);
                TextWriterTraceListener etlErrors = new System.Diagnostics.TextWriterTraceListener(swerroltxt);
                try
                {
                    System.Diagnostics.Trace.Listeners.Add(etlErrors);
                    System.Diagnostics.Trace.WriteLine("\r\n" + System.DateTime.Now.ToString() + "\r\n");
                    System.Diagnostics.Trace.Indent();
                    System.Diagnostics.Trace.WriteLine(er.ErrNumber, "Error No. :");
                    System.Diagnostics.Trace.WriteLine(er.NameSpace, "Name Space :");
                    System.Diagnostics.Trace.WriteLine(er.ClassName, "Class Name:");
                    System.Diagnostics.Trace.WriteLine(er.MethodName, "Method Name :");
                    System.Diagnostics.Trace.WriteLine(er.ErrSource, "Error Source :");
                    System.Diagnostics.Trace.WriteLine(er.ErrDescription, "Error Description :");
                    System.Diagnostics.Trace.WriteLine(er.ErrDetail, "Error Detail :");
                    System.Diagnostics.Trace.Unindent();
                    System.Diagnostics.Trace.WriteLine("");
                    System.Diagnostics.Trace.Flush();
                    etlErrors.Flush();
                    // The listener is removed before finally closes it, so later Trace output does
                    // not reach the closed writer.
                    System.Diagnostics.Trace.Listeners.Remove(etlErrors);
                }
                finally
                {
                    etlErrors.Close();
                    swerroltxt.Close();
                }
            }
            return er;
        }
    }
}
