using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Xml;
using DorleRen.Structure.Model;
using PathUtilities;
using ServiceConfig;
using ServiceModel2;
using ServiceRouting;

namespace DorleRen.Framework.CoreUtility
{
	/// <summary>
	/// IUtility over the bodies in the other parts of this class. Each synchronous member runs its
	/// asynchronous one on a pool thread and waits for it, so a request's context is not blocked.
	/// </summary>
	public sealed partial class Utility : IUtility
	{
		private static void RunSync(Func<Task> work)
		{
			// GetResult rethrows the task's own exception rather than an AggregateException, so
			// synchronous callers catch the same types as asynchronous ones.
			Task.Run(work).GetAwaiter().GetResult();
		}

		private static T RunSync<T>(Func<Task<T>> work)
		{
			return Task.Run(work).GetAwaiter().GetResult();
		}

		#region System messages

		public string RequestSystemMessage(string Code)
		{
			return RequestSystemMessage(Code, 0);
		}

		/// <summary>
		/// The i-th (from 0) message element with this code under the root of the XML map; empty
		/// when there is none.
		/// </summary>
		public string RequestSystemMessage(string Code, int i)
		{
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, DTD references and external entities in the file are not fetched.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(ConfigLoader.ReadCachedFile(ConfigLoader.ResolveFilePath(Resources.ResourceStrings.qx67IuhTRW(106))));
			XmlNodeList messages = xmlDoc.SelectNodes(string.Format("/*/systemMessages/message[@code='{0}']", Code));
			// A negative index is treated like one past the end.
			return i >= 0 && i < messages.Count ? messages[i].InnerText : string.Empty;
		}

		#endregion

		#region Web state

		public void RunJavascript(string Key, string Script)
		{
			// The current handler must be a Page, or the cast throws. Script goes in bare, without
			// script tags, and a second registration with the same page type and Key is ignored.
			Page page = (Page)HttpContext.Current.Handler;
			page.ClientScript.RegisterStartupScript(page.GetType(), Key, Script, true);
		}

		public void SetApplicationVar(string Name, object Value)
		{
			HttpContext.Current.Application[Name] = Value;
		}

		public void SetSessionVar(string Name, object Value)
		{
			// Session is null when the handler runs without session state, and this line then
			// throws.
			HttpContext.Current.Session[Name] = Value;
		}

		public void SetCookieVar(HttpCookie HC)
		{
			HttpContext.Current.Response.SetCookie(HC);
		}

		public object GetApplicationVar(string Name)
		{
			return HttpContext.Current.Application[Name];
		}

		public object GetSessionVar(string Name)
		{
			return HttpContext.Current.Session[Name];
		}

		public HttpCookie GetCookieVar(string Name)
		{
			return HttpContext.Current.Request.Cookies[Name];
		}

		public string Request(string Name)
		{
			// A form field wins over a query-string value of the same name; the result is null
			// when neither exists.
			return HttpContext.Current.Request.Form[Name] ?? HttpContext.Current.Request.QueryString[Name];
		}

		public string RequestServerVariables(string ServerVarName)
		{
			return HttpContext.Current.Request.ServerVariables[ServerVarName];
		}

		public string RequestPhysicalPath(string Path)
		{
			return HttpContext.Current.Server.MapPath(Path);
		}

		public void RedirectToURL(string Url)
		{
			// Redirect ends the response by throwing ThreadAbortException, so no code after this
			// call runs in the request.
			HttpContext.Current.Response.Redirect(Url);
		}

		#endregion

		#region Encoding and JSON

		public string DecodeHtml(string Content)
		{
			return HttpUtility.HtmlDecode(Content);
		}

		public string DecodeUrl(string Content)
		{
			// '+' becomes a space, so "a+b%20c" decodes to "a b c".
			return HttpUtility.UrlDecode(Content);
		}

		public string EncodeHtml(string Content)
		{
			return HttpUtility.HtmlEncode(Content);
		}

		public string EncodeUrl(string Content)
		{
			// Spaces become '+' rather than %20, so "a b" encodes to "a+b".
			return HttpUtility.UrlEncode(Content);
		}

		public string JsonSerialize(Object Obj)
		{
			// The serializer is built for the runtime type, so members of a derived class are
			// written; a null Obj throws here.
			using (MemoryStream stream = new MemoryStream())
			{
				SerializeToStream(new DataContractJsonSerializer(Obj.GetType()), stream, Obj);
				return (string)GetStringFromBytes(Encoding.UTF8, stream.ToArray());
			}
		}

		public T JsonDeserialize<T>(string jsonText)
		{
			using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonText)))
			{
				return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
			}
		}

		#endregion

		#region Pictures

		public void PictureCut(string SourceFile, int CutStartPointX, int CutStartPointY, int CutWidth, int CutHeight, string TargetFile)
		{
			RunSync(() => PictureCutAsync(SourceFile, CutStartPointX, CutStartPointY, CutWidth, CutHeight, TargetFile));
		}

		public async Task PictureCutAsync(string SourceFile, int CutStartPointX, int CutStartPointY, int CutWidth, int CutHeight, string TargetFile)
		{
			ImageDrawHelper helper = new ImageDrawHelper { SourceFile = SourceFile, CutStartPointX = CutStartPointX, CutStartPointY = CutStartPointY, CutWidth = CutWidth, CutHeight = CutHeight, TargetFile = TargetFile };
			await Task.Run(() => helper.CropImage());
		}

		public void PictureThumbnail(string SourceFile, int FrameWidth, int FrameHeight, string TargetFile)
		{
			RunSync(() => PictureThumbnailAsync(SourceFile, FrameWidth, FrameHeight, TargetFile));
		}

		public Task PictureThumbnailAsync(string SourceFile, int FrameWidth, int FrameHeight, string TargetFile)
		{
			return ImageResizeEqualityScallingAsync(SourceFile, FrameWidth, FrameHeight, TargetFile);
		}

		public void PictureImageWatermark(string SourceFile, string WatermarkFile, string TargetFile)
		{
			RunSync(() => PictureImageWatermarkAsync(SourceFile, WatermarkFile, TargetFile));
		}

		public void PictureImageWatermark(string SourceFile, string WatermarkFile, int x, int y, string TargetFile)
		{
			RunSync(() => PictureImageWatermarkAsync(SourceFile, WatermarkFile, x, y, TargetFile));
		}

		public void PictureTextWatermark(string SourceFile, string WaterText, string TargetFile)
		{
			RunSync(() => PictureTextWatermarkAsync(SourceFile, WaterText, TargetFile));
		}

		public void PictureTextWatermark(string SourceFile, string WaterText, Font WaterTextFont, Brush WaterTextBrush, int x, int y, string TargetFile)
		{
			RunSync(() => PictureTextWatermarkAsync(SourceFile, WaterText, WaterTextFont, WaterTextBrush, x, y, TargetFile));
		}

		#endregion

		#region Paging

		public PagePiece PagePartition(DataTable Table, int PageSize, int PageIndex)
		{
			return RunSync(() => MDataPaging(Table, PageSize, PageIndex));
		}

		public Task<PagePiece> PagePartitionAsync(DataTable Table, int PageSize, int PageIndex)
		{
			return MDataPaging(Table, PageSize, PageIndex);
		}

		public PagePiece<List<T>> PagePartition<T>(IQueryable<T> DataList, int pageSize, int pageIndex) where T : class
		{
			return RunSync(() => QueryPaging(DataList, pageSize, pageIndex));
		}

		public Task<PagePiece<List<T>>> PagePartitionAsync<T>(IQueryable<T> DataList, int pageSize, int pageIndex) where T : class
		{
			return QueryPaging(DataList, pageSize, pageIndex);
		}

		public PagePiece<List<T>> PagePartition<T>(List<T> DataList, int pageSize, int pageIndex) where T : class
		{
			return RunSync(() => LambdaPaging(DataList, pageSize, pageIndex));
		}

		public Task<PagePiece<List<T>>> PagePartitionAsync<T>(List<T> DataList, int pageSize, int pageIndex) where T : class
		{
			return LambdaPaging(DataList, pageSize, pageIndex);
		}

		#endregion

		#region Services and HTTP

		/// <summary>
		/// A client of T at the next endpoint, by weight, of the group named T in the XML map.
		/// </summary>
		public T GetService<T>()
		{
			// The group key is the simple type name, so contracts with the same name in different
			// namespaces share one group. Each call may pick a different endpoint.
			ServiceEndpoint endpoint = new WeightedRoundRobinSelector(new ServiceGroup(typeof(T).Name)).SelectService();
			return GetService<T>(endpoint.BindType, endpoint.Address);
		}

		/// <summary>
		/// svcBindType names a System.ServiceModel binding (BasicHttpBinding, ...). T is a service
		/// contract, or a generated client with a (Binding, EndpointAddress) constructor.
		/// </summary>
		public T GetService<T>(string svcBindType, string svcURL)
		{
			// The binding name is matched ignoring case, and only among types in the assembly
			// holding BasicHttpBinding; an unknown name throws. The binding keeps its default
			// settings.
			System.ServiceModel.Channels.Binding binding = (System.ServiceModel.Channels.Binding)Activator.CreateInstance(typeof(BasicHttpBinding).Assembly.GetType("System.ServiceModel." + svcBindType, true, true));
			EndpointAddress address = new EndpointAddress(svcURL);
			// A new factory is built on every call. A class type without a (Binding,
			// EndpointAddress) constructor makes Activator throw.
			if (typeof(T).IsInterface)
				return new ChannelFactory<T>(binding, address).CreateChannel();
			return (T)Activator.CreateInstance(typeof(T), binding, address);
		}

		public string HttpGet(string Url)
		{
			// Unlike HttpPost, failures reach the caller as exceptions.
			return RunSync(() => HttpGetAsync(Url));
		}

		public Task<string> HttpGetAsync(string Url)
		{
			return Http_Get_Json(Url);
		}

		/// <summary>
		/// With the default empty ParamData, the request goes out with a zero-length body.
		/// </summary>
		public string HttpPost(string Url, string ParamData = "", Dictionary<string, string> HeaderDic = null, string ContentType = "application/x-www-form-urlencoded")
		{
			return RunSync(() => HttpPostAsync(Url, ParamData, HeaderDic, ContentType));
		}

		public Task<string> HttpPostAsync(string Url, string ParamData = "", Dictionary<string, string> HeaderDic = null, string ContentType = "application/x-www-form-urlencoded")
		{
			return Http_Post(Url, ContentType, ParamData, HeaderDic);
		}

		public string GenerateId(string Prefix)
		{
			return RunSync(() => GenerateIdAsync(Prefix));
		}

		public Task<string> GenerateIdAsync(string Prefix)
		{
			return GenerateDisplayKeyAsync(Prefix);
		}

		#endregion

		#region Coordinates

		public double[] Baidu2Gaode(double lat, double lon)
		{
			return RunSync(() => Baidu2GaodeAsync(lat, lon));
		}

		public Task<double[]> Baidu2GaodeAsync(double lat, double lon)
		{
			return Task.Run(() => GeoMathProvider.BdToGcj(lat, lon));
		}

		public double[] Baidu2Gps(double lat, double lon)
		{
			return RunSync(() => Baidu2GpsAsync(lat, lon));
		}

		public Task<double[]> Baidu2GpsAsync(double lat, double lon)
		{
			return Task.Run(() => GeoMathProvider.BdToWgs(lat, lon));
		}

		public double[] Gaode2Baidu(double lat, double lon)
		{
			return RunSync(() => Gaode2BaiduAsync(lat, lon));
		}

		public Task<double[]> Gaode2BaiduAsync(double lat, double lon)
		{
			return Task.Run(() => GeoMathProvider.GcjToBd(lat, lon));
		}

		public double[] Gaode2Gps(double lat, double lon)
		{
			return RunSync(() => Gaode2GpsAsync(lat, lon));
		}

		public Task<double[]> Gaode2GpsAsync(double lat, double lon)
		{
			return Task.Run(() => GeoMathProvider.GcjToWgs(lat, lon));
		}

		public double[] Gps2Baidu(double lat, double lon)
		{
			return RunSync(() => Gps2BaiduAsync(lat, lon));
		}

		public Task<double[]> Gps2BaiduAsync(double lat, double lon)
		{
			return Task.Run(() => GeoMathProvider.WgsToBd(lat, lon));
		}

		public double[] Gps2Gaode(double lat, double lon)
		{
			return RunSync(() => Gps2GaodeAsync(lat, lon));
		}

		public Task<double[]> Gps2GaodeAsync(double lat, double lon)
		{
			return Task.Run(() => GeoMathProvider.WgsToGcj(lat, lon));
		}

		public double GetDistance(double lat1, double lng1, double lat2, double lng2)
		{
			return RunSync(() => GetDistanceAsync(lat1, lng1, lat2, lng2));
		}

		public Task<double> GetDistanceAsync(double lat1, double lng1, double lat2, double lng2)
		{
			return GetPointDistanceAsync(lat1, lng1, lat2, lng2);
		}

		#endregion
	}
}
