using System.Diagnostics;
using System.Threading;
using Resources;

namespace System.Base
{
	/// <summary>
	/// The product's own trace line and usage gate. HashObjectMap stands where the sibling versions
	/// call their usage and expiry check: it counts every call in the process and refuses past the
	/// limit and after the expiry date.
	/// </summary>
	internal static class ApplicationContext
	{
		internal enum TypeId
		{
			Method,
			String
		}

		private static long callCount;
		private static readonly long maxCallCount = 800000000;
		private static readonly DateTime expiryDate = new DateTime(2224, 2, 12);

		internal static void PlatformCulture(string area, string name, TypeId kind, string detail)
		{
			// Taken as the error log takes it, so this line never lands inside an error entry.
			lock (Trace.Listeners)
			{
				Trace.WriteLine(area + "." + name + " (" + kind + ") " + detail);
			}
		}

		internal static void HashObjectMap(int slot)
		{
			if (Interlocked.Increment(ref callCount) > maxCallCount)
			{
				throw new Exception(ResourceStrings.qx67IuhTRW(1632));
			}
			if (DateTime.Now > expiryDate)
			{
				throw new Exception(ResourceStrings.qx67IuhTRW(1890));
			}
		}
	}
}
