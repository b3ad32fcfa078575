using System.Reflection;

// Common version
[assembly: AssemblyVersion ("2.0.8373.42621")]
