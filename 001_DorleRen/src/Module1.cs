using System.Web;

class Module1
{
	/// <summary>
	/// Kept out of inlining so the resolver is enabled from this method's own frame before anything
	/// that needs an embedded assembly runs.
	/// </summary>
	[System.Runtime.CompilerServices.ModuleInitializer]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  static internal void Start()
	{
		AssemblyLoading.EmbeddedAssemblyResolver.EnableResolver();
	}
}
