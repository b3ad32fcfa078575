using System.Web;

using ErrorHandling;
using ErrorReporting;
using PathUtilities;

namespace ErrorPages
{
    /// <summary>
    /// 客户端重向转发类
    /// </summary>
	internal sealed class ErrorRedirector : IRequestHandler
    {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Handle(ErrorInfo e)
        {
			if(HttpContext.Current == null)
            {
				return;
            }
            // Transfer failures are swallowed so that error reporting never raises a second
            // exception.
            try
            {
				string RedirectUrl = ConfigLoader.ResolveFilePath(Resources.ResourceStrings.qx67IuhTRW(20));

                // An application path of length one is the root "/", so no extra slash is added,
                // e.g. "/" + "x.aspx" instead of "//x.aspx".
                if ((HttpContext.Current.Request.ApplicationPath).Length == 1)
                {
                    RedirectUrl = HttpContext.Current.Request.ApplicationPath + RedirectUrl;
                }
                else
                {
                    RedirectUrl = HttpContext.Current.Request.ApplicationPath + "/" + RedirectUrl;
                }

                // Values are URL-encoded, so an "&", "=" or "#" inside a message can't change how
                // the query string is split, and Mono's Server.Transfer, which refuses any ":" in
                // the path and its query string, takes the stack trace.
                RedirectUrl = RedirectUrl + "?" + "NameSpace=" + HttpUtility.UrlEncode(e.NameSpace)
												+ "&" + "ClassName=" + HttpUtility.UrlEncode(e.ClassName)
												+ "&" + "MethodName=" + HttpUtility.UrlEncode(e.MethodName)
												+ "&" + "ErrorNumber=" + HttpUtility.UrlEncode(e.ErrNumber)
												+ "&" + "ErrorSource=" + HttpUtility.UrlEncode(e.ErrSource)
												+ "&" + "ErrorDescription=" + HttpUtility.UrlEncode(e.ErrDescription)
												+ "&" + "ErrorDetail=" + HttpUtility.UrlEncode(e.ErrDetail);

                //注意，这里文件路径要设置正确才能跳转到正确的异常页面
                HttpContext.Current.Server.Transfer(RedirectUrl);
            }
            catch
            {
            }
        }
    }
}
