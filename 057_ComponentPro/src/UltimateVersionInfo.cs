/// <summary>
/// Fixed name and version constants; Version becomes the about-box product ID.
/// </summary>
internal sealed class UltimateVersionInfo {
    public const string PlatformName = ".NET 2.0 -> 3.5";
    public const string LicenseName = "(Production)";
    public const string Version = "6.6.20.61229";
    public const string ProductName = "VsPackageInstaller";
}
