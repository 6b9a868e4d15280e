/*
 * Holds constant English exception messages shared across the assembly. Because they are const,
 * their text is compiled into every place that uses them.
 */
namespace ComponentPro
{
	internal static class Messages
	{
		public const string ArgumentOutOfRange = "Argument is out of range of valid values.";
		/// <summary>
		/// A composite format string: pass the lower and upper bounds to string.Format. For
		/// example, 1 and 10 give "...in a range from 1 to 10."
		/// </summary>
		public const string ArgumentOutOfRangeWithLimits = "Argument is out of range of valid values. It must be in a range from {0} to {1}.";
		public const string ArgumentEmpty = "Argument cannot be empty.";
		public const string ObjectDisposed = "Object was disposed.";
		public const string TimeoutExceeded = "Timeout exceeded.";
		public const string CompactFrameworkNotSupported = "This component does not support .NET Compact Framework. Please use assemblies compiled for .NET Compact Framework.";
		public const string XamarinIosNotSupported = "This component does not support Xamarin iOS. Please use assemblies compiled for Xamarin iOS.";
		public const string XamarinAndroidNotSupported = "This component does not support Xamarin Android. Please use assemblies compiled for Xamarin Android.";
		public const string CompiledForXamarinIos = "This component has been compiled for Xamarin iOS. It can be used on non-Windows systems only.";
		public const string CompiledForXamarinAndroid = "This component has been compiled for Xamarin Android. It can be used on non-Windows systems only.";
		/// <summary>
		/// Used when the local path cannot be accessed. The next two messages cover a path that is
		/// missing and a path that is a directory.
		/// </summary>
		public const string LocalPathNotAccessible = "Local path is not a file path or you do not have permission to access it.";
		public const string LocalPathNotFound = "Local path is not a file path or a part of the path doesn't exists.";
		public const string LocalPathIsDirectory = "Local path is not a file but a directory.";
	}
}
