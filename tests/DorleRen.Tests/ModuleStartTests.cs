using System.Reflection;
using Xunit;

namespace DorleRen.Tests
{
	public class ModuleStartTests
	{
		[Fact]
		public void LoadingDorleRenEnablesTheEmbeddedAssemblyResolver()
		{
			// Nothing in the tests calls Module1.Start: the module start runs it when DorleRen.dll
			// loads in this domain (TestDomain loads it here before making other domains).
			object enabled = typeof(AssemblyLoading.EmbeddedAssemblyResolver).GetField("resolverEnabled", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			Assert.Equal(true, enabled);
		}
	}
}
