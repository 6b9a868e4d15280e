/*
 * Holds constant message texts for argument errors, disposal, timeouts and platform support.
 * Because they are const, their values are copied at compile time into the code that uses them.
 */
using System;

namespace ComponentPro
{
	internal static class ResourcesX
	{
		public const string ArgumentOutOfRange = "Argument is out of range of valid values.";
		/// <summary>
		/// The two placeholders take the lower and upper bounds, for use with string.Format.
		/// </summary>
		public const string ArgumentOutOfRangeBetween = "Argument is out of range of valid values. It must be in a range from {0} to {1}.";
		public const string ArgumentCannotBeEmpty = "Argument cannot be empty.";
		public const string ObjectDisposed = "Object was disposed.";
		public const string TimeoutExceeded = "Timeout exceeded.";
		/// <summary>
		/// These platform texts match the literals that PlatformCheck in ReflectionPlugin throws.
		/// </summary>
		public const string CompactFrameworkNotSupported = "This component does not support .NET Compact Framework. Please use assemblies compiled for .NET Compact Framework.";
		public const string XamarinIOSNotSupported = "This component does not support Xamarin iOS. Please use assemblies compiled for Xamarin iOS.";
		public const string XamarinAndroidNotSupported = "This component does not support Xamarin Android. Please use assemblies compiled for Xamarin Android.";
		public const string CompiledForXamarinIOS = "This component has been compiled for Xamarin iOS. It can be used on non-Windows systems only.";
		public const string CompiledForXamarinAndroid = "This component has been compiled for Xamarin Android. It can be used on non-Windows systems only.";
	}
}
