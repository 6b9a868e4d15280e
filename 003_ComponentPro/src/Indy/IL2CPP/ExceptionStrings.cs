namespace Indy.IL2CPP
{
    /// <summary>
    /// Holds fixed English message texts for argument, disposal, timeout, platform and local-path
    /// errors; since they are const, each compiling caller embeds the values directly.
    /// </summary>
    internal static class ExceptionStrings
    {
        public const string ArgumentOutOfRange = "Argument is out of range of valid values.";

        /// <summary>
        /// A composite format string where {0} is the lower bound and {1} the upper, so
        /// string.Format with 0 and 100 yields "from 0 to 100".
        /// </summary>
        public const string ArgumentOutOfRangeWithBounds = "Argument is out of range of valid values. It must be in a range from {0} to {1}.";

        public const string ArgumentEmpty = "Argument cannot be empty.";

        public const string ObjectDisposed = "Object was disposed.";

        public const string TimeoutExceeded = "Timeout exceeded.";


        /// <summary>
        /// This message and the next two tell the caller to switch to assemblies built for the
        /// named platform.
        /// </summary>
        public const string CompactFrameworkNotSupported = "This component does not support .NET Compact Framework. Please use assemblies compiled for .NET Compact Framework.";

        public const string XamarinIosNotSupported = "This component does not support Xamarin iOS. Please use assemblies compiled for Xamarin iOS.";

        public const string XamarinAndroidNotSupported = "This component does not support Xamarin Android. Please use assemblies compiled for Xamarin Android.";

        /// <summary>
        /// These two state the build's target platform and that it runs only on non-Windows
        /// systems.
        /// </summary>
        public const string CompiledForXamarinIos = "This component has been compiled for Xamarin iOS. It can be used on non-Windows systems only.";
        public const string CompiledForXamarinAndroid = "This component has been compiled for Xamarin Android. It can be used on non-Windows systems only.";

        /// <summary>
        /// Three separate local-path failures follow: not a file path or access denied, part of the
        /// path missing, and the path naming a directory.
        /// </summary>
        public const string LocalPathNoAccess = "Local path is not a file path or you do not have permission to access it.";

        public const string LocalPathNotFound = "Local path is not a file path or a part of the path doesn't exists.";

        public const string LocalPathIsDirectory = "Local path is not a file but a directory.";
    }
}
