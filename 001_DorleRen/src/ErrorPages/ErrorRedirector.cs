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

                // Values are concatenated without URL encoding, so an "&", "=" or "#" inside a
                // message changes how the query string is split.
                RedirectUrl = RedirectUrl + "?" + "NameSpace=" + e.NameSpace
												+ "&" + "ClassName=" + e.ClassName
												+ "&" + "MethodName=" + e.MethodName
												+ "&" + "ErrorNumber=" + e.ErrNumber
												+ "&" + "ErrorSource=" + e.ErrSource
												+ "&" + "ErrorDescription=" + e.ErrDescription
												+ "&" + "ErrorDetail=" + e.ErrDetail;

                //注意，这里文件路径要设置正确才能跳转到正确的异常页面
                HttpContext.Current.Server.Transfer(RedirectUrl);
            }
            catch
            {
            }
        }
    }
}
