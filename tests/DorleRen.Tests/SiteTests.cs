using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Xunit;

namespace DorleRen.Tests
{
	/// <summary>
	/// Requests to the site that .ci/run lays out and starts (001_DorleRen/site.sh, with the pages of
	/// tests/site): DORLEREN_SITE is its URL, DORLEREN_SITE_DIR its folder.
	/// </summary>
	public class SiteTests
	{
		static string Env(string name) => Environment.GetEnvironmentVariable(name) ?? throw new InvalidOperationException(name + " is not set: .ci/run starts the site and sets it");

		private readonly CookieContainer cookies = new CookieContainer();
		private readonly HttpClient client;

		public SiteTests()
		{
			// Redirects are not followed, so example.aspx's redirect can be inspected. Each
			// instance has its own cookies and therefore its own session.
			client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = cookies }) { BaseAddress = new Uri(Env("DORLEREN_SITE")) };
		}

		private async Task<(HttpResponseMessage response, string body)> Send(string path, HttpMethod method = null)
		{
			HttpResponseMessage response = await client.SendAsync(new HttpRequestMessage(method ?? HttpMethod.Get, path));
			return (response, await response.Content.ReadAsStringAsync());
		}

		private static string Log() => File.ReadAllText(Path.Combine(Env("DORLEREN_SITE_DIR"), "App_Data", "error.log"));

		/// <summary>The value shown by errorPage for its field number index (0 to 6).</summary>
		private static string Field(string body, int index) =>
			body.Split(new[] { "color:OrangeRed;\">" }, StringSplitOptions.None)[index + 1].Split('<')[0];

		[Fact]
		public async Task EveryRequestGetsTheBeginRequestHeader()
		{
			foreach (string path in new[] { "example.aspx?name=Ann", "errorPage.aspx", "missing.aspx" })
			{
				var (response, _) = await Send(path);
				// Global runs the base handler, then again as the site's own (namespace check against hidden string 1282).
				Assert.Equal(new[] { "RS8552", "RS8552" }, response.Headers.GetValues("RS8494"));
			}
		}

		[Fact]
		public async Task OptionsEndsTheRequestWithThePreflightHeaders()
		{
			// A fresh GUID cannot match a line logged by an earlier run.
			string message = Guid.NewGuid().ToString("N");
			foreach (string path in new[] { "throw.aspx?message=" + message, "missing.aspx" })
			{
				var (response, body) = await Send(path, HttpMethod.Options);
				Assert.Equal(HttpStatusCode.OK, response.StatusCode);
				Assert.Equal("", body);
				Assert.Equal("RS8552", response.Headers.GetValues("RS8494").Single());
				Assert.Equal("RS8636", response.Headers.GetValues("RS8576").Single());
				Assert.Equal("RS8552", response.Headers.GetValues("RS8694").Single());
			}
			// The OPTIONS request never reached the page, so nothing was logged.
			Assert.DoesNotContain(message, Log());
		}

		[Fact]
		public async Task AThrowingPageIsLoggedAndTransferredToTheErrorPage()
		{
			// The second message carries &, =, : and #, which must survive the transfer's query
			// string.
			foreach (string message in new[] { Guid.NewGuid().ToString("N"), "a&b=c: d#" + Guid.NewGuid().ToString("N") })
			{
				var (response, body) = await Send("throw.aspx?message=" + Uri.EscapeDataString(message));
				Assert.Equal(HttpStatusCode.OK, response.StatusCode);
				Assert.Contains("RS10684", body);
				// The transfer's query string, which errorPage keeps as its form's action.
				string action = WebUtility.HtmlDecode(body.Split(new[] { "action=\"" }, StringSplitOptions.None)[1].Split('"')[0]);
				// Only the part after '?' is parsed as fields.
				NameValueCollection fields = HttpUtility.ParseQueryString(action.Substring(action.IndexOf('?') + 1));
				Assert.Equal(new[] { "ASP", "throw_aspx", "__RenderTree", "55500RS16078", message }, new[] { "NameSpace", "ClassName", "MethodName", "ErrorNumber", "ErrorDescription" }.Select(k => fields[k]));
				Assert.StartsWith("System.InvalidOperationException: " + message + "\n", fields["ErrorDetail"]);
				// "\r" is dropped so the check holds whatever line endings the log uses.
				Assert.Contains("    RS15728: __RenderTree\n    RS15754: App_Web_", Log().Replace("\r", ""));
				Assert.Contains("    RS15780: " + message + "\n", Log().Replace("\r", ""));
			}
		}

		[Fact]
		public async Task ErrorPageShowsItsQueryFieldsHtmlEncoded()
		{
			var (_, body) = await Send("errorPage.aspx?RS10892=" + Uri.EscapeDataString("<b>N&S</b>") + "&RS11036=two%0Alines");
			// Only fields 0 and 6 are given; the others show empty. The %0A arrives as a newline.
			Assert.Equal(new[] { "&lt;b&gt;N&amp;S&lt;/b&gt;", "", "", "", "", "", "two\nlines" }, Enumerable.Range(0, 7).Select(i => Field(body, i)));
			Assert.Equal("RS10864", body.Split(new[] { "color:BlueViolet;\">" }, StringSplitOptions.None)[7].Split('<')[0]);
		}

		[Fact]
		public async Task FramesetHtmlAndDefaultRunTheirCode()
		{
			// With the stand-in, FramesetHtml's template XPaths and _default's control path (hidden strings) find nothing.
			var (_, frameset) = await Send("frameset.aspx");
			Assert.Contains("ClassName=FramesetModel&amp;MethodName=BuildFrameset&amp;", frameset);
			var (_, page) = await Send("default.aspx");
			Assert.Contains("ErrorDescription=The+file+%27%2fRS11318%27+does+not+exist.", page);
		}

		[Fact]
		public async Task APageOnTheBaseRaisesItsInitEvent()
		{
			var (_, body) = await Send("init.aspx");
			Assert.StartsWith("Init raised", body);
		}

		[Fact]
		public async Task ExamplePageGreetsThroughLogicAndData()
		{
			// The apostrophe and ampersand check HTML encoding; the blank name checks that
			// empty-looking input still gets through.
			foreach (string name in new[] { "Ann", "O'Brien & Co", " " })
			{
				var (_, body) = await Send("example.aspx?name=" + Uri.EscapeDataString(name));
				// The blank name reaches the data too: NameAspect is not selected with the stand-in.
				Assert.Matches("<p>Hello, " + Regex.Escape(WebUtility.HtmlEncode(name)) + @" \([0-9.]+-MariaDB", body);
			}
		}

		[Fact]
		public async Task ExamplePageKeepsSessionApplicationAndCookieState()
		{
			var (redirect, _) = await Send("example.aspx");
			// A request without a name is redirected to the default name World.
			Assert.Equal("/example.aspx?name=World", redirect.Headers.Location.OriginalString);
			var (_, first) = await Send("example.aspx?name=Ann");
			Assert.Contains("document.title = \"Hello, Ann (", first);
			var (_, second) = await Send("example.aspx?name=Bob");
			Assert.Matches("Visits in this session: 2;\\s+greetings since the site started: [0-9]+;\\s+name of your last visit: Ann</p>", second);
			// A new instance has new cookies, so it starts a new session with 1 visit. The
			// greeting count is site-wide, so it keeps rising.
			var other = new SiteTests();
			var (_, third) = await other.Send("example.aspx?name=Cy");
			int greetings(string body) => int.Parse(body.Split(new[] { "started: " }, StringSplitOptions.None)[1].Split(';')[0]);
			Assert.Contains("Visits in this session: 1;", third);
			Assert.True(greetings(third) > greetings(second));
			// The cookie holds the last name sent.
			Assert.Equal("Bob", cookies.GetCookies(client.BaseAddress)["name"].Value);
		}
	}
}
