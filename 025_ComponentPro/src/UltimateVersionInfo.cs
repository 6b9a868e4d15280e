using System;

/// <summary>
/// This class provides version information.
/// </summary>
internal sealed class UltimateVersionInfo
{
    /// <summary>
    /// Product name.
    /// </summary>
    public const string ProductName = "Mail";

    /// <summary>
    /// Product year.
    /// </summary>
    public const int BuildYear = 2021;

    /// <summary>
    /// Product month.
    /// </summary>
    public const int BuildMonth = 12;

    /// <summary>
    /// Product day.
    /// </summary>
    public const int BuildDay = 21;

    /// <summary>
    /// Platform identifier.
    /// </summary>
    public const string PlatformName = ".NET CF";

    /// <summary>
    /// Product version.
    /// </summary>
    public const string Version = "7.2.35.302";

    /// <summary>
    /// Returns version string of Ultimate Product.
    /// </summary>
    /// <returns>Version string.</returns>
    public static string GetVersionString()
    {
        return "Ultimate " + ProductName + " v" + Version + " for " + PlatformName;
    }
}
