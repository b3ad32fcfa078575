/*
 * Tests the logic, service and test layers end to end: each case runs its body through
 * TestDomain.Run with given settings and compares one joined string of results. Greeter is the
 * class whose members are reached by name, TraceAspect wraps those calls when the map file names
 * it, GreetService reaches Greeter through a WCF host, and SumApi posts to a local HttpListener
 * that checks its signature. Greeter.Trace is static and shared, so the aspect test resets it
 * between its two calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using DorleRen.Structure.Model;
using DorleRen.Structure.Model.Aspect;
using Xunit;

namespace DorleRen.Tests
{
	/// <summary>
	/// Overloads that differ by generic arity or parameter type let the tests check how
	/// InvokeMethod picks one.
	/// </summary>
	public class Greeter : LogicLayer
	{
		/// <summary>
		/// Static, so TraceAspect and Hello append to one record of call order.
		/// </summary>
		public static string Trace = "";
		public string Name { get { return "greeter"; } }
		public string Hello(string name) { Trace += "method;"; return "hi " + name; }
		public string Pick(string a) { return "plain"; }
		public string Pick<T>(string a) { return typeof(T).Name; }
		public string Two<T>(T a) { return "a"; }
		/// <summary>
		/// For Two&lt;int&gt;(5) both this and Two&lt;T&gt;(T a) fit, which gives the
		/// multiple-methods message the second test expects.
		/// </summary>
		public string Two<T>(int a) { return "b"; }
		public string Show(object value) { return value == null ? "null" : value.GetType().Name; }
	}

	/// <summary>Configured as the aspect of every call; cancels calls of a method named Hello with the argument "stop".</summary>
	public class TraceAspect : AspectModel
	{
		public override void PreProcess(object sender, AspectEventArgs e)
		{
			Greeter.Trace += "pre;";
			// A false Continue cancels the call; the expected "pre;post;" shows Hello is skipped
			// but PostProcess still runs.
			e.Continue = !"stop".Equals(e.MethodInfo.ParameterValues[0]);
		}

		public override void PostProcess(object sender, AspectEventArgs e)
		{
			Greeter.Trace += "post;";
			// On a cancelled call the result is just "!", as the first test expects, so
			// ReturnValue holds nothing there.
			e.MethodInfo.ReturnValue += "!";
		}
	}

	[ServiceContract]
	public interface IGreet
	{
		[OperationContract]
		string Greet(string name);
	}

	public class GreetService : ServiceLayer, IGreet
	{
		public GreetService() { Logic = typeof(Greeter); }
		public string Greet(string name) { return (string)Logic.InvokeMethod("Hello", name); }
	}

	public class SumApi : TestLayer
	{
		/// <summary>
		/// The expected header value "calc.Sum" and the path /api/Sum show the call name is built
		/// from ServiceName plus the calling method's name.
		/// </summary>
		public SumApi(string url) { BasicUrl = url; ServiceName = "calc."; }

		/// <summary>
		/// Keeps Sum as its own frame, since its name is not passed to InvokeWebApi yet appears in
		/// the request.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, int> Sum(int a, int b)
		{
			return InvokeWebApi<Dictionary<string, int>>(new Dictionary<string, object> { { "a", a }, { "b", b } });
		}
	}

	public class LogicLayerTests
	{
		/// <summary>Runs body with a log file and a map file holding map (setting RS106).</summary>
		private static string WithMap(string map, Func<string> body)
		{
			string mapFile = TestDomain.NewFile(".xml");
			File.WriteAllText(mapFile, map);
			return TestDomain.Run(body, "RS0", TestDomain.NewFile(".log"), "RS106", mapFile);
		}

		// With the stand-in the aspect filter (hidden string 10490) is the XPath "RS10490": it selects the
		// document element of that name, whose attribute RS1964 names the aspect, for every type and method.
		private const string AspectMap = "<RS10490 RS1964=\"DorleRen.Tests.TraceAspect\"/>";

		[Fact]
		public void AspectsRunAroundTheMethodChangeItsResultAndCanCancelIt()
		{
			// First call: "hi bob" gets "!" added, with trace "pre;method;post;"; second call is
			// cancelled, giving "!" and "pre;post;".
			Assert.Equal("hi bob!|pre;method;post;|!|pre;post;", WithMap(AspectMap, () =>
			{
				string run = (string)new Greeter().InvokeMethod("Hello", "bob") + "|" + Greeter.Trace;
				Greeter.Trace = "";
				return run + "|" + new Greeter().InvokeMethod("Hello", "stop") + "|" + Greeter.Trace;
			}));
		}

		[Fact]
		public void InvokeMethodFindsTheOverloadOrGivesTheCodesMessages()
		{
			// Expected parts in order: the non-generic Pick, the generic Pick giving "String", the
			// Name property, a boxed 5 as Int32, a null argument, no Hello taking zero arguments,
			// and the ambiguous Two.
			Assert.Equal("plain|String|greeter|Int32|null|Method does not exist.|Multiple methods found. Pass type arguments for generic types.", WithMap("<root/>", () =>
			{
				// Turns a thrown exception into its message so failures become part of the
				// compared string.
				Func<Func<object>, string> message = call => { try { return "no error " + call(); } catch (Exception e) { return e.Message; } };
				var greeter = new Greeter();
				return greeter.InvokeMethod("Pick", "a") + "|" + greeter.InvokeMethod<string>("Pick", "a") + "|" + greeter.GetProperty("Name")
					+ "|" + greeter.InvokeMethod("Show", 5) + "|" + greeter.InvokeMethod("Show", new object[] { null })
					+ "|" + message(() => greeter.InvokeMethod("Hello")) + "|" + message(() => greeter.InvokeMethod<int>("Two", 5));
			}));
			// The name appears without its surrounding spaces, and the empty text after "|" shows
			// nothing was traced before the error.
			Assert.Equal("Aspect-oriented Programming No.Such.Aspect could not be found. Please include No.Such.Aspect in your project.|",
				WithMap("<RS10490 RS1964=\" No.Such.Aspect \"/>", () =>
				{
					try { new Greeter().InvokeMethod("Hello", "bob"); } catch (Exception e) { return e.Message + "|" + Greeter.Trace; }
					return "no error";
				}));
		}

		[Fact]
		public async Task InvokeWebApiPostsTheSignedCallAndReadsTheAnswer()
		{
			string prefix = "http://127.0.0.1:" + TestDomain.FreePort() + "/api/";
			var listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			Task<string> served = Task.Run(() =>
			{
				HttpListenerContext context = listener.GetContext();
				var request = context.Request;
				string time = request.Headers["TimeSerial"];
				// The listener recomputes the signature as the uppercase MD5 hex, without dashes,
				// of TimeSerial, "calc.Sum" and the key.
				string sign = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(time + "calc.Sum" + "test-key"))).Replace("-", "");
				string seen = request.HttpMethod + " " + request.Url.AbsolutePath + " " + request.ContentType + " " + request.Headers["HttpHeadDataName"]
					+ " " + (request.Headers["HttpHeadDataValue"] == sign) + " " + time.Length + " " + new StreamReader(request.InputStream).ReadToEnd();
				byte[] reply = Encoding.UTF8.GetBytes("{\"sum\":5}");
				context.Response.OutputStream.Write(reply, 0, reply.Length);
				context.Response.Close();
				return seen;
			});
			try
			{
				// The signing key is the setting TestLayerKey; the URL goes to the domain as a setting too.
				Assert.Equal("5", TestDomain.Run(() => new SumApi(System.Configuration.ConfigurationManager.AppSettings["url"]).Sum(2, 3)["sum"].ToString(),
					"TestLayerKey", "test-key", "url", prefix));
				// Pins the verb, path, content type, call name, a matching signature, a
				// 17-character TimeSerial and the JSON body.
				Assert.Equal("POST /api/Sum application/json calc.Sum True 17 {\"a\":2,\"b\":3}", await served);
			}
			finally
			{
				// Closing in finally frees the port even when an assertion fails.
				listener.Close();
			}
		}

		[Fact]
		public void AServiceLayerServiceAnswersOverWcfThroughItsLogic()
		{
			// The trailing "!" shows the mapped aspect also wraps calls made through
			// ServiceLayer's Logic.
			Assert.Equal("hi ann!", WithMap(AspectMap, () =>
			{
				var address = new Uri("http://127.0.0.1:" + TestDomain.FreePort() + "/");
				var host = new ServiceHost(typeof(GreetService), address);
				host.AddServiceEndpoint(typeof(IGreet), new BasicHttpBinding(), "");
				host.Open();
				var factory = new ChannelFactory<IGreet>(new BasicHttpBinding(), new EndpointAddress(address));
				try
				{
					return factory.CreateChannel().Greet("ann");
				}
				finally
				{
					factory.Abort();
					host.Close();
				}
			}));
		}
	}
}
