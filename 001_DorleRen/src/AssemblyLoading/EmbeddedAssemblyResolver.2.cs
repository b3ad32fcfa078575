/*
 * Loads assemblies that the runtime cannot find on its own, taking them from resources embedded in
 * this assembly. RegisterResolver attaches ResolveAssembly to the current domain's AssemblyResolve
 * event. For a name not yet cached, ResolveAssembly first returns any assembly already in the
 * domain with the same simple name. Failing that, it reads a matching embedded resource and loads
 * its bytes from memory, or from a temp file if loading from bytes is refused. Resources loaded
 * this way are cached by requested name, and all of this runs under the cache's lock.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace AssemblyLoading
{
	internal class EmbeddedAssemblyResolver
	{
		internal static void RegisterResolver()
		{
			// A repeated call returns here, so the handler is not attached to the event a second
			// time.
			if (EmbeddedAssemblyResolver.registered)
			{
				return;
			}
			EmbeddedAssemblyResolver.registered = true;
			AppDomain currentDomain = AppDomain.CurrentDomain;
			currentDomain.AssemblyResolve += EmbeddedAssemblyResolver.ResolveAssembly;
		}

		private static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
		{
			Hashtable obj = EmbeddedAssemblyResolver.loadedAssemblies;
			Assembly result;
			// Every resolution, including any temp file write, runs under this one lock.
			lock (obj)
			{
				string text = args.Name.Trim();
				object obj2 = EmbeddedAssemblyResolver.loadedAssemblies[text];
				if (obj2 == null)
				{
					try
					{
						string text2 = EmbeddedAssemblyResolver.ToSimpleName(text);
						Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
						foreach (Assembly assembly in assemblies)
						{
							if (assembly.GetName().Name.ToUpper() == text2.ToUpper())
							{
								return assembly;
							}
						}
					}
					catch
					{
					}
				}
				// assembly2 is null only on a cache miss where no loaded assembly matched; a cache
				// hit skips to the return below.
				Assembly assembly2 = (Assembly)obj2;
				if (assembly2 == null)
				{
					try
					{
						RSACryptoServiceProvider.UseMachineKeyStore = true;
						string text3 = EmbeddedAssemblyResolver.ToSimpleName(text);
						byte[] bytes = Encoding.Unicode.GetBytes(text3);
						// The resource name is a fixed prefix plus the Base64 of the transformed
						// UTF-16 bytes of the simple name.
						string text4 = ResourceStrings.GetString(16924) + Convert.ToBase64String(ResourceStrings.TransformBytes(bytes));
						Stream manifestResourceStream = typeof(EmbeddedAssemblyResolver).Assembly.GetManifestResourceStream(text4);
						if (manifestResourceStream != null)
						{
							BinaryReader binaryReader = new BinaryReader(manifestResourceStream);
							binaryReader.BaseStream.Position = 0L;
							byte[] array = new byte[manifestResourceStream.Length];
							binaryReader.Read(array, 0, array.Length);
							binaryReader.Close();
							bool flag = false;
							Assembly assembly3 = null;
							try
							{
								assembly3 = Assembly.Load(array);
							}
							catch (FileLoadException)
							{
								flag = true;
							}
							catch (BadImageFormatException)
							{
								flag = true;
							}
							// When the runtime refuses the in-memory image, the same bytes are
							// written to disk and loaded from that file.
							if (flag)
							{
								// Each resource gets its own folder under the temp path, named
								// after the resource name.
								string path = Path.Combine(Path.GetTempPath(), text4);
								string text5 = Path.Combine(path, text3 + ResourceStrings.GetString(16956));
								if (!File.Exists(text5) || !EmbeddedAssemblyResolver.extractedFiles.ContainsKey(text5))
								{
									try
									{
										// The path is recorded before writing, so a write that
										// throws is not retried later in this process, and
										// LoadFile tries whatever file is there.
										EmbeddedAssemblyResolver.extractedFiles[text5] = null;
										if (!Directory.Exists(Path.GetDirectoryName(text5)))
										{
											Directory.CreateDirectory(Path.GetDirectoryName(text5));
										}
										FileStream fileStream = new FileStream(text5, FileMode.Create, FileAccess.Write);
										fileStream.Write(array, 0, array.Length);
										fileStream.Close();
									}
									catch
									{
									}
								}
								assembly3 = Assembly.LoadFile(text5);
							}
							// The key is the full trimmed requested name, so a request differing
							// only in version is a new key.
							EmbeddedAssemblyResolver.loadedAssemblies.Add(text, assembly3);
							return assembly3;
						}
					}
					catch (Exception)
					{
					}
					// A missing resource or any exception along the way yields null, leaving the
					// load failure to the runtime.
					return null;
				}
				result = assembly2;
			}
			return result;
		}

		private static string ToSimpleName(string name)
		{
			string text = name.Trim();
			int num = text.IndexOf(',');
			if (num >= 0)
			{
				text = text.Substring(0, num);
			}
			return text;
		}

		/// <summary>
		/// Maps each requested full name to its loaded Assembly; it also serves as the lock object.
		/// </summary>
		private static Hashtable loadedAssemblies = new Hashtable();

		/// <summary>
		/// Only the keys are used: temp paths this process has written.
		/// </summary>
		private static Hashtable extractedFiles = new Hashtable();

		private static bool registered = false;
	}
}
