using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Base;
using DorleRen.Framework.ErrorManage;
using Xunit;

namespace DorleRen.Tests
{
	public class ErrorTests
	{
		/// <summary>
		/// NoInlining keeps Fail as its own frame, so the logged method name is Fail, as Entry
		/// expects.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void Fail(string message)
		{
			throw new InvalidOperationException(message);
		}

		/// <summary>
		/// The logged method for this entry is Wrap, while its text and detail come from the inner
		/// exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void Wrap(string message)
		{
			try { Fail(message); } catch (Exception e) { throw new RS15570.WrapperException("outer", e); }
		}

		private static Exception Caught(Action action)
		{
			try { action(); } catch (Exception e) { return e; }
			return null;
		}

		/// <summary>One entry: the dated header, the seven labelled fields, the detail's first line.</summary>
		private static string Entry(string number, string method, string description, string detail)
		{
			// These are patterns, not literals. \r?\n accepts either line ending, and [^\n]*
			// matches the header's date part.
			return "RS168[^\n]*RS168\r?\n    RS15650: " + number + "RS16078\r?\n    RS15676: DorleRen.Tests\r?\n    RS15702: ErrorTests\r?\n"
				+ "    RS15728: " + method + "\r?\n    RS15754: DorleRen.Tests\r?\n    RS15780: " + description + "\r?\n    RS15814: " + detail;
		}

		[Fact]
		public void PrintErrorAppendsTheSevenFieldEntryToTheLogFile()
		{
			string log = TestDomain.NewFile(".log");
			string other = TestDomain.Run(() =>
			{
				var writer = new StringWriter();
				Trace.Listeners.Add(new TextWriterTraceListener(writer));
				new Error().PrintError("55567", Caught(() => Fail("plain")));
				// A wrapper whose text starts with the prefix (hidden string 15570) is logged by its inner exception.
				new Error().PrintError("55568", Caught(() => Wrap("inner")));
				// A listener registered elsewhere stays open.
				Trace.WriteLine("after");
				return writer.ToString();
			}, "RS0", log);
			Assert.EndsWith("after" + Environment.NewLine, other);
			string text = File.ReadAllText(log);
			// The ^ pins the first entry to the start of the file, so nothing may be written ahead
			// of it.
			Assert.Matches(new Regex("^" + Entry("55567", "Fail", "plain", "System.InvalidOperationException: plain")), text);
			Assert.Matches(Entry("55568", "Wrap", "inner", "System.InvalidOperationException: inner"), text);
			// Counts headers at line starts, which gives one per PrintError call.
			Assert.Equal(2, Regex.Matches(text, "^RS168", RegexOptions.Multiline).Count);
		}

		[Fact]
		public void PrintErrorWithoutTheLogFileThrowsTheConfigLoaderError()
		{
			string log = TestDomain.NewFile(".log");
			// With no RS0 setting the error comes from reading the setting (RS480). With a missing
			// file it is RS616, and the file must not be created.
			var missingSetting = Assert.ThrowsAny<Exception>(() => TestDomain.Run(() => { new Error().PrintError("1", Caught(() => Fail("x"))); return ""; }));
			Assert.Equal("RS480", missingSetting.Message);
			var missingFile = Assert.ThrowsAny<Exception>(() => TestDomain.Run(() => { new Error().PrintError("1", Caught(() => Fail("x"))); return ""; }, "RS0", log + ".gone"));
			Assert.Equal("RS616", missingFile.Message);
			Assert.False(File.Exists(log + ".gone"));
		}

		[Fact]
		public void PrintErrorAsyncFromSeveralTasksLeavesEveryEntryWhole()
		{
			string log = TestDomain.NewFile(".log");
			TestDomain.Run(() =>
			{
				// Pool threads first: a fresh domain under Mono otherwise runs the tasks one after another.
				ThreadPool.SetMinThreads(40, 40);
				Task.WaitAll(Enumerable.Range(0, 40).Select(i => Task.Run(() => Thread.Sleep(20))).ToArray());
				Exception[] errors = Enumerable.Range(0, 40).Select(i => Caught(() => Fail(i.ToString()))).ToArray();
				Task all = Task.WhenAll(errors.Select((e, i) => new Error().PrintErrorAsync(i.ToString(), e)));
				// The product's own trace line runs meanwhile, as it does at every request start.
				while (!all.IsCompleted)
				{
					ApplicationContext.PlatformCulture("ErrorTests", "Trace", ApplicationContext.TypeId.Method, "foreign");
				}
				all.Wait();
				return "";
			}, "RS0", log);
			string text = File.ReadAllText(log);
			Assert.Equal(40, Regex.Matches(text, "^RS168", RegexOptions.Multiline).Count);
			// The trace lines written meanwhile must not reach the log file.
			Assert.DoesNotContain("foreign", text);
			// Each detail line must end with a line break, so no other text is joined onto an
			// entry.
			Assert.All(Enumerable.Range(0, 40), i => Assert.Matches(Entry(i + "", "Fail", i + "", "System.InvalidOperationException: " + i + "\r?\n"), text));
		}
	}
}

namespace RS15570
{
	/// <summary>A wrapper exception whose text starts with the placeholder of the logger's prefix.</summary>
	[Serializable]
	public sealed class WrapperException : Exception
	{
		public WrapperException(string message, Exception inner) : base(message, inner) { }
	}
}
