#define TRACE

namespace ExceptionReporting
{
    using CachedAppSettings;
    using iVfOpMjbR2TgBR90qB0;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using VxJLuZjJWx9HLpL2sPA;

    /// <summary>
    /// Builds an error record from an exception and appends it, time-stamped, to the log file named
    /// in configuration.
    /// </summary>
    internal sealed class ExceptionReporter : ErrorInfoFactoryBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ErrorInfo BuildErrorRecord(string errorCode, Exception exception)
        {
            ErrorInfo e2 = new ErrorInfo();
            e2.ErrNumber = errorCode + Resources.Messages.uVkW5NvGRQ(14840);

            // TargetSite is null for an exception that was never thrown; these fields stay unset.
            MethodBase targetSite = exception.TargetSite;
            if (targetSite != null)
            {
                e2.NameSpace = targetSite.ReflectedType.Namespace;
                e2.ClassName = targetSite.ReflectedType.Name;
                e2.MethodName = targetSite.Name;
            }

            // A wrapped web error is recognised by the prefix of its text; its inner exception
            // then supplies source, message and detail.
            if (exception.ToString().StartsWith(Resources.Messages.uVkW5NvGRQ(14332)))
            {
                e2.ErrSource = exception.InnerException.Source;
                e2.ErrDescription = exception.InnerException.Message;
                e2.ErrDetail = exception.InnerException.ToString();
            }
            else
            {
                e2.ErrSource = exception.Source;
                e2.ErrDescription = exception.Message;
                e2.ErrDetail = exception.ToString();
            }

            // AppendText creates the file when absent; it must be opened before the listener,
            // which writes through it.
            StreamWriter w = File.AppendText(AppSettingsLoader.ResolveSetting(Resources.Messages.uVkW5NvGRQ(0)));
            TextWriterTraceListener listener = new TextWriterTraceListener(w);

            try
            {
                // The listener is added only for this record and removed afterwards, so other
                // trace output never reaches this file.
                Trace.Listeners.Add(listener);
                Trace.WriteLine(string.Concat(Resources.Messages.uVkW5NvGRQ(168), DateTime.Now.ToString(), Resources.Messages.uVkW5NvGRQ(168)));
                Trace.Indent();
                Trace.WriteLine(e2.ErrNumber, Resources.Messages.uVkW5NvGRQ(14412));
                Trace.WriteLine(e2.NameSpace, Resources.Messages.uVkW5NvGRQ(14438));
                Trace.WriteLine(e2.ClassName, Resources.Messages.uVkW5NvGRQ(14464));
                Trace.WriteLine(e2.MethodName, Resources.Messages.uVkW5NvGRQ(14490));
                Trace.WriteLine(e2.ErrSource, Resources.Messages.uVkW5NvGRQ(14516));
                Trace.WriteLine(e2.ErrDescription, Resources.Messages.uVkW5NvGRQ(14542));
                Trace.WriteLine(e2.ErrDetail, Resources.Messages.uVkW5NvGRQ(14576));
                Trace.Unindent();
                Trace.WriteLine("");
                Trace.Flush();
                // Only this listener is flushed; other registered listeners stay open.
                listener.Flush();
                Trace.Listeners.Remove(listener);
            }
            finally
            {
                // Runs even when a write throws, so the file handle is always released.
                listener.Close();
                w.Close();
            }

            return e2;
        }
    }
}
