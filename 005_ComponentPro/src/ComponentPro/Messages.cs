/*
 * Message texts for exceptions raised across the components, two of them with placeholders for
 * arguments. For example, PlatformChecker uses CompactFrameworkOnly.
 */
namespace ComponentPro {
    internal static class Messages {
        public const string ArgumentOutOfRange = "Argument is out of range of valid values.";
        /// <summary>
        /// {0} and {1} receive the lowest and highest allowed values.
        /// </summary>
        public const string ArgumentOutOfRangeWithBounds = "Argument is out of range of valid values. It must be in a range from {0} to {1}.";
        public const string ArgumentEmpty = "Argument cannot be empty.";
        public const string ObjectDisposed = "Object was disposed.";
        public const string TimeoutExceeded = "Timeout exceeded.";
        public const string CompactFrameworkOnly = "This component has been compiled for .NET Compact Framework. Please use assemblies compiled for your plaftorm.";
    }
}
