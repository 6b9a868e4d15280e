/*
 * Provides platform and runtime facts found through reflection: cached assembly loading, a
 * late-bound wrapper over the Mono.Posix symbolic-link type, platform checks and the Mono major
 * version. The assembly cache is guarded by a lock. The other lazy getters compute their value on
 * first read and keep it in static fields for later reads.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ComponentPro
{
	internal static class ReflectionPlugin
	{
		/// <summary>
		/// Keyed by the exact assembly string, so two spellings of the same name are loaded and
		/// cached separately.
		/// </summary>
		private static Dictionary<string, Assembly> assemblimCache
			= new Dictionary<string, Assembly>();

		public static Assembly LoadAssembly(string assemblyString)
		{
			// The lock covers lookup, load and add together, so each name is added once. A failing
			// Assembly.Load throws out of the lock and caches nothing.
			lock (assemblimCache)
			{
				Assembly result;
				if (assemblimCache.TryGetValue(assemblyString, out result))
					return result;
				result = Assembly.Load(assemblyString);
				assemblimCache.Add(assemblyString, result);
				return result;
			}
		}

		private static Assembly posix;
		private static Assembly Posix
		{
			get
			{
				if (posix == null)
					posix = LoadAssembly("Mono.Posix, Version=2.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
				return posix;
			}
		}

		public class UnixSymbolicLinkInfo
		{
			private readonly object instance;
			private readonly Type type;

			public UnixSymbolicLinkInfo(string path)
			{
				if (string.IsNullOrEmpty(path))
					throw new ArgumentNullException("path");
				// Created by type name from Mono.Posix, with the path as the only constructor
				// argument, so this class needs no compile-time reference to that assembly.
				instance = ReflectionPlugin.Posix.CreateInstance("Mono.Unix.UnixSymbolicLinkInfo", false,
					BindingFlags.CreateInstance | BindingFlags.Public | BindingFlags.Instance, null,
					new string[] { path }, null, null);
				type = instance.GetType();
			}

			public string ContentsPath
			{
				get
				{
					// The property is looked up by name on every read rather than once.
					PropertyInfo prop = type.GetProperty("ContentsPath");
					if (prop == null)
						throw new InvalidOperationException("Cannot find the 'ContentsPath' property.");
					return (string)prop.GetValue(instance, null);
				}
			}
		}


		internal static readonly Version DefaultVersion = new Version(0, 0, 0, 0);

		internal static string RuntimeLocation
		{
			get
			{
				if (runtimeLocation == null)
				{
					// Set to empty before the attempt, so after a failure empty is returned and
					// later reads skip the attempt.
					runtimeLocation = "";
					try
					{
						runtimeLocation = typeof(int).GetType().Assembly.Location;
					}
					catch
					{
					}
				}
				return runtimeLocation;
			}
		}

		public static Version PCLVersion
		{
			get
			{
				if (pclVersion == null)
				{
					// Same pattern as RuntimeLocation: a failure leaves DefaultVersion, and the
					// attempt is not repeated.
					pclVersion = DefaultVersion;
					try
					{
						pclVersion = typeof(int).GetType().Assembly.GetName().Version;
					}
					catch
					{
					}
				}
				return pclVersion;
			}
		}


		internal static void PlatformCheck()
		{
			// WinCE and every platform other than Unix throw; Unix passes unless the check below
			// matches.
			switch (Environment.OSVersion.Platform)
			{
				case PlatformID.WinCE:
					throw new NotSupportedException("This component does not support .NET Compact Framework. Please use assemblies compiled for .NET Compact Framework.");
				case PlatformID.Unix:
					if (Environment.OSVersion.Platform == PlatformID.Unix && PCLVersion.ToString() == "2.0.5.0" && RuntimeLocation == "mscorlib.dll")
						throw new NotSupportedException("This component does not support Xamarin Android. Please use assemblies compiled for Xamarin Android.");
					break;
				default:
					throw new NotSupportedException("This component has been compiled for Xamarin iOS. It can be used on non-Windows systems only.");
			}
		}

		public static bool MonoEnvironment
		{
			get
			{
				PlatformID pid = Environment.OSVersion.Platform;
				// True only for the Unix and MacOSX platform ids.
				return (pid == PlatformID.Unix || pid == PlatformID.MacOSX);

			}
		}

		private static string runtimeLocation;
		private static Version pclVersion;

		private static int monoMajorVersion;

		public static int? GetMonoMajorVersion()
		{
			// The field acts as a three-state cache: 0 means not yet computed, -1 means no version
			// was found, and any other value is the major version.
			int cache = monoMajorVersion;
			if (cache == 0)
			{
				cache = -1; // a real value can't be zero
				try
				{
					// The Mono.Runtime type is found only when running on Mono, so elsewhere the
					// lookup returns null and the result stays -1.
					Type monoRuntime = Type.GetType("Mono.Runtime", false);
					if (monoRuntime != null)
					{
						MethodInfo info = monoRuntime.GetMethod("GetDisplayName",
							BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
						if (info != null)
						{
							string version = info.Invoke(null, null) as string;
							if (version != null)
							{
								// For example, a name such as "6.12.0 (build)" gives "6.12.0"
								// before the first space, which yields major version 6. Text with
								// no space, or with fewer than two characters before the space,
								// leaves -1. So does a prefix that Version cannot parse, because
								// the throw is caught.
								int startPos = version.IndexOf(' ');
								if (startPos > 1)
								{
									Version v = new Version(version.Substring(0, startPos));
									cache = v.Major;
								}
							}
						}
					}
				}
				catch
				{
				}
				monoMajorVersion = cache;
			}
			if (cache < 0)
				return null;
			return cache;
		}

	}
}
