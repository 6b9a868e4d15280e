/// <summary>
/// Answers runtime and platform questions from process-wide caches: it loads assemblies by name
/// once, reads the core library's location and version, finds the Mono major version by reflection,
/// and rejects unsupported platforms in CheckPlatform. Each lazy value is computed on first read
/// and kept, including the fallback left when the lookup throws, so a failed lookup is not retried.
/// UnixSymbolicLink reaches Mono.Posix only through reflection.
/// </summary>
internal static class PlatformHelper {
    private static System.Reflection.Assembly posixAssembly;
    private static string coreLibraryLocation;
    private static System.Version coreLibraryVersion;
    private static int monoMajorVersion;
    public static System.Reflection.Assembly LoadAssembly(string assemblyName) {
        // The cache is keyed by the exact name string, so two spellings of one assembly get
        // separate entries; if Assembly.Load throws, nothing is stored and the next call tries
        // again.
        lock (loadedAssemblies) {
            System.Reflection.Assembly assembly;
            if (loadedAssemblies.TryGetValue(assemblyName, out assembly)) {
                return assembly;
            }
            assembly = System.Reflection.Assembly.Load(assemblyName);
            loadedAssemblies.Add(assemblyName, assembly);
            return assembly;
        }
    }
    private static System.Reflection.Assembly PosixAssembly {
        get {
            // No lock here: two threads may both call LoadAssembly, but its cache hands both the
            // same Assembly object.
            if (posixAssembly == null) {
                posixAssembly = LoadAssembly("Mono.Posix, Version=2.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
            }
            return posixAssembly;
        }
    }
    internal static string CoreLibraryLocation {
        get {
            if (coreLibraryLocation == null) {
                // Set before the attempt so that a throwing lookup still leaves a non-null value
                // and is not repeated.
                coreLibraryLocation = "";
                try {
                    // typeof(int).GetType() is the runtime's own Type implementation, so this
                    // reads the assembly that defines it.
                    coreLibraryLocation = typeof(int).GetType().Assembly.Location;
                } catch {
                }
            }
            return coreLibraryLocation;
        }
    }
    public static System.Version CoreLibraryVersion {
        get {
            if (coreLibraryVersion == null) {
                coreLibraryVersion = EmptyVersion;
                try {
                    coreLibraryVersion = typeof(int).GetType().Assembly.GetName().Version;
                } catch {
                }
            }
            return coreLibraryVersion;
        }
    }
    internal static void CheckPlatform() {
        System.PlatformID platform = System.Environment.OSVersion.Platform;
        // Checks run in order and the last one rejects everything but Unix; PlatformID.MacOSX, for
        // example, reaches it and throws.
        if (platform == System.PlatformID.WinCE) {
            throw new System.NotSupportedException("This component does not support .NET Compact Framework. Please use assemblies compiled for .NET Compact Framework.");
        }
        if (platform == System.PlatformID.Unix && CoreLibraryVersion.ToString() == "2.0.5.0" && CoreLibraryLocation != "mscorlib.dll") {
            throw new System.NotSupportedException("This component does not support Xamarin iOS. Please use assemblies compiled for Xamarin iOS.");
        }
        if (platform != System.PlatformID.Unix) {
            throw new System.NotSupportedException("This component has been compiled for Xamarin Android. It can be used on non-Windows systems only.");
        }
    }
    public static bool IsUnix {
        get {
            switch (System.Environment.OSVersion.Platform) {
            case System.PlatformID.Unix:
            case System.PlatformID.MacOSX:
                return true;
            default:
                return false;
            }
        }
    }
    public static System.Nullable<int> GetMonoMajorVersion() {
        int version = monoMajorVersion;
        // Zero marks not yet computed and -1 marks not Mono or unreadable, so the outcome is
        // cached after the first call.
        if (version == 0) {
            version = -1;
            try {
                System.Type runtimeType = System.Type.GetType("Mono.Runtime", false);
                if (runtimeType != null) {
                    System.Reflection.MethodInfo displayNameMethod = runtimeType.GetMethod("GetDisplayName", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    if (displayNameMethod != null) {
                        string displayName = displayNameMethod.Invoke(null, null) as string;
                        if (displayName != null) {
                            int spaceIndex = displayName.IndexOf(' ');
                            // For "5.4.1 (x)" the space is at 5, "5.4.1" parses and Major gives 5;
                            // for "12 x" the text "12" makes the Version constructor throw, the
                            // catch leaves -1, and null is returned.
                            if (spaceIndex > 1) {
                                System.Version parsed = new System.Version(displayName.Substring(0, spaceIndex));
                                version = parsed.Major;
                            }
                        }
                    }
                }
            } catch {
            }
            monoMajorVersion = version;
        }
        if (version < 0) {
            return null;
        }
        return version;
    }
    private static System.Collections.Generic.Dictionary<string, System.Reflection.Assembly> loadedAssemblies = new System.Collections.Generic.Dictionary<string, System.Reflection.Assembly>();
    internal static readonly System.Version EmptyVersion = new System.Version(0, 0, 0, 0);
    public class UnixSymbolicLink {
        private readonly object linkInfo;
        private readonly System.Type linkInfoType;
        public UnixSymbolicLink(string path) {
            // An empty path is rejected with ArgumentNullException as well as a null one.
            if (string.IsNullOrEmpty(path)) {
                throw new System.ArgumentNullException("path");
            }
            linkInfo = PlatformHelper.PosixAssembly.CreateInstance("Mono.Unix.UnixSymbolicLinkInfo", false, System.Reflection.BindingFlags.CreateInstance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new object[]{path}, null, null);
            linkInfoType = linkInfo.GetType();
        }
        public string ContentsPath {
            get {
                // Looked up by name on every read, on the runtime type of the reflected object.
                System.Reflection.PropertyInfo property = linkInfoType.GetProperty("ContentsPath");
                if (property == null) {
                    throw new System.InvalidOperationException("Cannot find the 'ContentsPath' property.");
                }
                return (string)property.GetValue(linkInfo, null);
            }
        }
    }
}
