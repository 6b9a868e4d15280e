/// <summary>
/// Holds compile-time string constants naming the build's version, target platform, product and
/// license label.
/// </summary>
internal sealed class UltimateVersionInfo
{
  public const string Version = "7.0.40.2";
  public const string PlatformName = "Xamarin.Android";
  public const string ProductName = "FileSync";

  public const string LicenseName = "(Trial)";
}
