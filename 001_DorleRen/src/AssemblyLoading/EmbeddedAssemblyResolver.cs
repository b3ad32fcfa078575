/*
 * Resolves assemblies the runtime cannot find in the current AppDomain. It first looks for an
 * already loaded assembly with the same simple name, then falls back to bytes stored as a manifest
 * resource inside this assembly. EnableResolver must run once to attach ResolveAssembly to
 * AppDomain.AssemblyResolve. Results are cached in loadedAssemblies, keyed by the trimmed
 * requested name, and every lookup runs under a lock on that table. When loading from bytes fails,
 * the bytes are written to a file under the temp folder and loaded from that path. Most framework
 * calls go through small object-typed, non-inlined wrappers.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Reflection;
using System.Threading;

namespace AssemblyLoading
{
    internal class EmbeddedAssemblyResolver
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void EnableResolver()
        {
            // The flag turns later calls into no-ops, so the handler is not added to the domain's
            // event a second time.
            if (!resolverEnabled)
            {
                // The flag is set before subscribing, so a repeat call sees it even though
                // subscription happens afterwards.
                resolverEnabled = true;
                AppDomain domain = (AppDomain)GetCurrentDomain();
                domain.AssemblyResolve += new ResolveEventHandler(ResolveAssembly);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Assembly ResolveAssembly(Object sender, ResolveEventArgs args)
        {
            // Locking the cache serializes all resolutions, and writtenFiles is only touched
            // inside this lock too.
            lock (loadedAssemblies)
            {
                string requestedName = (string)TrimString(GetRequestedName(args));
                object cached = loadedAssemblies[requestedName];
                // On a miss, the domain's loaded assemblies are scanned by simple name, compared
                // upper-cased, so "foo" matches "Foo" whatever version was requested. A match is
                // returned without being cached, and any exception in the scan is swallowed so
                // resolution falls through to the resource lookup.
                if (cached == null)
                {
                    try
                    {
                        string simpleName = (string)ToSimpleNameObject(requestedName);
                        Assembly[] assemblies = (Assembly[])GetLoadedAssemblies(GetCurrentDomain());
                        foreach (Assembly loadedAssembly in assemblies)
                        {
                            if (((string)GetNameText(loadedAssembly.GetName())).ToUpper() == (string)ToUpperText(simpleName))
                            {
                                return loadedAssembly;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // This is still a miss, because a scan hit has already returned.
                if (cached == null)
                {
                    try
                    {
                        // This sets a process-wide static flag on RSACryptoServiceProvider, and it
                        // stays set after this call returns.
                        System.Security.Cryptography.RSACryptoServiceProvider.UseMachineKeyStore = true;
                        string assemblyName = GetSimpleName(requestedName);
                        byte[] nameBytes = (byte[])GetUnicodeBytes(Encoding.Unicode, assemblyName);
                        // The resource name is a fixed prefix from the resource table plus the
                        // Base64 hash of the UTF-16 simple name. It therefore depends only on the
                        // simple name, not on the requested version.
                        String resourceName = (String)ConcatStrings(Resources.ResourceStrings.GetString(21298), ToBase64(Resources.ResourceStrings.HashBytes(nameBytes)));
                        // A null stream means no embedded copy exists, and the method then returns
                        // null at the end, so the runtime's load fails as usual.
                        Stream resourceStream = (Stream)GetResourceStream(typeof(EmbeddedAssemblyResolver).Assembly, resourceName);
                        if (resourceStream != null)
                        {
                            try
                            {
                                BinaryReader reader = new BinaryReader(resourceStream);
                                SetStreamPosition(GetBaseStream(reader), 0L);
                                // The buffer is sized to the whole resource, and the stream is
                                // rewound first so the read starts at byte 0.
                                byte[] rawAssembly = new byte[GetStreamLength(resourceStream)];
                                ReadBytes(reader, rawAssembly, 0, rawAssembly.Length);
                                // Closing the reader also closes the underlying resource stream.
                                CloseReader(reader);
                                bool loadFailed = false;
                                Assembly assembly = null;
                                // Only FileLoadException and BadImageFormatException switch to the
                                // file fallback. Any other exception is caught by the surrounding
                                // handler, and the method returns null.
                                try
                                {
                                    assembly = (Assembly)LoadAssemblyFromBytes(rawAssembly);
                                }
                                catch (System.IO.FileLoadException)
                                {
                                    loadFailed = true;
                                }
                                catch (System.BadImageFormatException)
                                {
                                    loadFailed = true;
                                }
                                if (loadFailed)
                                {
                                    // The file path is temp folder, then resource name as a
                                    // directory, then simple name plus a suffix from the resource
                                    // table: for example <temp>\<prefix><base64>\Foo<suffix>.
                                    string path = Path.Combine((string)GetTempFolder(), resourceName);
                                    string filePath = (string)CombinePaths(path, string.Concat(assemblyName, (string)GetResourceString(21330)));
                                    // The file is written if it is absent or has not yet been
                                    // written by this process, so a copy left over from an earlier
                                    // process is overwritten once.
                                    if (!FileExists(filePath) || !ContainsKeyOf(writtenFiles, filePath))
                                    {
                                        try
                                        {
                                            // The path is recorded before writing, so a later
                                            // failed write is not retried while the file exists.
                                            SetTableEntry(writtenFiles, filePath, null);
                                            if (!Directory.Exists((string)GetDirectoryOf(filePath)))
                                            {
                                                EnsureDirectory(Path.GetDirectoryName(filePath));
                                            }
                                            // FileMode.Create truncates any existing file before
                                            // the bytes are written.
                                            FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                                            WriteBytes(fileStream, rawAssembly, 0, rawAssembly.Length);
                                            fileStream.Close();
                                        }
                                        catch { }
                                    }
                                    assembly = Assembly.LoadFile(filePath);
                                    // Hashtable.Add throws on a duplicate key. That cannot happen
                                    // here, because this path is only reached on a cache miss
                                    // while the lock is held.
                                    loadedAssemblies.Add(requestedName, assembly);
                                }
                                else
                                {
                                    loadedAssemblies.Add(requestedName, assembly);
                                }
                                return assembly;
                            }
                            catch (Exception)
                            {
                            }
                        }
                        return null;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                // A cached assembly is returned directly on later requests for the same trimmed
                // name.
                return (Assembly)cached;
            }
        }
        /// <summary>
        /// The name is trimmed, then cut at the first comma. " Foo, Version=1.0 " gives "Foo", and
        /// a name with no comma is returned whole after trimming.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetSimpleName(string fullName)
        {
            string simpleName = (string)TrimString(fullName);
            int commaIndex = simpleName.IndexOf(',');
            if (commaIndex >= 0)
            {
                simpleName = simpleName.Substring(0, commaIndex);
            }
            return simpleName;
        }
        /// <summary>
        /// This maps each trimmed requested name to the Assembly it resolved to. It also serves as
        /// the lock object for all resolution.
        /// </summary>
        private static System.Collections.Hashtable loadedAssemblies = new System.Collections.Hashtable();
        /// <summary>
        /// Only the keys are used, recording temp file paths written in this process; the values
        /// are always null.
        /// </summary>
        private static System.Collections.Hashtable writtenFiles = new System.Collections.Hashtable();
        /// <summary>
        /// This is set once by EnableResolver and never cleared.
        /// </summary>
        private static bool resolverEnabled = false;
        /// <summary>
        /// Each wrapper below calls one framework member through object-typed parameters, and a
        /// wrong argument type throws InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCurrentDomain() { return System.AppDomain.CurrentDomain; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRequestedName(object args) { return ((ResolveEventArgs)args).Name; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object TrimString(object text) { return ((string)text).Trim(); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ToSimpleNameObject(object fullName) { return GetSimpleName((string)fullName); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetLoadedAssemblies(object domain) { return ((AppDomain)domain).GetAssemblies(); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetNameText(object assemblyName) { return ((AssemblyName)assemblyName).Name; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ToUpperText(object text) { return ((string)text).ToUpper(); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetUnicodeBytes(object encoding, object text) { return ((Encoding)encoding).GetBytes((string)text); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ToBase64(object bytes) { return Convert.ToBase64String((byte[])bytes); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second) { return String.Concat((String)first, (String)second); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetResourceStream(object assembly, object name) { return ((Assembly)assembly).GetManifestResourceStream((string)name); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetBaseStream(object reader) { return ((BinaryReader)reader).BaseStream; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetStreamPosition(object stream, long position) { ((Stream)stream).Position = position; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetStreamLength(object stream) { return ((Stream)stream).Length; }
        /// <summary>
        /// Returns the count of bytes actually read, which ResolveAssembly ignores.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ReadBytes(object reader, object buffer, int offset, int count) { return ((BinaryReader)reader).Read((byte[])buffer, offset, count); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseReader(object reader) { ((BinaryReader)reader).Close(); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object LoadAssemblyFromBytes(object rawAssembly) { return Assembly.Load((byte[])rawAssembly); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTempFolder() { return Path.GetTempPath(); }
        /// <summary>
        /// Looks up a string by numeric id in Resources.ResourceStrings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetResourceString(int id) { return Resources.ResourceStrings.GetString(id); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CombinePaths(object first, object second) { return Path.Combine((String)first, (String)second); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool FileExists(object path) { return File.Exists((string)path); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ContainsKeyOf(object table, object key) { return ((Hashtable)table).ContainsKey(key); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetTableEntry(object table, object key, object value) { ((Hashtable)table)[key] = value; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDirectoryOf(object path) { return Path.GetDirectoryName((string)path); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object EnsureDirectory(object path) { return Directory.CreateDirectory((String)path); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteBytes(object stream, object buffer, int offset, int count) { ((Stream)stream).Write((byte[])buffer, offset, count); }
        /// <summary>
        /// Releases a monitor that must already be held by the calling thread; otherwise
        /// Monitor.Exit throws SynchronizationLockException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ExitLock(object lockObject) { Monitor.Exit(lockObject); }
    }
}
