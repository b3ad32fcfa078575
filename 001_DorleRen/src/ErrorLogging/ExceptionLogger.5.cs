/*
 * Turns an exception into an ErrInfo record and appends that record to a log file through the
 * Trace system. Handle fills the record first. It takes location data from the exception's
 * TargetSite, and message data from either the exception or its inner exception. It then attaches
 * a temporary TextWriterTraceListener, writes a header and one labeled line per field, and
 * detaches the listener. The record it returns is the same one it logged.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using DorleRen.Core04.ErrorManage;
using DorleRen.Core04.Utilities;
using ErrorHandling;

namespace ErrorLogging
{
    /// <summary>
    /// 錯誤設定輸出  請勿修改
    /// </summary>
    internal sealed class ExceptionLogger : IExceptionHandler
    {
        /// <summary>
        /// 錯誤輸出
        /// 1.不可修改
        /// 2.修改注意權限
        /// </summary>
        /// <param name="eNum">錯誤數字</param>
        /// <param name="e">錯誤資訊</param>
        /// <returns>回傳錯誤訊息</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ErrInfo Handle(string eNum, Exception e)
        {
            ErrInfo err = new ErrInfo();
            // The stored error number is the caller's number followed by a fixed suffix from the
            // string table.
            err.ErrNumber = eNum + StringTable.Get(14622);

            // TargetSite is null when the exception was never thrown; the namespace, class and
            // method fields then stay unset.
            MethodBase method = e.TargetSite;
            if (method != null)
            {
                err.NameSpace = method.ReflectedType.Namespace;
                err.ClassName = method.ReflectedType.Name;
                err.MethodName = method.Name;
            }

            // When the exception's text starts with the table string at index 14332, source,
            // message and detail come from the inner exception instead of the outer one.
            if (e.ToString().StartsWith(StringTable.Get(14332)))
            {
                err.ErrSource = e.InnerException.Source;
                err.ErrDescription = e.InnerException.Message;
                err.ErrDetail = e.InnerException.ToString();
            }
            else
            {
                err.ErrSource = e.Source;
                err.ErrDescription = e.Message;
                err.ErrDetail = e.ToString();
            }

            // Log
            StreamWriter tw = File.AppendText(FileHelper.MapPath(StringTable.Get(0)));
            TextWriterTraceListener t = new TextWriterTraceListener(tw);
            try
            {
                // Trace.Listeners is shared across the process, so the listener is removed after
                // flushing to keep later Trace output out of this file.
                Trace.Listeners.Add(t);

                Trace.WriteLine(StringTable.Get(168) + DateTime.Now.ToString() + StringTable.Get(168));
                Trace.Indent();

                // 錯誤訊息
                Trace.WriteLine(err.ErrNumber, StringTable.Get(14412));
                Trace.WriteLine(err.NameSpace, StringTable.Get(14438));
                Trace.WriteLine(err.ClassName, StringTable.Get(14464));
                Trace.WriteLine(err.MethodName, StringTable.Get(14490));
                Trace.WriteLine(err.ErrSource, StringTable.Get(14516));
                Trace.WriteLine(err.ErrDescription, StringTable.Get(14542));
                Trace.WriteLine(err.ErrDetail, StringTable.Get(14576));

                Trace.Unindent();
                Trace.WriteLine(StringTable.Get(168));
                Trace.Flush();
                t.Flush();
                Trace.Listeners.Remove(t);
            }
            finally
            {
                // The finally block closes the listener and writer even if writing fails, so each
                // call opens the file and releases it again.
                t.Close();
                tw.Close();
            }

            return err;
        }
    }
}
