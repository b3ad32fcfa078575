/*
 * Base ASP.NET application class whose virtual lifecycle handlers derived global classes can
 * override, most of them empty. The static constructor creates the shared power area provider
 * before any handler can use it. Each request begins by setting the platform culture and adding a
 * response header, and OPTIONS requests get two more headers and end at once. Unhandled errors are
 * unwrapped to their innermost exception and printed under one fixed error number.
 */
using DorleRen.Framework;
using System;
using System.Base;
using System.Web;

namespace DorleRen.Structure.Model
{
    public abstract class GlobalModel : HttpApplication
    {
        /* === === === === === STATIC === === === === === */
        protected static IGlobalPowerArea PowerArea;
        /* === === === === === STATIC === === === === === */



        /* === === === === === STATIC === === === === === */
        static GlobalModel()
        {
            // Runs once per application domain, before any instance or derived class touches
            // PowerArea.
            PowerArea = new PowerAreas.PowerAreaProvider();
        }
        /* === === === === === STATIC === === === === === */



        /* === === === === === PUBLIC === === === === === */
        protected virtual void ApplicationStart(object sender, System.EventArgs e) { }
        protected virtual void SessionStart(object sender, System.EventArgs e) { }
        protected virtual void ApplicationBeginRequest(object sender, System.EventArgs e)
        {
            //1.
            ApplicationContext.PlatformCulture(LookupString(1282), LookupString(8456), ApplicationContext.TypeId.Method,
                        LookupString(8482));

            //2.
            HttpContext.Current.Response.AddHeader(LookupString(8494), LookupString(8552));
            // OPTIONS requests are answered here and go no further.
            if (HttpContext.Current.Request.HttpMethod == "OPTIONS")
            {
                HttpContext.Current.Response.AddHeader(LookupString(8576), LookupString(8636));
                HttpContext.Current.Response.AddHeader(LookupString(8694), LookupString(8552));
                // Ends the response, so later pipeline stages and the request handler are skipped.
                HttpContext.Current.Response.End();
            }
        }
        protected virtual void ApplicationEndRequest(object sender, System.EventArgs e) { }
        protected virtual void ApplicationAuthenticateRequest(object sender, System.EventArgs e) { }
        protected virtual void ApplicationError(object sender, System.EventArgs e)
        {
            // GetBaseException walks InnerException to the innermost exception, so wrapper
            // exceptions are not logged.
            var baseEx = Server.GetLastError().GetBaseException();
            var _number = Convert.ToInt32(ErrorCodes.ExceptionErrorNumber.AppErrorUnchangingErrorLog);

            /* === ERROR MONAGE === */
            var error = new Framework.ErrorManage.Error();
            error.PrintError(_number.ToString(), baseEx);
        }
        protected virtual void SessionEnd(object sender, System.EventArgs e) { }
        protected virtual void ApplicationEnd(object sender, System.EventArgs e) { }
        /* === === === === === PUBLIC === === === === === */

        private static string LookupString(int id)
        {
            // Every culture argument and header name and value above comes from this numeric
            // lookup.
            return Resources.ResourceStrings.GetString(id);
        }
    }
}
