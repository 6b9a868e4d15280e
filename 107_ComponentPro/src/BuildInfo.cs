/// <summary>
/// Compile-time constants that record this build's release date parts, target platform, version
/// string and product name.
/// </summary>
internal sealed class BuildInfo {
    public const int ReleaseYear = 2020;
    public const int ReleaseMonth = 3;
    public const int ReleaseDay = 19;
    public const string Platform = "Xamarin.Android";
    public const string Version = "7.2.40.234";
    public const string ProductName = "SftpServer";
    public BuildInfo() {
    }
}
