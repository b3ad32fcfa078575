using System;
using System.IO;
using System.Linq;

namespace DorleRen.Tests
{
	/// <summary>
	/// Runs a test body in a new AppDomain whose configuration holds the given appSettings, so
	/// ConfigLoader reads them afresh (it reads its settings once per domain).
	/// </summary>
	internal static class TestDomain
	{
		private sealed class Runner : MarshalByRefObject
		{
			public string Run(Func<string> body)
			{
				return body();
			}
		}

		/// <summary>
		/// Under Mono, making a domain while another is made, and unloading one whose services or
		/// listeners left work behind, bring the runtime down: domains are made one at a time and
		/// live until the test run ends.
		/// </summary>
		private static readonly object DomainLock = new object();

		/// <summary>settings: key, value, key, value, ...</summary>
		public static string Run(Func<string> body, params string[] settings)
		{
			// Mono starts a module once per process, in the first domain that loads it: load
			// DorleRen here before any other domain does.
			GC.KeepAlive(typeof(UniversalList));
			string config = Path.Combine(Path.GetTempPath(), "dorleren-" + Guid.NewGuid().ToString("N") + ".config");
			File.WriteAllText(config, "<configuration><appSettings>"
				+ string.Concat(Enumerable.Range(0, settings.Length / 2).Select(i =>
					"<add key=\"" + settings[2 * i] + "\" value=\"" + System.Security.SecurityElement.Escape(settings[2 * i + 1]) + "\"/>"))
				+ "</appSettings></configuration>");
			Runner runner;
			lock (DomainLock)
			{
				AppDomain domain = AppDomain.CreateDomain("test-" + Guid.NewGuid().ToString("N"), null,
					new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
				runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
			}
			return runner.Run(body);
		}

		/// <summary>A free port on 127.0.0.1.</summary>
		public static int FreePort()
		{
			var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			probe.Start();
			int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		/// <summary>A new empty file in the temp folder.</summary>
		public static string NewFile(string extension)
		{
			string path = Path.Combine(Path.GetTempPath(), "dorleren-" + Guid.NewGuid().ToString("N") + extension);
			File.WriteAllText(path, "");
			return path;
		}
	}
}
