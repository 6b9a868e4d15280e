/// <summary>
/// Holds the component's version string as a compile-time constant for other code to read.
/// </summary>
internal sealed class VersionInfo
{
    public const string Version = "6.3.20.60129";
}
