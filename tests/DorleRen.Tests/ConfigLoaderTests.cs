using System;
using PathUtilities;
using Xunit;

namespace DorleRen.Tests
{
	public class ConfigLoaderTests
	{
		[Fact]
		public void ReadsTheFiveSettings()
		{
			string log = TestDomain.NewFile(".log"), page = TestDomain.NewFile(".aspx"), map = TestDomain.NewFile(".xml");
			// Keys match without regard to case, so rs0 finds the RS0 setting. The padded log path
			// also comes back trimmed.
			string result = TestDomain.Run(() =>
				ConfigLoader.ResolveFilePath("rs0") + "|" + ConfigLoader.ResolveFilePath("RS20") + "|"
				+ ConfigLoader.ResolveFilePath("RS42") + "|" + ConfigLoader.ResolveFilePath("RS70") + "|"
				+ ConfigLoader.ResolveFilePath("RS106"),
				"RS0", " " + log + " ", "RS20", page, "RS42", "MySql", "RS70", "server=127.0.0.1", "RS106", map);
			Assert.Equal(log + "|" + page + "|MySql|server=127.0.0.1|" + map, result);
		}

		[Fact]
		public void RefusesAnUnknownKeyAMissingSettingAndAMissingFile()
		{
			string log = TestDomain.NewFile(".log");
			var unknown = Assert.ThrowsAny<Exception>(() => TestDomain.Run(() => ConfigLoader.ResolveFilePath("RS1"), "RS0", log));
			Assert.Equal("RS1180", unknown.Message);
			var missingSetting = Assert.ThrowsAny<Exception>(() => TestDomain.Run(() => ConfigLoader.ResolveFilePath("RS70")));
			Assert.Equal("RS824", missingSetting.Message);
			var missingFile = Assert.ThrowsAny<Exception>(() => TestDomain.Run(() => ConfigLoader.ResolveFilePath("RS0"), "RS0", log + ".gone"));
			Assert.Equal("RS616", missingFile.Message);
		}

		[Fact]
		public void UniversalListReturnsTheFirstMatch()
		{
			var list = new UniversalList();
			list["key"] = "first";
			// The padded key adds a second entry, yet a read of "key" returns the first one. A key
			// that is not present gives null.
			list[" key "] = "second";
			Assert.Equal("first", list["key"]);
			Assert.Null(list["other"]);
			Assert.Equal(2, list.Count);
		}
	}
}
