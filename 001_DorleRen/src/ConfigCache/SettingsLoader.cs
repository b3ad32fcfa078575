/*
 * Loads a fixed set of appSettings values once per AppDomain into a static keyed list and serves
 * them through ResolveSetting, which matches the key case-insensitively and checks the file behind
 * it. ReadCachedFile first runs ValidateUsage, which counts calls and enforces a call limit and a
 * date limit, then keeps one file's text in the ASP.NET runtime cache. When that cache entry is
 * removed, a callback appends a timestamped note through System.Diagnostics.Trace. Defining TRACE
 * keeps those Trace calls compiled in, because the Trace methods are conditional on that symbol.
 */
#define TRACE

namespace ConfigCache
{
    using System;
    using System.Configuration;
    using System.Collections.Specialized;
	using System.IO;
	using System.Diagnostics;
	using System.Web;
	using System.Web.Caching;
	
    internal sealed class SettingsLoader
    {
    #region Константы

    #endregion

    #region Переменные

    /// <summary>
    /// Trimmed setting values keyed by resource strings 430, 450, 472, 500 and 536; filled only by
    /// the static constructor, and a key is stored only when its configuration value was non-null.
    /// </summary>
    private static DorleRen.UniversalList AppSettingsList;
        /// <summary>
        /// Each of these three flags is set once the matching ResolveSetting branch has validated
        /// its value; after that the branch returns the value without checking the file again, and
        /// no code here clears them.
        /// </summary>
        private static bool settingsFileFlag;
        private static bool databaseConnectionStringFlag;
        private static bool getDirectoryFlag;
        /// <summary>
        /// Number of ValidateUsage calls so far; each ReadCachedFile call adds one.
        /// </summary>
        private static Int32 loadCounter;
        /// <summary>
        /// Upper bound for loadCounter; ValidateUsage throws once the counter goes past it.
        /// </summary>
        internal static Int32 maxPollCount;
        internal static DateTime expiryDate;

        internal static DorleRen.UniversalList AppSettings { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return AppSettingsList; } }

        #endregion

        #region Свойства

        #endregion

        #region Обработчики событий

        #endregion

        #region Конструкторы

        /// <summary>
        /// Private, so only this class can create an instance; the static constructor has already
        /// run by then, so InitializeDependencies runs a second time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private SettingsLoader()
        {
            InitializeDependencies();
        }

        /// <summary>
        /// Runs once per AppDomain before first use of the class; any exception here makes every
        /// later use of the type fail with TypeInitializationException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static SettingsLoader()
        {
            InitializeDependencies();

            settingsFileFlag = false;
            databaseConnectionStringFlag = false;
            getDirectoryFlag = false;
            loadCounter = 0;
            // With 800000000 the limit trips on the 800000001st ValidateUsage call, which still
            // fits in Int32.
            maxPollCount = 800000000;
            // ValidateUsage compares this against local DateTime.Now, so the check follows the
            // server clock and time zone.
            expiryDate = new DateTime(2224, 2, 12);
            // The list must exist before the assignments below, which index into it.
            AppSettingsList = new DorleRen.UniversalList();

            // The five reads use the GetAppSetting helper and the plain indexer interchangeably;
            // both read the same NameValueCollection, which yields null for a missing key.
            String connectionString = (string)(GetAppSetting(ConfigurationSettings.AppSettings, StringResources.Resources.tiDHbGOnjg(430)));
            String directory = ConfigurationSettings.AppSettings[StringResources.Resources.tiDHbGOnjg(450)];
            String provider = ConfigurationSettings.AppSettings[(string)(LookupString(472))];
            String databaseType = (string)(GetAppSetting(ConfigurationSettings.AppSettings, LookupString(500)));
            String settingsFile = ((NameValueCollection)(GetAppSettingsCollection()))[StringResources.Resources.tiDHbGOnjg(536)];

            // Missing settings are skipped rather than stored, so ResolveSetting later sees
            // nothing for that key and throws its own not-configured message. Each stored value is
            // trimmed, e.g. " C:\app.cfg " becomes "C:\app.cfg".
            if ((connectionString) != (null))
            {
                AppSettingsList[(string)(LookupString(430))] = connectionString.Trim();
            }

            if ((directory) != (null))
            {
                AppSettingsList[(string)(LookupString(450))] = TrimValue(directory);
            }

            if ((provider) != (null))
            {
                AppSettingsList[StringResources.Resources.tiDHbGOnjg(472)] = provider.Trim();
            }

            if ((databaseType) != (null))
            {
                AppSettingsList[StringResources.Resources.tiDHbGOnjg(500)] = databaseType.Trim();
            }

            if ((settingsFile) != (null))
            {
                AppSettingsList[StringResources.Resources.tiDHbGOnjg(536)] = settingsFile.Trim();
            }
        }

        #endregion

        #region Методы протокола

        /// <summary>
        /// Cache removal callback registered by ReadCachedFile; it runs on whatever thread evicts
        /// the entry, not the caller's thread.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void FileDependencyDefunctCallback(string key, object value, CacheItemRemovedReason reason)
        {
            // Only a removal reason whose name equals resource string 560 is logged; every other
            // reason returns without side effects.
            if (!StringEquals(reason.ToString(), StringResources.Resources.tiDHbGOnjg(560)))
            {
                return;
            }

            // The log target is the value of setting 430, resolved through ResolveSetting, so it
            // throws if that setting is missing or its file does not exist on the first check.
            // File.AppendText creates the file if needed and appends.
            StreamWriter o = (StreamWriter)OpenAppendText(ResolveSettingValue(StringResources.Resources.tiDHbGOnjg(430)));
            TextWriterTraceListener listener2 = new TextWriterTraceListener(o);
            try
            {
                // The listener joins the global Trace.Listeners collection, so every other
                // registered listener also receives the lines written below.
                AddTraceListener(GetTraceListeners(), listener2);
                // The timestamp is framed by resource string 598 on both sides, e.g. marker, then
                // DateTime.Now text, then the same marker.
                System.Diagnostics.Trace.WriteLine((string)(ConcatStrings(LookupString(598), System.DateTime.Now.ToString(), StringResources.Resources.tiDHbGOnjg(598))));
                // Indent changes the global Trace indent level; the Unindent right after restores
                // it for other writers.
                IndentTrace();
                System.Diagnostics.Trace.WriteLine(StringResources.Resources.tiDHbGOnjg(620));
                UnindentTrace();
                System.Diagnostics.Trace.WriteLine("");
                // Flushing before removal makes sure the buffered lines reach the file before the
                // listener leaves the collection.
                System.Diagnostics.Trace.Flush();
                listener2.Flush();
                RemoveTraceListener(System.Diagnostics.Trace.Listeners, listener2);
            }
            finally
            {
                // Closing the listener and writer in finally releases the file handle even when a
                // Trace write throws.
                listener2.Close();
                o.Close();
            }
        }

        /// <summary>
        /// Returns the text under cache key 672, loading it from filePath when the entry is absent.
        /// The key does not depend on filePath, so while an entry exists any path returns the text
        /// already cached.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ReadCachedFile(String filePath)
        {
            string fileData;
            // Runs before the cache lookup, so every call counts toward the limits and can throw
            // even on a cache hit.
            ValidateUsage();

            if ((GetCacheItem(GetRuntimeCache(), StringResources.Resources.tiDHbGOnjg(672)) == null))
            {
                System.IO.StreamReader sr = System.IO.File.OpenText(filePath);
                fileData = sr.ReadToEnd();
                sr.Close();
                // The CacheDependency on filePath evicts the entry when that file changes, which
                // triggers FileDependencyDefunctCallback; there is no time expiry and priority
                // High ranks it among the last entries removed under memory pressure.
                InsertCacheItem(GetRuntimeCache(), (StringResources.Resources.tiDHbGOnjg(672)), fileData, new CacheDependency(filePath), Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.High, new CacheItemRemovedCallback(FileDependencyDefunctCallback));
            }

            // Reads the entry back from the cache instead of returning fileData, so both branches
            // share one return path.
            return GetCacheItem(GetRuntimeCache(), StringResources.Resources.tiDHbGOnjg(672)).ToString();
        }

        /// <summary>
        /// Returns a stored setting for one of five keys, compared after upper-casing both sides. A
        /// null key throws NullReferenceException in ToUpperText, and a key matching none of the
        /// five throws with resource string 1610.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ResolveSetting(String key)
        {
            object databaseConnectionStringObject, directoryObject;

            if (((string)ToUpperText(key)).Equals((StringResources.Resources.tiDHbGOnjg(536)).ToUpper()))
            {
                object settingsFileObject = AppSettings[StringResources.Resources.tiDHbGOnjg(536)];
                // Once validated, the value is returned even if the file has since been removed.
                if (settingsFileFlag)
                {
                    return settingsFileObject.ToString();
                }
                if (settingsFileObject == null)
                {
                    throw new Exception(StringResources.Resources.tiDHbGOnjg(702));
                }
                // Validation requires the path to name an existing file; e.g. a stored
                // "C:\missing.cfg" throws the 842 message with that path filled in.
                if (!FileExists(settingsFileObject.ToString()))
                {
                    throw new Exception(String.Format(StringResources.Resources.tiDHbGOnjg(842), settingsFileObject.ToString()));
                }
                // Set only after both checks pass, so a failed check is retried on the next call.
                settingsFileFlag = true;
                return settingsFileObject.ToString();
            }

            // Key 430 follows the same null, File.Exists, flag sequence as key 536, with its own
            // messages 910 and 1046.
            if (key.ToUpper().Equals((string)ToUpperKey(StringResources.Resources.tiDHbGOnjg(430))))
            {
                (databaseConnectionStringObject) = AppSettings[(string)(LookupString(430))];
                if (databaseConnectionStringFlag)
                {
                    return (databaseConnectionStringObject).ToString();
                }
                if ((databaseConnectionStringObject) == (null))
                {
                    throw new Exception(StringResources.Resources.tiDHbGOnjg(910));
                }
                if (!System.IO.File.Exists((databaseConnectionStringObject).ToString()))
                {
                    throw new Exception(String.Format((string)(LookupString(1046)), (databaseConnectionStringObject).ToString()));
                }
                databaseConnectionStringFlag = true;
                return (databaseConnectionStringObject).ToString();
            }

            // Keys 472 and 500 only require a stored value; they keep no flag and check no file.
            if (key.ToUpper().Equals((string)ToUpperKey(LookupString(472))))
            {
                object providerObject = AppSettings[StringResources.Resources.tiDHbGOnjg(472)];
                if (providerObject == null)
                {
                    throw new Exception((string)(LookupString(1110)));
                }

                return providerObject.ToString();
            }
            if (StringEquals(ToUpperText(key), ToUpperKey(StringResources.Resources.tiDHbGOnjg(500))))
            {
                object databaseTypeObject = AppSettings[StringResources.Resources.tiDHbGOnjg(500)];
                if (databaseTypeObject == null)
                {
                    throw new Exception((string)(LookupString(1254)));
                }

                return databaseTypeObject.ToString();
            }
            // Anything that reaches here and is not key 450 is rejected, so this acts as the
            // unknown-key branch.
            if (!StringEquals(key.ToUpper(), (StringResources.Resources.tiDHbGOnjg(450)).ToUpper()))
            {
                throw new Exception((string)(LookupString(1610)));
            }

            directoryObject = AppSettings[(string)(LookupString(450))];
            // Key 450 repeats the flag, null and File.Exists sequence, with messages 1406 and
            // 1544.
            if (getDirectoryFlag)
            {
                return (directoryObject).ToString();
            }
            if ((directoryObject) == null)
            {
                throw new Exception(StringResources.Resources.tiDHbGOnjg(1406));
            }
            if (!System.IO.File.Exists((directoryObject).ToString()))
            {
                throw new Exception((string)FormatMessage(StringResources.Resources.tiDHbGOnjg(1544), (directoryObject).ToString()));
            }
            getDirectoryFlag = true;
            return (directoryObject).ToString();
        }

        /// <summary>
        /// Called by ReadCachedFile before any cache access, it makes each call count toward the
        /// limits.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ValidateUsage()
        {
            Timing.RetryHelper.uYj2u6Jsd();
            // The increment comes before the comparison, so the call that exceeds maxPollCount is
            // counted and then rejected.
            loadCounter += 1;
            if (loadCounter > maxPollCount)
            {
                throw new Exception((string)(LookupString(1632)));
            }
            // Checked on each call, so a process that keeps running past expiryDate starts failing
            // without restarting.
            if (System.DateTime.Now > expiryDate)
            {
                throw new Exception((string)(LookupString(1890)));
            }
        }

        #endregion

        #region Методы (вспомогательное)

        /// <summary>
        /// Initialization.
        /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeDependencies()
        {
            Bootstrapper.AppInitializer.qee3Js7zsufx8();
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsEnabled()
        {
            return true;
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsDisabled()
        {
            return false;
        }

        /// <summary>
        /// The object parameters are cast on entry; a collection that is not a NameValueCollection
        /// throws InvalidCastException. Multiple values under one key come back comma-joined.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAppSetting(object collection, object name)
        {
            return (((System.Collections.Specialized.NameValueCollection)(collection))[(string)(name)]);
        }

        /// <summary>
        /// Returns the resource string at index as object; callers cast it back to string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object LookupString(int index)
        {
            return StringResources.Resources.tiDHbGOnjg(index);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAppSettingsCollection()
        {
            return ConfigurationSettings.AppSettings;
        }

        /// <summary>
        /// Throws NullReferenceException on null, so callers test for null first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object TrimValue(object value)
        {
            return ((((string)(value)).Trim()));
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison; callers upper-case both sides first when they need
        /// case-insensitive matching.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object left, object right)
        {
            return ((((string)(left))).Equals((string)(right)));
        }

        /// <summary>
        /// Object-typed wrapper over ResolveSetting, with the same exceptions.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ResolveSettingValue(object key)
        {
            return ResolveSetting((string)(key));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenAppendText(object path)
        {
            return System.IO.File.AppendText((string)(path));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTraceListeners()
        {
            return (System.Diagnostics.Trace.Listeners);
        }

        /// <summary>
        /// Returns the index at which the listener was added to the collection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int AddTraceListener(object listeners, object listener)
        {
            return ((((System.Diagnostics.TraceListenerCollection)(listeners))).Add((System.Diagnostics.TraceListener)(listener)));
        }

        /// <summary>
        /// String concatenation treats a null part as empty, e.g. "[", null, "]" gives "[]".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second, object third)
        {
            return (string)(((string)(first)) + ((string)(second)) + ((string)(third)));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void IndentTrace()
        {
            System.Diagnostics.Trace.Indent();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void UnindentTrace()
        {
            System.Diagnostics.Trace.Unindent();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RemoveTraceListener(object listeners, object listener)
        {
            ((System.Diagnostics.TraceListenerCollection)(listeners)).Remove((System.Diagnostics.TraceListener)(listener));
        }

        /// <summary>
        /// HttpRuntime.Cache is available even outside an HTTP request, so the callback and
        /// ReadCachedFile do not need a request context.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRuntimeCache()
        {
            return (System.Web.HttpRuntime.Cache);
        }

        /// <summary>
        /// Returns null when the key is absent or already evicted.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCacheItem(object cache, object key)
        {
            return ((((System.Web.Caching.Cache)(cache))[(string)(key)]));
        }

        /// <summary>
        /// Cache.Insert replaces an existing entry under the same key instead of throwing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InsertCacheItem(object cache, object key, object value, object dependency, System.DateTime absoluteExpiration, System.TimeSpan slidingExpiration, System.Web.Caching.CacheItemPriority priority, object onRemoved)
        {
            ((System.Web.Caching.Cache)(cache)).Insert((string)(key), value, (System.Web.Caching.CacheDependency)(dependency), absoluteExpiration, slidingExpiration, priority, (System.Web.Caching.CacheItemRemovedCallback)(onRemoved));
        }

        /// <summary>
        /// Same behavior as ToUpperKey; ResolveSetting uses both interchangeably.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	    internal static object ToUpperText(object value)
        {
            return ((((string)(value)).ToUpper()));
        }

        /// <summary>
        /// File.Exists returns false rather than throwing for a null, empty or invalid path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool FileExists(object path)
        {
            return (System.IO.File.Exists((string)(path)));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ToUpperKey(object value)
        {
            return ((((string)(value)).ToUpper()));
        }

        /// <summary>
        /// Formats with one argument, so the format string may only use placeholder {0}; a higher
        /// index throws FormatException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object FormatMessage(object format, object argument)
        {
            return (string.Format((string)(format), argument));
        }

        #endregion
    }
}
