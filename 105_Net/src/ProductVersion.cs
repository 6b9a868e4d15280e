/// <summary>
/// Holds compile-time build constants for release date, target frameworks, version and family, plus
/// a display string.
/// </summary>
internal sealed class ProductVersion
{
  public const int Year = 2020;
  public const int Month = 3;
  public const int Day = 20;
  public const string TargetFrameworks = ".NET Core/Standard";
  public const string Version = "7.2.40.234";
  public const string Family = "Sftp";

  /// <summary>
  /// Returns a fixed literal, so editing Version or TargetFrameworks does not change this text.
  /// </summary>
  public static string GetVersion() => "Ultimate Sftp v7.2.40.234 for .NET Core/Standard";
}
