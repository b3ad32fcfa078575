// Stand-in for the product's hidden string table (Resources.ResourceStrings), which is not in
// these sources. It decodes nothing: every id reads as the neutral placeholder "RS" + id, and the
// three readers share one table, so the same id gives the same text in all of them.
namespace Resources
{
	internal static class ResourceStrings
	{
		internal static string GetString(int id)
		{
			return "RS" + id;
		}

		internal static string qx67IuhTRW(int id)
		{
			return GetString(id);
		}

		internal static string rpOt6qHKYo(int id)
		{
			return GetString(id);
		}

		/// <summary>A plain hash of the input, used to name embedded resources.</summary>
		internal static byte[] HashBytes(byte[] data)
		{
			using (var sha1 = System.Security.Cryptography.SHA1.Create())
			{
				return sha1.ComputeHash(data);
			}
		}
	}
}
