/*
 * Loads five values from the application's appSettings once, in the static constructor, and stores
 * each value that is present, trimmed, in a shared static list. ResolveSetting reads that list by
 * name, matching names case-insensitively. Three of the values are treated as file paths: each
 * file's existence is checked on its first request and then remembered in a static flag. The other
 * two values only need to be present. ReadCachedFile keeps one file's text in the ASP.NET cache,
 * and OnCacheItemRemoved writes a timestamped trace record to the file named by the first setting.
 * The small internal helpers cast their arguments and wrap single framework calls.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Web.Caching;
using Diagnostics2;
using Resources;

namespace CachedAppSettings
{
    internal sealed partial class AppSettingsLoader
    {
        /// <summary>
        /// Filled only by the static constructor, and holds a key only for settings found in
        /// configuration.
        /// </summary>
        private static DorleRen.UniversalList settings;
        /// <summary>
        /// Set once the fifth setting's file has been found on disk, so later ResolveSetting calls
        /// skip the existence check.
        /// </summary>
        private static bool thirdFileChecked;
        private static bool firstFileChecked;
        private static bool secondFileChecked;

        internal static DorleRen.UniversalList AppSettings
        {
            get { return settings; }
        }

        /// <summary>
        /// Private, so the class cannot be instantiated from outside, and every other member is
        /// static.
        /// </summary>
        private AppSettingsLoader()
        {
            RuntimeBootstrap.hTft9lIzOe4H1();
            iMgEH3iiB2jINJQ5r8(this);
        }

        /// <summary>
        /// Runs once, before the first use of the class. GetConfigValue returns null for a key
        /// absent from configuration, and such settings are left out of the list.
        /// </summary>
        static AppSettingsLoader()
        {
            InitializeStartup();
            settings = new DorleRen.UniversalList();
            string firstPath = (string)GetConfigValue(GetAppSettingsCollection(), Messages.uVkW5NvGRQ(0));
            string secondPath = (string)GetConfigValue(GetAppSettingsCollection(), Messages.uVkW5NvGRQ(20));
            string thirdValue = (string)GetConfigValue(GetAppSettingsCollection(), Messages.uVkW5NvGRQ(42));
            string fourthValue = (string)GetConfigValue(GetAppSettingsCollection(), Messages.uVkW5NvGRQ(70));
            string fifthPath = (string)GetConfigValue(GetAppSettingsCollection(), Messages.uVkW5NvGRQ(106));

            if (firstPath != null)
            {
                // GetResourceString(0) returns the same text as Messages.uVkW5NvGRQ(0), so the
                // value is stored under the key it was read with.
                settings[(string)GetResourceString(0)] = TrimValue(firstPath);
            }
            if (secondPath != null)
            {
                settings[Messages.uVkW5NvGRQ(20)] = TrimValue(secondPath);
            }
            if (thirdValue != null)
            {
                settings[Messages.uVkW5NvGRQ(42)] = TrimValue(thirdValue);
            }
            if (fourthValue != null)
            {
                settings[Messages.uVkW5NvGRQ(70)] = TrimValue(fourthValue);
            }
            if (fifthPath != null)
            {
                // Trimmed directly rather than through TrimValue, with the same result.
                settings[(string)GetResourceString(106)] = fifthPath.Trim();
            }
        }

        /// <summary>
        /// Registered as the removal callback in ReadCachedFile. The reason's enum name is compared
        /// with a message string, and removal for any other reason writes nothing.
        /// </summary>
        private static void OnCacheItemRemoved(string key, object value, CacheItemRemovedReason reason)
        {
            if (!reason.ToString().Equals(Messages.uVkW5NvGRQ(130)))
            {
                return;
            }

            // Goes through ResolveSetting, so this throws if the first setting is missing or names
            // a file that does not exist. File.AppendText creates the file if it is absent.
            StreamWriter writer = File.AppendText((string)ResolveSettingObject(Messages.uVkW5NvGRQ(0)));
            TextWriterTraceListener listener = new TextWriterTraceListener(writer);
            try
            {
                // The listener joins the global Trace.Listeners only for this block and is removed
                // after flushing, so later trace output does not reach this file.
                Trace.Listeners.Add(listener);
                WriteTrace(ConcatMessage(GetResourceString(168), GetNow().ToString(), Messages.uVkW5NvGRQ(168)));
                IndentTrace();
                Trace.WriteLine((string)GetResourceString(190));
                Trace.Unindent();
                WriteTrace(GetResourceString(3715));
                Trace.Flush();
                listener.Flush();
                RemoveTraceListener(Trace.Listeners, listener);
            }
            finally
            {
                // Runs even when writing throws, so the listener and its underlying writer are
                // always closed.
                CloseTraceListener(listener);
                CloseWriter(writer);
            }
        }

        /// <summary>
        /// The cache key is one fixed string that does not include the path, so a single entry is
        /// shared by every caller. The disk is read only while that entry is absent.
        /// </summary>
        internal static string ReadCachedFile(string path)
        {
            System.Base.ApplicationContext.HashObjectMap(1);
            if (((Cache)GetHttpCache())[(string)GetResourceString(242)] == null)
            {
                object reader = OpenFileReader(path);
                string content = ((TextReader)reader).ReadToEnd();
                CloseReader(reader);
                // The CacheDependency evicts the entry when the file changes. With no absolute or
                // sliding expiration, eviction otherwise comes from explicit removal or memory
                // pressure, which High priority makes less likely.
                HttpRuntime.Cache.Insert(Messages.uVkW5NvGRQ(242), content, new CacheDependency(path), Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.High, new CacheItemRemovedCallback(OnCacheItemRemoved));
            }
            // Reads the value back from the cache instead of returning the local content.
            return ((Cache)GetHttpCache())[(string)GetResourceString(242)].ToString();
        }

        /// <summary>
        /// Both sides are uppercased before an ordinal comparison, so "abc" and "ABC" select the
        /// same setting. Names are tried in this order: fifth, first, third, fourth, second. A null
        /// name throws NullReferenceException at ToUpper.
        /// </summary>
        internal static string ResolveSetting(string name)
        {
            if (StringEquals(ToUpperValue(name), ToUpperKey(GetResourceString(106))))
            {
                object fifthPath = ((DorleRen.UniversalList)GetSettings())[(string)GetResourceString(106)];
                // Once the file has been confirmed, it is not rechecked, even if it is later
                // deleted.
                if (thirdFileChecked)
                {
                    return fifthPath.ToString();
                }
                if (fifthPath == null)
                {
                    throw new Exception((string)GetResourceString(272));
                }
                if (!File.Exists(fifthPath.ToString()))
                {
                    throw new Exception(string.Format((string)GetResourceString(412), fifthPath.ToString()));
                }
                thirdFileChecked = true;
                return fifthPath.ToString();
            }

            if (StringEquals(ToUpperValue(name), ToUpperKey(Messages.uVkW5NvGRQ(0))))
            {
                object firstPath = ((DorleRen.UniversalList)GetSettings())[(string)GetResourceString(0)];
                if (firstFileChecked)
                {
                    return firstPath.ToString();
                }
                if (firstPath == null)
                {
                    throw new Exception((string)GetResourceString(480));
                }
                if (!FileExists(firstPath.ToString()))
                {
                    throw new Exception((string)FormatMessage(Messages.uVkW5NvGRQ(616), firstPath.ToString()));
                }
                firstFileChecked = true;
                return firstPath.ToString();
            }

            // Uses name.ToUpper() directly, which has the same effect as ToUpperValue.
            if (StringEquals(name.ToUpper(), ToUpperKey(Messages.uVkW5NvGRQ(42))))
            {
                // AppSettings returns the same list as GetSettings.
                object thirdValue = AppSettings[(string)GetResourceString(42)];
                if (thirdValue == null)
                {
                    throw new Exception(Messages.uVkW5NvGRQ(680));
                }
                return thirdValue.ToString();
            }

            if (StringEquals(ToUpperValue(name), ToUpperKey(Messages.uVkW5NvGRQ(70))))
            {
                object fourthValue = ((DorleRen.UniversalList)GetSettings())[Messages.uVkW5NvGRQ(70)];
                // The third and fourth values are only required to be present. They are not
                // treated as files.
                if (fourthValue == null)
                {
                    throw new Exception((string)GetResourceString(824));
                }
                return fourthValue.ToString();
            }

            // A name matching none of the five keys ends here with an exception.
            if (!StringEquals(name.ToUpper(), ((string)GetResourceString(20)).ToUpper()))
            {
                throw new Exception(Messages.uVkW5NvGRQ(1180));
            }

            object secondPath = ((DorleRen.UniversalList)GetSettings())[Messages.uVkW5NvGRQ(20)];
            if (secondFileChecked)
            {
                return secondPath.ToString();
            }
            if (secondPath == null)
            {
                throw new Exception((string)GetResourceString(976));
            }
            if (!File.Exists(secondPath.ToString()))
            {
                throw new Exception(string.Format((string)GetResourceString(1114), secondPath.ToString()));
            }
            secondFileChecked = true;
            return secondPath.ToString();
        }

        internal static void InitializeStartup()
        {
            RuntimeBootstrap.hTft9lIzOe4H1();
        }

        /// <summary>
        /// The NameValueCollection indexer returns null for a missing key, and for a key given more
        /// than once it returns the values joined with commas.
        /// </summary>
        internal static object GetConfigValue(object collection, object key)
        {
            return ((NameValueCollection)collection)[(string)key];
        }

        internal static object GetAppSettingsCollection()
        {
            return ConfigurationSettings.AppSettings;
        }

        internal static object GetResourceString(int index)
        {
            return Messages.uVkW5NvGRQ(index);
        }

        internal static object TrimValue(object value)
        {
            return ((string)value).Trim();
        }

        internal static object ResolveSettingObject(object name)
        {
            return ResolveSetting((string)name);
        }

        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }

        internal static object ConcatMessage(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }

        internal static void WriteTrace(object message)
        {
            Trace.WriteLine((string)message);
        }

        internal static void IndentTrace()
        {
            Trace.Indent();
        }

        internal static void RemoveTraceListener(object listeners, object listener)
        {
            ((TraceListenerCollection)listeners).Remove((TraceListener)listener);
        }

        internal static void CloseTraceListener(object listener)
        {
            ((TraceListener)listener).Close();
        }

        internal static void CloseWriter(object writer)
        {
            ((TextWriter)writer).Close();
        }

        internal static object GetHttpCache()
        {
            return HttpRuntime.Cache;
        }

        internal static object OpenFileReader(object path)
        {
            return File.OpenText((string)path);
        }

        internal static void CloseReader(object reader)
        {
            ((TextReader)reader).Close();
        }

        /// <summary>
        /// String.ToUpper() uses the current culture.
        /// </summary>
        internal static object ToUpperValue(object value)
        {
            return ((string)value).ToUpper();
        }

        internal static object ToUpperKey(object key)
        {
            return ((string)key).ToUpper();
        }

        /// <summary>
        /// Ordinal and case-sensitive, so callers uppercase both strings first.
        /// </summary>
        internal static bool StringEquals(object first, object second)
        {
            return ((string)first).Equals((string)second);
        }

        internal static object GetSettings()
        {
            return AppSettings;
        }

        internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }

        internal static object FormatMessage(object format, object argument)
        {
            return string.Format((string)format, argument);
        }
    }
}
