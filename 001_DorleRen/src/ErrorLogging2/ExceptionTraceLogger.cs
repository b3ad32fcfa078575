/*
 * Turns a caught exception into an ErrorInfo record and appends that record to a log file as
 * indented trace lines. CreateResult takes the location from the exception's TargetSite. It takes
 * the source, message and detail from the exception, or from its inner exception when the
 * exception text starts with a fixed prefix. IsInternalFrame picks out known namespace and class
 * pairs whose fields are replaced by one fixed string. A trace listener over the file is added
 * only for the write and then removed.
 */
using System;
using System.Collections.Generic;


using System.Reflection;
using System.Data.SqlClient;
using System.Diagnostics;
using SD = System.Data;
using System.IO;


namespace ErrorLogging2
{
    /// <summary>
    /// Supplies error results to ErrorBuilding through IResultFactory, writing each one to the log
    /// as a side effect.
    /// </summary>
    internal sealed class ExceptionTraceLogger : ErrorBuilding.IResultFactory
    {
        /// <summary>
        /// Builds the error record from the caught exception, appends it to the log file and
        /// returns it. Without a TargetSite the namespace, class and method stay unset.
        /// </summary>
        public ErrorReporting.ErrorInfo CreateResult(string e, Exception i)
        {
            ErrorReporting.ErrorInfo o = new ErrorReporting.ErrorInfo();
            // The error number is the caller's code with a fixed suffix appended.
            o.ErrNumber = e + Resources.ResourceStrings.qx67IuhTRW(16134);
            MethodBase p = (MethodBase)i.TargetSite;
            if (p != null)
            {
                o.NameSpace = p.ReflectedType.Namespace;
                o.ClassName = ((MemberInfo)p.ReflectedType).Name;
                o.MethodName = ((MemberInfo)p).Name;
            }

            // In the wrapped case the outer exception still supplies the location fields, while
            // the inner exception supplies the source, message and detail.
            if (i.ToString().StartsWith(Resources.ResourceStrings.qx67IuhTRW(15570)))
            {
                o.ErrSource = (i.InnerException).Source;
                o.ErrDescription = (i.InnerException).Message;
                o.ErrDetail = (i.InnerException).ToString();
            }
            else
            {
                o.ErrSource = i.Source;
                o.ErrDescription = i.Message;
                o.ErrDetail = i.ToString();

                // The location, source and detail are overwritten only when the method name
                // matches and IsInternalFrame agrees, so ErrNumber and ErrDescription are kept.
                if (o.MethodName.Equals(Resources.ResourceStrings.qx67IuhTRW(16170)) && IsInternalFrame(o))
                {
                    o.NameSpace = Resources.ResourceStrings.qx67IuhTRW(15408);
                    o.ClassName = Resources.ResourceStrings.qx67IuhTRW(15408);
                    o.MethodName = Resources.ResourceStrings.qx67IuhTRW(15408);
                    o.ErrSource = Resources.ResourceStrings.qx67IuhTRW(15408);
                    o.ErrDetail = Resources.ResourceStrings.qx67IuhTRW(15408);
                }
            }

            // AppendText creates the resolved file if it is missing and otherwise writes after the
            // existing content.
            StreamWriter sw = File.AppendText(PathUtilities.ConfigLoader.ResolveFilePath(Resources.ResourceStrings.qx67IuhTRW(0)));
            TextWriterTraceListener twtl = new TextWriterTraceListener(sw);

            try
            {
                Trace.Listeners.Add(twtl);

                // A header line holds the local time, framed by the same string on both sides.
                Trace.WriteLine(Resources.ResourceStrings.qx67IuhTRW(168) + DateTime.Now.ToString() + Resources.ResourceStrings.qx67IuhTRW(168));
                Trace.Indent();
                // WriteLine(message, category) writes the category, a colon, then the message.
                Trace.WriteLine(o.ErrNumber, Resources.ResourceStrings.qx67IuhTRW(15650));
                Trace.WriteLine(o.NameSpace, Resources.ResourceStrings.qx67IuhTRW(15676));
                Trace.WriteLine(o.ClassName, Resources.ResourceStrings.qx67IuhTRW(15702));
                Trace.WriteLine(o.MethodName, Resources.ResourceStrings.qx67IuhTRW(15728));
                Trace.WriteLine(o.ErrSource, Resources.ResourceStrings.qx67IuhTRW(15754));
                Trace.WriteLine(o.ErrDescription, Resources.ResourceStrings.qx67IuhTRW(15780));
                Trace.WriteLine(o.ErrDetail, Resources.ResourceStrings.qx67IuhTRW(15814));
                Trace.Unindent();
                Trace.WriteLine("");
                // Flushing before the listener is removed makes sure the buffered lines reach the
                // file.
                Trace.Flush();
                twtl.Flush();

                Trace.Listeners.Remove(twtl);

            }
            finally
            {
                // Runs even if tracing throws, so the listener and file handle are always closed.
                twtl.Close();
                sw.Close();
            }
            return o;
        }

        /// <summary>
        /// Returns true when the class and namespace together equal one of seven fixed pairs, four
        /// of which share a namespace, compared with case-sensitive ordinal equality.
        /// </summary>
        private static bool IsInternalFrame(ErrorReporting.ErrorInfo o)
        {
            string n = o.NameSpace;
            string c = o.ClassName;
            return (c.Equals(Resources.ResourceStrings.qx67IuhTRW(16198)) && n.Equals(Resources.ResourceStrings.qx67IuhTRW(15408)))
                || (c.Equals(Resources.ResourceStrings.qx67IuhTRW(1346)) && n.Equals(Resources.ResourceStrings.qx67IuhTRW(1282)))
                || (c.Equals(Resources.ResourceStrings.qx67IuhTRW(16236)) && n.Equals(Resources.ResourceStrings.qx67IuhTRW(16254)))
                || (c.Equals(Resources.ResourceStrings.qx67IuhTRW(15366)) && n.Equals(Resources.ResourceStrings.qx67IuhTRW(14642)))
                || (c.Equals(Resources.ResourceStrings.qx67IuhTRW(15250)) && n.Equals(Resources.ResourceStrings.qx67IuhTRW(14642)))
                || (c.Equals(Resources.ResourceStrings.qx67IuhTRW(15216)) && n.Equals(Resources.ResourceStrings.qx67IuhTRW(14642)))
                || (c.Equals(Resources.ResourceStrings.qx67IuhTRW(15184)) && n.Equals(Resources.ResourceStrings.qx67IuhTRW(14642)));
        }
    }
}
