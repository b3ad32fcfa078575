/*
 * Turns an exception and an error number into an ErrorInfo record and appends that record to a
 * text file through System.Diagnostics.Trace. CreateErrorInfo first fills the fields from the
 * exception, or from its inner exception when the text matches a prefix. It then attaches a file
 * listener to the shared Trace.Listeners, writes each field as a category-labelled line, flushes,
 * detaches the listener and closes the file. Defining TRACE here makes the Trace calls compile in
 * this file.
 */
#define TRACE

using System;
using Hbjy18TchLVpBhnExK;
using lCGWHPPFE8dXI7DPW3r;
using WGGIlb6EwMYma16gT1;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Ut0SlQRnPOdsX6gtUL;

namespace ErrorHandling
{
    sealed class FileTraceErrorHandler : ErrorHandlerBase
    {
        public ErrorInfo CreateErrorInfo(string errorNumber, Exception exception)
        {
            ErrorInfo errorInfo = new ErrorInfo();

            errorInfo.ErrNumber = errorNumber + ResourceStrings.rpOt6qHKYo(13094);

            MethodBase targetSite = exception.TargetSite;
            // When TargetSite is null, the namespace, class and method fields stay unset.
            if (targetSite != null)
            {
                errorInfo.NameSpace = targetSite.ReflectedType.Namespace;
                errorInfo.ClassName = targetSite.ReflectedType.Name;
                errorInfo.MethodName = targetSite.Name;
            }

            // If the exception's text starts with the prefix from
            // ResourceStrings.rpOt6qHKYo(12548), the source, message and detail are taken from the
            // inner exception instead.
            if (exception.ToString().StartsWith(ResourceStrings.rpOt6qHKYo(12548)) == true)
            {
                errorInfo.ErrSource = exception.InnerException.Source;
                errorInfo.ErrDescription = exception.InnerException.Message;
                errorInfo.ErrDetail = exception.InnerException.ToString();
            }
            else
            {
                errorInfo.ErrSource = exception.Source;
                errorInfo.ErrDescription = exception.Message;
                errorInfo.ErrDetail = exception.ToString();
            }

            StreamWriter sw = File.AppendText(TextEncodingHelper.qQAtwqnjs(ResourceStrings.rpOt6qHKYo(0)));
            TextWriterTraceListener textWriterTraceListener = new TextWriterTraceListener(sw);

            try
            {
                // Trace.Listeners is process-wide, so while this listener is attached, any other
                // Trace output also goes to this file.
                Trace.Listeners.Add(textWriterTraceListener);
                Trace.WriteLine(ResourceStrings.rpOt6qHKYo(168) + DateTime.Now.ToString() + ResourceStrings.rpOt6qHKYo(168));
                Trace.Indent();

                // The two-argument WriteLine writes the second argument as a category label in
                // front of each value.
                Trace.WriteLine(errorInfo.ErrNumber, ResourceStrings.rpOt6qHKYo(12628));
                Trace.WriteLine(errorInfo.NameSpace, ResourceStrings.rpOt6qHKYo(12654));
                Trace.WriteLine(errorInfo.ClassName, ResourceStrings.rpOt6qHKYo(12680));
                Trace.WriteLine(errorInfo.MethodName, ResourceStrings.rpOt6qHKYo(12706));
                Trace.WriteLine(errorInfo.ErrSource, ResourceStrings.rpOt6qHKYo(12732));
                Trace.WriteLine(errorInfo.ErrDescription, ResourceStrings.rpOt6qHKYo(12758));
                Trace.WriteLine(errorInfo.ErrDetail, ResourceStrings.rpOt6qHKYo(12792));
                Trace.Unindent();
                Trace.WriteLine(ResourceStrings.rpOt6qHKYo(12762));

                Trace.Flush();
                textWriterTraceListener.Flush();

                Trace.Listeners.Remove(textWriterTraceListener);
            }
            finally
            {
                // Runs even if writing fails, closing the listener and then the underlying stream.
                textWriterTraceListener.Close();
                sw.Close();
            }

            return errorInfo;
        }
    }
}
