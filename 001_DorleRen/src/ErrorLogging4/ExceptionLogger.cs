/*
 * Builds an ErrorInfo from a message and an exception, appends it to a log file, then returns it.
 * Location fields come from the exception's target site. Source, description and detail come from
 * the inner exception when the exception's text starts with a resource string, and from the
 * exception itself otherwise. The log is written through a listener added briefly to the shared
 * Trace listeners.
 */
using System;
using System.Diagnostics;
using System.IO;
using ErrorBuilding;
using ErrorReporting;
using PathUtilities;
using Resources;
namespace ErrorLogging4
{
    internal sealed class ExceptionLogger : IResultFactory
    {
        public ErrorInfo CreateResult(string InformationMsg, Exception ex)
        {
            ErrorInfo stc = new ErrorInfo();
            stc.ErrNumber = InformationMsg + ResourceStrings.qx67IuhTRW(16346);
            System.Reflection.MethodBase site = ex.TargetSite;
            // TargetSite can be null, for example when the throwing method is unavailable; the
            // location fields then keep their defaults.
            if (site != null)
            {
                stc.NameSpace = site.ReflectedType.Namespace;
                stc.ClassName = site.ReflectedType.Name;
                stc.MethodName = site.Name;
            }
            if (ex.ToString().StartsWith(ResourceStrings.qx67IuhTRW(15570)))
            {
                stc.ErrSource = ex.InnerException.Source;
                stc.ErrDescription = ex.InnerException.Message;
                stc.ErrDetail = ex.InnerException.ToString();
            }
            else
            {
                stc.ErrSource = ex.Source;
                stc.ErrDescription = ex.Message;
                stc.ErrDetail = ex.ToString();
            }
            // AppendText creates the file if it is absent and otherwise appends, so earlier
            // entries are kept.
            StreamWriter w = File.AppendText(ConfigLoader.ResolveFilePath(ResourceStrings.qx67IuhTRW(0)));
            TextWriterTraceListener tw = new TextWriterTraceListener(w);
            try
            {
                // Every other registered Trace listener also receives these lines while this one
                // is attached.
                Trace.Listeners.Add(tw);
                #region LOG UP
                Trace.WriteLine(ResourceStrings.qx67IuhTRW(168) + DateTime.Now.ToString() + ResourceStrings.qx67IuhTRW(168));
                Trace.Indent();
                // The two-argument WriteLine prefixes each value with its category label and a
                // colon.
                Trace.WriteLine(stc.ErrNumber, ResourceStrings.qx67IuhTRW(15650));
                Trace.WriteLine(stc.NameSpace, ResourceStrings.qx67IuhTRW(15676));
                Trace.WriteLine(stc.ClassName, ResourceStrings.qx67IuhTRW(15702));
                Trace.WriteLine(stc.MethodName, ResourceStrings.qx67IuhTRW(15728));
                Trace.WriteLine(stc.ErrSource, ResourceStrings.qx67IuhTRW(15754));
                Trace.WriteLine(stc.ErrDescription, ResourceStrings.qx67IuhTRW(15780));
                Trace.WriteLine(stc.ErrDetail, ResourceStrings.qx67IuhTRW(15814));
                Trace.Unindent();
                Trace.WriteLine("");
                Trace.Flush();
                tw.Flush();
                // Detaching before the finally block closes the writer keeps later Trace calls
                // from writing to a closed stream.
                Trace.Listeners.Remove(tw);
                #endregion
            }
            finally
            {
                tw.Close();
                w.Close();
            }
            return stc;
        }
    }
}
