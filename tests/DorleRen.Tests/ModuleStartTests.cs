using System.Reflection;
using Xunit;

namespace DorleRen.Tests
{
	public class ModuleStartTests
	{
		[Fact]
		public void LoadingDorleRenEnablesTheEmbeddedAssemblyResolver()
		{
			// Nothing in the test calls Module1.Start: the module start runs it when DorleRen.dll loads.
			string result = TestDomain.Run(() =>
			{
				new UniversalList();
				return typeof(AssemblyLoading.EmbeddedAssemblyResolver).GetField("resolverEnabled", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null).ToString();
			});
			Assert.Equal("True", result);
		}
	}
}
