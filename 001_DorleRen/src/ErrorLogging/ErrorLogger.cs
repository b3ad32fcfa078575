/*
 * Builds an ErrorInfo from an exception and an ID, appends a formatted record of it to a log file,
 * and returns it. Defining TRACE keeps the Trace calls compiled in, since those methods are
 * conditional on that symbol. The record goes through a listener added to the shared
 * Trace.Listeners for the call, so any other registered listener gets the same lines.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using CachedAppSettings;

namespace ErrorLogging
{
    internal sealed class ErrorLogger : ErrorInfoFactoryBase
    {
        public override ErrorInfo CreateErrorInfo(string pExceptionID, Exception pException)
        {
            ErrorInfo oError;
            MethodBase oMethodBase;

            oError = new ErrorInfo();
            // The ID gets a trailing comma, so "E42" is stored as "E42,".
            oError.ErrNumber = pExceptionID + ",";
            // TargetSite is null for an exception that was never thrown; the lines below are then
            // skipped.
            oMethodBase = pException.TargetSite;
            if (oMethodBase != null)
            {
                oError.NameSpace = oMethodBase.ReflectedType.Namespace; 
                oError.ClassName = oMethodBase.ReflectedType.Name;
                oError.MethodName = oMethodBase.Name;
            }
            // The test runs on the full ToString text, which starts with the exception's type
            // name; on a match, source, message and detail come from the inner exception.
            if (pException.ToString().StartsWith("OraTool.OraToolException"))
            {
                oError.ErrSource = pException.InnerException.Source ;
                oError.ErrDescription = pException.InnerException.Message;
                oError.ErrDetail = pException.InnerException.ToString();
            }
            else
            {
                oError.ErrSource = pException.Source;
                oError.ErrDescription = pException.Message;
                oError.ErrDetail = pException.ToString();
            }

            StreamWriter TextLogStream;
            TextLogStream = System.IO.File.AppendText(AppSettingsLoader.ResolveSetting("ApplicationExceptionsLog.log"));

            TextWriterTraceListener tlsTraceListener;
            tlsTraceListener = new TextWriterTraceListener(TextLogStream);

            try
            {
                Trace.Listeners.Add(tlsTraceListener);

                Trace.WriteLine("=================================" + System.DateTime.Now.ToString() + "=================================");
                Trace.Indent();
                // Each line carries a category prefix, such as "Exception: E42,", indented one
                // level under the timestamp banner.
                Trace.WriteLine(oError.ErrNumber, "Exception");
                Trace.WriteLine(oError.NameSpace, "Namespace");
                Trace.WriteLine(oError.ClassName, "Class");
                Trace.WriteLine(oError.MethodName, "Method");
                Trace.WriteLine(oError.ErrSource, "Source");
                Trace.WriteLine(oError.ErrDescription, "Error Detail");
                Trace.WriteLine(oError.ErrDetail, "Stacktrace");

                Trace.Unindent();
                Trace.WriteLine("");
                Trace.Flush();
                tlsTraceListener.Flush();

                // Removal stops later Trace output elsewhere in the process from reaching this
                // file.
                Trace.Listeners.Remove(tlsTraceListener);
            }
            finally
            {
                // Runs even if a write throws, so the file handle is released.
                tlsTraceListener.Close();
                TextLogStream.Close();
            }

            return oError;
        }
    }
}
