/*
 * Collects the fixed English message texts used for exceptions; ArgumentChecker and PlatformHelper
 * write the same texts as literals, so editing a constant here does not change the messages they
 * throw.
 */
using System;
using System.Threading;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using ComponentPro.Diagnostics;

internal static class Messages {
    public const string ArgumentOutOfRange = "Argument is out of range of valid values.";
    /// <summary>
    /// {0} and {1} are the lower and upper bounds, filled by string.Format or a similar composite
    /// formatting call.
    /// </summary>
    public const string ArgumentOutOfRangeWithBounds = "Argument is out of range of valid values. It must be in a range from {0} to {1}.";
    public const string ArgumentEmpty = "Argument cannot be empty.";
    public const string ObjectDisposed = "Object was disposed.";
    public const string TimeoutExceeded = "Timeout exceeded.";
    /// <summary>
    /// Three of these texts appear word for word in PlatformHelper.CheckPlatform.
    /// </summary>
    public const string CompactFrameworkNotSupported = "This component does not support .NET Compact Framework. Please use assemblies compiled for .NET Compact Framework.";
    public const string XamarinIosNotSupported = "This component does not support Xamarin iOS. Please use assemblies compiled for Xamarin iOS.";
    public const string XamarinAndroidNotSupported = "This component does not support Xamarin Android. Please use assemblies compiled for Xamarin Android.";
    public const string CompiledForXamarinIos = "This component has been compiled for Xamarin iOS. It can be used on non-Windows systems only.";
    public const string CompiledForXamarinAndroid = "This component has been compiled for Xamarin Android. It can be used on non-Windows systems only.";
}
