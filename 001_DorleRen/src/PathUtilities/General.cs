using System;
using System.IO;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.Web;
using System.Web.Caching;
using ResourceStrings = Resources.ResourceStrings;

namespace PathUtilities
{
	internal sealed partial class ConfigLoader
	{
		/// <summary>
		/// Filled only by the static constructor, holding each of the five settings that was
		/// present in configuration, trimmed.
		/// </summary>
		private static DorleRen.UniversalList _AppSettings;
		/// <summary>
		/// Once set, the file check for that setting is skipped for the life of the process, so a
		/// file deleted later is not noticed here.
		/// </summary>
		private static bool FileDependencyLock = false;
		private static bool ConnectionDependencyLock = false;
		private static bool SetContextInternalDependencyLock = false;

		internal static DorleRen.UniversalList AppSettings
		{
			get
			{
				return _AppSettings;
			}
		}

		private ConfigLoader()
		{
			EnsureInitialized();
		}

		static ConfigLoader()
		{
			Bootstrap.StartupHook.Touch();
			_AppSettings = new DorleRen.UniversalList();

			string first = ConfigurationSettings.AppSettings[ResourceStrings.qx67IuhTRW(0)];
			string second = ConfigurationSettings.AppSettings[ResourceStrings.qx67IuhTRW(20)];
			string third = ConfigurationSettings.AppSettings[ResourceStrings.qx67IuhTRW(42)];
			string fourth = ConfigurationSettings.AppSettings[ResourceStrings.qx67IuhTRW(70)];
			string fifth = ConfigurationSettings.AppSettings[ResourceStrings.qx67IuhTRW(106)];

			// A missing setting is left out of the list, so its later lookup returns null and
			// ResolveFilePath throws for it.
			if (first != null)
			{
				_AppSettings[ResourceStrings.qx67IuhTRW(0)] = first.Trim();
			}
			if (second != null)
			{
				_AppSettings[ResourceStrings.qx67IuhTRW(20)] = second.Trim();
			}
			if (third != null)
			{
				_AppSettings[ResourceStrings.qx67IuhTRW(42)] = third.Trim();
			}
			if (fourth != null)
			{
				_AppSettings[ResourceStrings.qx67IuhTRW(70)] = fourth.Trim();
			}
			if (fifth != null)
			{
				_AppSettings[ResourceStrings.qx67IuhTRW(106)] = fifth.Trim();
			}
		}

		private static void FileDependencyRefresh(string Key, object Value, CacheItemRemovedReason Reason)
		{
			// The reason's enum name is compared as text; any other removal reason writes nothing
			// to the log.
			if (!Reason.ToString().Equals(ResourceStrings.qx67IuhTRW(130)))
			{
				return;
			}
			// Entries are written under the lock that Error and PlatformCulture take, so no other
			// entry reaches this file.
			lock (Trace.Listeners)
			{
				// The log path is resolved through ResolveFilePath, so it throws if that setting is
				// missing or its file is absent on first use.
				StreamWriter sw = File.AppendText(ResolveFilePath(ResourceStrings.qx67IuhTRW(0)));
				TextWriterTraceListener TraceTextWriter = new TextWriterTraceListener(sw);
				try
				{
					Trace.Listeners.Add(TraceTextWriter);
					Trace.WriteLine(ResourceStrings.qx67IuhTRW(168) + DateTime.Now.ToString() + ResourceStrings.qx67IuhTRW(168));
					Trace.Indent();
					Trace.WriteLine(ResourceStrings.qx67IuhTRW(190));
					Trace.Unindent();
					Trace.WriteLine("");
					Trace.Flush();
					TraceTextWriter.Flush();
					// The listener is removed right after use so later trace output does not go to a
					// closed writer.
					Trace.Listeners.Remove(TraceTextWriter);
				}
				finally
				{
					TraceTextWriter.Close();
					sw.Close();
				}
			}
		}

		internal static string ReadCachedFile(string ContextPath)
		{
			System.Base.ApplicationContext.HashObjectMap(1);

			// The content is read and cached with a file dependency; a change to the file evicts
			// the entry and the next call reads it again.
			if (HttpRuntime.Cache[ResourceStrings.qx67IuhTRW(242)] == null)
			{
				StreamReader sr = File.OpenText(ContextPath);
				string TraceString = sr.ReadToEnd();
				sr.Close();

				// Only the first path cached is watched; later calls with another path still get
				// the earlier file's text while the entry lives.
				HttpRuntime.Cache.Insert(ResourceStrings.qx67IuhTRW(242), TraceString, new CacheDependency(ContextPath), Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.High, FileDependencyRefresh);
			}
			// The cache can drop the entry between the check and this read, in which case this
			// line throws.
			return HttpRuntime.Cache[ResourceStrings.qx67IuhTRW(242)].ToString();
		}

		internal static string ResolveFilePath(string KEY)
		{
			object sTemp = null;

			// Keys are matched without regard to case, but only exact names are accepted; anything
			// else reaches the final throw.
			if (KEY.ToUpper().Equals(ResourceStrings.qx67IuhTRW(106).ToUpper()))
			{
				sTemp = AppSettings[ResourceStrings.qx67IuhTRW(106)];
				// Before the flag is set, a null value throws with a message; after it, ToString
				// is called without a null check.
				if (FileDependencyLock)
				{
					return sTemp.ToString();
				}
				if (sTemp == null)
				{
					throw new Exception(ResourceStrings.qx67IuhTRW(272));
				}
				if (!File.Exists(sTemp.ToString()))
				{
					throw new Exception(string.Format(ResourceStrings.qx67IuhTRW(412), sTemp.ToString()));
				}
				FileDependencyLock = true;
				return sTemp.ToString();
			}
			else if (KEY.ToUpper().Equals(ResourceStrings.qx67IuhTRW(0).ToUpper()))
			{
				sTemp = AppSettings[ResourceStrings.qx67IuhTRW(0)];
				if (ConnectionDependencyLock)
				{
					return sTemp.ToString();
				}
				if (sTemp == null)
				{
					throw new Exception(ResourceStrings.qx67IuhTRW(480));
				}
				if (!File.Exists(sTemp.ToString()))
				{
					throw new Exception(string.Format(ResourceStrings.qx67IuhTRW(616), sTemp.ToString()));
				}
				ConnectionDependencyLock = true;
				return sTemp.ToString();
			}
			else if (KEY.ToUpper().Equals(ResourceStrings.qx67IuhTRW(42).ToUpper()))
			{
				sTemp = AppSettings[ResourceStrings.qx67IuhTRW(42)];
				if (sTemp == null)
				{
					throw new Exception(ResourceStrings.qx67IuhTRW(680));
				}
				return sTemp.ToString();
			}
			else if (KEY.ToUpper().Equals(ResourceStrings.qx67IuhTRW(70).ToUpper()))
			{
				sTemp = AppSettings[ResourceStrings.qx67IuhTRW(70)];
				if (sTemp == null)
				{
					throw new Exception(ResourceStrings.qx67IuhTRW(824));
				}
				return sTemp.ToString();
			}
			else if (KEY.ToUpper().Equals(ResourceStrings.qx67IuhTRW(20).ToUpper()))
			{
				sTemp = AppSettings[ResourceStrings.qx67IuhTRW(20)];
				if (SetContextInternalDependencyLock)
				{
					return sTemp.ToString();
				}
				if (sTemp == null)
				{
					throw new Exception(ResourceStrings.qx67IuhTRW(976));
				}
				if (!File.Exists(sTemp.ToString()))
				{
					throw new Exception(string.Format(ResourceStrings.qx67IuhTRW(1114), sTemp.ToString()));
				}
				SetContextInternalDependencyLock = true;
				return sTemp.ToString();
			}
			else
			{
				throw new Exception(ResourceStrings.qx67IuhTRW(1180));
			}
		}

		internal static void EnsureInitialized()
		{
			Bootstrap.StartupHook.Touch();
		}
	}
}

namespace DorleRen
{
	public sealed partial class UniversalList
	{
		private ArrayList _list;

		internal UniversalList()
		{
			Bootstrap.StartupHook.Touch();
			_list = new ArrayList();
		}

		/// <summary>
		/// Setting a key adds another entry rather than replacing, and the getter returns the first
		/// match, so a second write under the same key is never read.
		/// </summary>
		public object this[string Key]
		{
			set
			{
				_list.Add(new DictionaryEntry(Key.Trim(), value));
			}
			get
			{
				object retVal = null;
				IEnumerator itemDictionary = _list.GetEnumerator();
				try
				{
					while (itemDictionary.MoveNext())
					{
						DictionaryEntry currentDictionary = (DictionaryEntry)itemDictionary.Current;
						if (currentDictionary.Key.ToString().Trim().Equals(Key.Trim()))
						{
							retVal = currentDictionary.Value;
							break;
						}
					}
				}
				finally
				{
					IDisposable d = itemDictionary as IDisposable;
					if (d != null)
					{
						d.Dispose();
					}
				}
				return retVal;
			}
		}

		internal int Count
		{
			get
			{
				return _list.Count;
			}
		}

		internal string this[int index]
		{
			get
			{
				return ((DictionaryEntry)_list[index]).Key.ToString();
			}
		}

		internal void Clear()
		{
			_list.Clear();
		}
	}
}
