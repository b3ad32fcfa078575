namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Not in .NET Framework 4.8; the compiler honours it by name, so Module1.Start runs when the
	/// module loads.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
	}
}
