/*
 * Pages an in-memory list and makes simple HTTP GET and POST calls, each running its blocking work
 * inside Task.Run. Before each request, the HTTP methods pass labels from the nested TrackingPoint
 * and TrackTrace types to two ApplicationContext calls. They then send a synchronous
 * HttpWebRequest and read the whole response body as a string. GET lets failures reach the caller
 * through the task, while POST turns them into a returned message.
 */
namespace DorleRen.Framework.CoreUtility
{
    using System;
    using System.Base;
    using System.Web;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;
    using System.ServiceModel;
    using System.Security.Cryptography.X509Certificates;
    using System.Collections.Generic;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.Runtime.Serialization.Formatters.Binary;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json.Converters;
    using DorleRen.Structure.Model;
    public sealed partial class Utility : IUtility
    {
        public async Task<PagePiece<List<T>>> DataSpan<T>(List<T> DataList, int pageSize, int pageIndex) where T : class
        {
            return await Task.Run<PagePiece<List<T>>>(() =>
            {
                PagePiece<List<T>> objPagePiece = new PagePiece<List<T>>();
                // A null DataList throws here, and the exception surfaces from the returned task.
                int PageCount = 0, Count = DataList.Count;
                // A non-positive page size or one covering the whole list returns the caller's own
                // list instance as a single page. An empty list also lands here for any positive
                // size.
                if (pageSize <= 0 || pageSize >= Count)
                {
                    objPagePiece.TotalPageNumber = 1;
                    objPagePiece.DataList = DataList;
                }
                else
                {
                    // Ceiling division without floating point: with 25 items and a page size of
                    // 10, 24 / 10 + 1 gives 3 pages.
                    PageCount = (Count - 1) / pageSize + 1;
                    // An out-of-range page index falls back to the first page instead of failing.
                    if (pageIndex <= 0 || pageIndex > PageCount)
                        pageIndex = 1;
                    // GetRange copies just one page. For page 3 of 25 items at size 10, the range
                    // starts at 20. Since 30 exceeds 25, it takes the remaining 5 items rather
                    // than a full 10.
                    objPagePiece.DataList = DataList.GetRange((pageIndex - 1) * pageSize, ((pageIndex * pageSize) > Count) ? (Count - ((pageIndex - 1) * pageSize)) : pageSize);
                    objPagePiece.TotalPageNumber = PageCount;
                }
                return objPagePiece;
            });
        }

        /// <summary>
        /// HttpGetJson
        /// </summary>
        public async Task<string> Http_Get_Json(string Url)
        {
            return await Task.Run<string>(() =>
            {
                ApplicationContext.PlatformCulture(TrackingPoint.Tag11, TrackTrace.ExceptionTrace.ToString(), ApplicationContext.TypeId.Method, TrackingPoint.Tag12);
                ApplicationContext.HashObjectMap(3);
                // Any network or HTTP error status surfaces as an exception from the returned
                // task, unlike Http_Post.
                // The response is closed once read, so its connection serves the next request.
                using (HttpWebResponse response = (HttpWebResponse)((HttpWebRequest)WebRequest.Create(Url)).GetResponse())
                {
                    using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        return streamReader.ReadToEnd();
                    }
                }
            });
        }

        /// <summary>
        /// HttpPost
        /// </summary>
        public async Task<string> Http_Post(string Url, string ContentType, string ParamData, Dictionary<string, string> HeaderDic)
        {
            return await Task.Run<string>(() =>
            {
                ApplicationContext.PlatformCulture(TrackingPoint.Tag11, TrackTrace.ExceptionTrace.ToString(), ApplicationContext.TypeId.Method, TrackingPoint.Tag13);
                ApplicationContext.HashObjectMap(3);
                string resultData = string.Empty;
                try
                {
                    HttpWebRequest Request = (HttpWebRequest)HttpWebRequest.Create(Url);
                    Request.Method = "POST";
                    Request.ContentType = ContentType;
                    // StreamWriter writes UTF-8 without a byte order mark by default, so this byte
                    // count matches what is actually sent. A null ParamData throws here and is
                    // caught below.
                    Request.ContentLength = Encoding.UTF8.GetByteCount(ParamData);
                    if (HeaderDic != null && HeaderDic.Count > 0)
                    {
                        foreach (var keyValue in HeaderDic)
                        {
                            Request.Headers.Add(keyValue.Key, keyValue.Value);
                        }
                    }
                    // The request stream is closed before GetResponse is called, which completes
                    // the body upload.
                    using (Stream reqStream = Request.GetRequestStream())
                    {
                        using (StreamWriter streamWriter = new StreamWriter(reqStream))
                        {
                            streamWriter.Write(ParamData);
                        }
                    }
                    using (Stream responseStream = ((HttpWebResponse)Request.GetResponse()).GetResponseStream())
                    {
                        using (StreamReader streamReader = new StreamReader(responseStream))
                        {
                            resultData = streamReader.ReadToEnd();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every failure, including HTTP error statuses, becomes a string made of a
                    // fixed prefix and the exception message. Callers cannot tell it apart from a
                    // response body by type.
                    resultData = "出现内部错误！[" + ex.Message;
                }
                return resultData;
            });
        }

        /// <summary>
        /// Trace labels of the two HTTP methods.
        /// </summary>
        private static class TrackingPoint
        {
            /// <summary>
            /// nameof keeps these labels in step with the method names if those are renamed.
            /// </summary>
            internal const string Tag11 = nameof(Utility), Tag12 = nameof(Http_Get_Json), Tag13 = nameof(Http_Post);
        }

        /// <summary>
        /// Only its ToString text is used, as the second argument of the trace call.
        /// </summary>
        private enum TrackTrace
        {
            ExceptionTrace
        }
    }

}
