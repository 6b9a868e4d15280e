/// <summary>
/// Compile-time constants describing this build: its release year, month and day, target platform,
/// version string and package name.
/// </summary>
internal sealed class VersionInfo
{
    public const int VersionYear = 2020;
    public const int VersionMonth = 3;
    public const int VersionDay = 20;
    public const string Platform = ".NET Core/Standard";
    public const string VersionString = "7.2.40.234";
    public const string PackageName = "Zip";
}
