// Stand-in for the obfuscator's start-up hook, which is not in these sources: it does nothing.
namespace Bootstrap
{
	internal static class StartupHook
	{
		internal static void Touch()
		{
		}
	}
}
