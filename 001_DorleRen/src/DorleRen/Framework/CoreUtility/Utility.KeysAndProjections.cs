/*
 * Builds text keys that start with "LW" and a caller prefix and end with a two-digit year and a
 * five-digit random number, inserting the host's site name and the first suitable network adapter
 * address where these can be read. It also offers three latitude/longitude conversions that all
 * hand off to SplittingImageAsync. The site name and address are looked up once and kept in static
 * fields shared by every Utility instance, so later calls reuse them. Each public method runs its
 * work on the thread pool through Task.Run after two ApplicationContext calls.
 */
using System;
using System.Base;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DorleRen.Framework.CoreUtility
{
    public sealed partial class Utility : IUtility
    {
        /// <summary>
        /// Site name, first physical address, and the lock and random source of the key numbers.
        /// </summary>
        private static string CoinModAppStr, CoinUniqueStr;
        /// <summary>
        /// Guards CoinRandom, since System.Random is not safe for concurrent use and several
        /// Task.Run bodies can draw from it at once.
        /// </summary>
        private static readonly object CoinLockObj = new object();
        /// <summary>
        /// One shared instance means concurrent key requests draw from a single sequence rather
        /// than each creating its own generator.
        /// </summary>
        private static readonly Random CoinRandom = new Random();

        /// <summary>
        /// The key takes one of four shapes, depending on which of the site name and adapter
        /// address could be found.
        /// </summary>
        public async Task<string> GenerateDisplayKeyAsync(string Prefix)
        {
            return await Task.Run(() =>
            {
                ApplicationContext.PlatformCulture("3rpovyviws", "0d5378c751ba474caae5e58e843704bb", ApplicationContext.TypeId.Method, "14b783b7b31a4de38159cd852b395ff8");
                ApplicationContext.HashObjectMap(3);
                // The site name is read only while the cached value is null or empty. If the
                // hosting lookup throws, the cache is set to "" and the lookup is tried again on
                // the next call.
                if (string.IsNullOrEmpty(DorleRen.Framework.CoreUtility.Utility.CoinModAppStr))
                {
                    try
                    {
                        DorleRen.Framework.CoreUtility.Utility.CoinModAppStr = System.Web.Hosting.HostingEnvironment.SiteName;
                    }
                    catch
                    {
                        DorleRen.Framework.CoreUtility.Utility.CoinModAppStr = "";
                    }
                }
                if (string.IsNullOrEmpty(DorleRen.Framework.CoreUtility.Utility.CoinUniqueStr))
                {
                    try
                    {
                        // The list keeps discovery order, so List[0] is the first qualifying
                        // adapter in the order GetAllNetworkInterfaces returns them.
                        List<string> List = new List<string>();
                        System.Net.NetworkInformation.NetworkInterface[] Machine = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                        for (int position = 0; position < Machine.Length; position++)
                        {
                            System.Net.NetworkInformation.NetworkInterface adapter = Machine[position];
                            string macAddress = adapter.GetPhysicalAddress().ToString();
                            // Adapters that report no physical address give an empty string and
                            // are skipped.
                            if (string.IsNullOrEmpty(macAddress))
                            {
                                continue;
                            }
                            // Only Ethernet and Wireless80211 adapters count, and every other
                            // interface type is ignored. An Ethernet-typed adapter whose name
                            // contains the Wi-Fi Direct text is also excluded.
                            if (adapter.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet)
                            {
                                if (adapter.Name.Contains("Microsoft Wi-Fi Direct"))
                                    continue;

                                if (List.Contains(macAddress))
                                    continue;
                                else
                                    List.Add(macAddress);
                            }
                            else if (adapter.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211 && !List.Contains(macAddress))
                                List.Add(macAddress);
                        }
                        // If no adapter qualifies, CoinUniqueStr stays empty and the scan repeats
                        // on the next call.
                        if (List.Count > 0)
                            DorleRen.Framework.CoreUtility.Utility.CoinUniqueStr = List[0];
                    }
                    catch
                    {
                        DorleRen.Framework.CoreUtility.Utility.CoinUniqueStr = "";
                    }
                }
                DateTime Date = DateTime.Now;
                string YY = Date.ToString("yy");
                lock (DorleRen.Framework.CoreUtility.Utility.CoinLockObj)
                {
                    // The upper bound of Next is exclusive, so the value falls in 10000..99998 and
                    // always has five digits.
                    int Random = DorleRen.Framework.CoreUtility.Utility.CoinRandom.Next(10000, 99999);
                    string RandomStr = Random.ToString();
                    if (!string.IsNullOrEmpty(DorleRen.Framework.CoreUtility.Utility.CoinModAppStr) && string.IsNullOrEmpty(DorleRen.Framework.CoreUtility.Utility.CoinUniqueStr))
                    {
                        return string.Format("LW{0:12345}-{1:6789CA}-{2:DEFG}{3:DEFG}", Prefix, DorleRen.Framework.CoreUtility.Utility.CoinModAppStr, YY, RandomStr);
                    }
                    else if (string.IsNullOrEmpty(DorleRen.Framework.CoreUtility.Utility.CoinModAppStr) && !string.IsNullOrEmpty(DorleRen.Framework.CoreUtility.Utility.CoinUniqueStr))
                    {
                        return string.Format("LW{0:12345}-{1:6789CA}-{2:DEFG}{3:DEFG}", Prefix, DorleRen.Framework.CoreUtility.Utility.CoinUniqueStr, YY, RandomStr);
                    }
                    else if (!string.IsNullOrEmpty(DorleRen.Framework.CoreUtility.Utility.CoinModAppStr) && !string.IsNullOrEmpty(DorleRen.Framework.CoreUtility.Utility.CoinUniqueStr))
                    {
                        // When both values are present, the address comes before the site name.
                        // Each argument is already a string, so for prefix "P", address
                        // "001122334455", site "Web" and random 12345 the result is
                        // "LWP-001122334455-Web-" followed by the two-digit year and 12345.
                        return string.Format("LW{0:12345}-{1:6789CA}-{2:6789CA}-{3:DEFG}{4:DEFG}", Prefix, DorleRen.Framework.CoreUtility.Utility.CoinUniqueStr, DorleRen.Framework.CoreUtility.Utility.CoinModAppStr, YY, RandomStr);
                    }
                    // When neither value is present, the key is just the prefix, the year and the
                    // random number.
                    return string.Format("LW{0:12345}-{1:DEFG}{2:DEFG}", Prefix, YY, RandomStr);
                }
            });
        }

        /// <summary>
        /// The call to .Result blocks a pool thread until SplittingImageAsync finishes, and any
        /// failure surfaces wrapped in an AggregateException.
        /// </summary>
        public async Task<double[]> ConvertGeodeticToGoogleMapsMercatorProjectionAsync(double lat, double lon)
        {
            return await Task.Run(() =>
            {
                ApplicationContext.PlatformCulture("3rpovyviws", "0d5378c751ba474caae5e58e843704bb", ApplicationContext.TypeId.Method, "14b783b7b31a4de38159cd852b395ff8");
                ApplicationContext.HashObjectMap(3);
                return SplittingImageAsync(lat, lon).Result;
            });
        }

        /// <summary>
        /// Differs from the other two wrappers only in the last argument passed to PlatformCulture.
        /// </summary>
        public async Task<double[]> ConvertGeodeticToMapsMercatorProjectionAsync(double lat, double lon)
        {
            return await Task.Run(() =>
            {
                ApplicationContext.PlatformCulture("3rpovyviws", "0d5378c751ba474caae5e58e843704bb", ApplicationContext.TypeId.Method, "147f6730ba0b4fbd8871f603d37bd360");
                ApplicationContext.HashObjectMap(3);
                return SplittingImageAsync(lat, lon).Result;
            });
        }

        /// <summary>
        /// Makes the same calls with the same arguments as
        /// ConvertGeodeticToGoogleMapsMercatorProjectionAsync.
        /// </summary>
        public async Task<double[]> ConvertGeodeticToGoogleMapsMercatorProjection2Async(double lat, double lon)
        {
            return await Task.Run(() =>
            {
                ApplicationContext.PlatformCulture("3rpovyviws", "0d5378c751ba474caae5e58e843704bb", ApplicationContext.TypeId.Method, "14b783b7b31a4de38159cd852b395ff8");
                ApplicationContext.HashObjectMap(3);
                return SplittingImageAsync(lat, lon).Result;
            });
        }
    }
}
