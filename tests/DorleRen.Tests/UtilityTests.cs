using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using DorleRen.Extension;
using DorleRen.Framework.CoreUtility;
using DorleRen.Structure.Model;
using Xunit;

namespace DorleRen.Tests
{
	[ServiceContract]
	public interface IEcho
	{
		[OperationContract]
		string Where();
	}

	public class Echo : IEcho
	{
		public string Where()
		{
			// The addressed path shows which endpoint answered.
			return OperationContext.Current.IncomingMessageHeaders.To.AbsolutePath;
		}
	}

	public class UtilityTests
	{
		private readonly IUtility utility = new Utility();

		[Fact]
		public void PagePartitionClampsAPagePastTheEndForEachSourceKind()
		{
			var table = new DataTable();
			table.Columns.Add("n", typeof(int));
			var list = new List<string>();
			for (int i = 0; i < 45; i++)
			{
				table.Rows.Add(i);
				list.Add("v" + i);
			}
			PagePiece fromTable = utility.PagePartition(table, 20, 7);
			// 45 rows at 20 per page make 3 pages. Page 7 is clamped to 3: rows 41 to 45
			// (1-based), 5 of them.
			Assert.Equal(new[] { 3, 45, 41, 45, 5 }, new[] { fromTable.CurrentPageIndex, fromTable.TotalRecordNumber, fromTable.CurrentStartIndex, fromTable.CurrentEndIndex, fromTable.CurrentPageSize });
			// Row values are 0-based, so rows 41 to 45 hold 40 to 44.
			Assert.Equal(new object[] { 40, 44 }, new[] { fromTable.Table.Rows[0][0], fromTable.Table.Rows[4][0] });
			foreach (PagePiece<List<string>> page in new[] { utility.PagePartition(list, 20, 7), utility.PagePartition(list.AsQueryable(), 20, 7) })
			{
				Assert.Equal(new[] { 3, 3, 41, 45 }, new[] { page.CurrentPageIndex, page.TotalPageNumber, page.CurrentStartIndex, page.CurrentEndIndex });
				Assert.Equal(new[] { "v40", "v41", "v42", "v43", "v44" }, page.DataList);
			}
			// A null table gives a null Table rather than throwing.
			Assert.Null(utility.PagePartition((DataTable)null, 20, 1).Table);
		}

		[Fact]
		public void EnumerablePagePartitionClampsToTheLastPage()
		{
			PagePiece<IEnumerable<int>> page = Enumerable.Range(1, 45).PagePartition(20, 7);
			Assert.Equal(new[] { 3, 3, 41, 5 }, new[] { page.CurrentPageIndex, page.TotalPageNumber, page.CurrentStartIndex, page.CurrentPageSize });
			Assert.Equal(Enumerable.Range(41, 5), page.DataList);
		}

		[Fact]
		public void JsonRoundTrip()
		{
			var piece = new PagePiece<List<string>> { PageSize = 2, TotalRecordNumber = 7, DataList = new List<string> { "a", "b" } };
			string json = utility.JsonSerialize(piece);
			Assert.Contains("\"PageSize\":2", json);
			var back = utility.JsonDeserialize<PagePiece<List<string>>>(json);
			Assert.Equal(new[] { 2, 7 }, new[] { back.PageSize, back.TotalRecordNumber });
			Assert.Equal(piece.DataList, back.DataList);
		}

		[Fact]
		public void HttpGetAndPostReachAListener()
		{
			string prefix = "http://127.0.0.1:" + TestDomain.FreePort() + "/";
			var listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			Task.Run(() =>
			{
				// Four GETs and one POST; the loop then stops taking requests.
				for (int i = 0; i < 5; i++)
				{
					HttpListenerContext context = listener.GetContext();
					string body = new StreamReader(context.Request.InputStream).ReadToEnd();
					byte[] reply = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + context.Request.ContentType + " " + context.Request.Headers["X-Test"] + " " + body);
					// A sized answer, so the client knows where the body ends without the
					// connection closing.
					context.Response.ContentLength64 = reply.Length;
					context.Response.OutputStream.Write(reply, 0, reply.Length);
					context.Response.Close();
				}
			});
			try
			{
				// A sized answer left open keeps its connection under Mono: each GET must give it back.
				for (int i = 1; i <= 4; i++)
					Assert.Equal("GET /get" + i + "   ", utility.HttpGet(prefix + "get" + i));
				Assert.Equal("POST /post application/json v {\"a\":1}", utility.HttpPost(prefix + "post", "{\"a\":1}", new Dictionary<string, string> { { "X-Test", "v" } }, "application/json"));
			}
			finally
			{
				listener.Close();
			}
		}

		[Fact]
		public void CoordinatesConvertAndDistance()
		{
			double[] gaode = utility.Gps2Gaode(39.915, 116.404);
			Assert.Equal(39.91640428, gaode[0], 6);
			Assert.Equal(116.41024450, gaode[1], 6);
			double[] gps = utility.Gaode2Gps(gaode[0], gaode[1]);
			// The reverse conversion is approximate, so it is checked to 4 places only.
			Assert.Equal(39.915, gps[0], 4);
			Assert.Equal(116.404, gps[1], 4);
			// One degree of longitude at the equator; the result must be exactly 111.3195.
			Assert.Equal(111.3195, utility.GetDistance(0, 0, 0, 1));
		}

		[Fact]
		public void PictureOperationsWriteImagesOfTheExpectedSize()
		{
			string source = TestDomain.NewFile(".png"), mark = TestDomain.NewFile(".png");
			using (var bitmap = new Bitmap(100, 80))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					g.Clear(Color.White);
				bitmap.Save(source, ImageFormat.Png);
			}
			using (var bitmap = new Bitmap(20, 20))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					g.Clear(Color.Red);
				bitmap.Save(mark, ImageFormat.Png);
			}
			Func<Action<string>, Bitmap> made = job =>
			{
				string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
				job(target);
				using (var image = new Bitmap(target))
					return new Bitmap(image);
			};
			Assert.Equal(new Size(50, 40), made(t => utility.PictureCut(source, 10, 10, 50, 40, t)).Size);
			// 100x80 fitted into 50x50 keeps its aspect ratio: 50x40.
			Assert.Equal(new Size(50, 40), made(t => utility.PictureThumbnail(source, 50, 50, t)).Size);
			Assert.Equal(new Size(100, 80), made(t => utility.PictureImageWatermark(source, mark, t)).Size);
			Assert.Equal(new Size(100, 80), made(t => utility.PictureTextWatermark(source, "DorleRen", t)).Size);
			Assert.Equal(new Size(100, 80), made(t => utility.PictureTextWatermark(source, "DorleRen", new Font(FontFamily.GenericSansSerif, 10), Brushes.Black, 1, 1, t)).Size);
			Bitmap marked = made(t => utility.PictureImageWatermark(source, mark, 5, 5, t));
			Assert.Equal(new Size(100, 80), marked.Size);
			// The 20x20 red mark at (5,5) covers (15,15); (50,50) stays white.
			Assert.True(marked.GetPixel(15, 15).G < 100 && marked.GetPixel(50, 50).G > 200);
		}

		[Fact]
		public void GeneratedIdsDiffer()
		{
			string first = utility.GenerateId("AB"), second = utility.GenerateId("AB");
			// The given prefix follows "LW" and precedes "-".
			Assert.StartsWith("LWAB-", first);
			Assert.NotEqual(first, second);
		}

		[Fact]
		public void EncodesAndDecodes()
		{
			Assert.Equal("&lt;a&amp;b&gt;", utility.EncodeHtml("<a&b>"));
			Assert.Equal("<a&b>", utility.DecodeHtml("&lt;a&amp;b&gt;"));
			Assert.Equal("a+b%26c", utility.EncodeUrl("a b&c"));
			Assert.Equal("a b&c", utility.DecodeUrl("a+b%26c"));
		}

		[Fact]
		public void GetServicePicksEndpointsByWeightAndCallsTheService()
		{
			string address = "http://127.0.0.1:" + TestDomain.FreePort() + "/";
			string map = TestDomain.NewFile(".xml"), log = TestDomain.NewFile(".log");
			File.WriteAllText(map, "<configuration><serviceMemberApp><applicationGroups><group id='IEcho'>"
				+ "<application id='a' enable='true' weight='2' bindType='basicHttpBinding' address='" + address + "a'/>"
				+ "<application id='b' enable='true' weight='1' bindType='BasicHttpBinding' address='" + address + "b'/>"
				// Disabled, and nothing answers there: it never takes a turn.
				+ "<application id='c' enable='false' weight='5' bindType='BasicHttpBinding' address='" + address + "c'/>"
				+ "</group></applicationGroups></serviceMemberApp></configuration>");
			var host = new ServiceHost(typeof(Echo), new Uri(address));
			host.AddServiceEndpoint(typeof(IEcho), new BasicHttpBinding(), "a");
			host.AddServiceEndpoint(typeof(IEcho), new BasicHttpBinding(), "b");
			// On a thread of its own: Mono's ServiceHost leaves a completed ambient transaction on
			// the thread that opens and closes it, which database providers then refuse.
			RunOnOwnThread(host.Open);
			try
			{
				string calls = TestDomain.Run(() =>
				{
					IUtility utility = new Utility();
					return string.Concat(Enumerable.Range(0, 6).Select(i => utility.GetService<IEcho>().Where()));
				}, "RS0", log, "RS106", map);
				// Weights 2 and 1 give a, a, b in each round of three calls. Six calls make two
				// rounds; c is disabled and never picked.
				Assert.Equal("/a/a/b/a/a/b", calls);
			}
			finally
			{
				RunOnOwnThread(host.Close);
			}
		}

		static void RunOnOwnThread(Action action)
		{
			var thread = new System.Threading.Thread(() => action());
			thread.Start();
			thread.Join();
		}

		[Fact]
		public void RequestSystemMessageReadsTheMap()
		{
			string map = TestDomain.NewFile(".xml");
			File.WriteAllText(map, "<root><systemMessages><message code='55500'>first</message><message code='55500'>second</message></systemMessages></root>");
			string result = TestDomain.Run(() =>
			{
				IUtility utility = new Utility();
				return utility.RequestSystemMessage("55500") + "|" + utility.RequestSystemMessage("55500", 1) + "|" + utility.RequestSystemMessage("1");
			}, "RS106", map);
			// With duplicate codes, index 0 is the first and index 1 the second. An unknown code
			// gives an empty string.
			Assert.Equal("first|second|", result);
		}
	}
}
