/// <summary>
/// Holds compile-time constants for the build's date, target platform, version string and product
/// name.
/// </summary>
internal sealed class ProductInfo
{
  public const int BuildYear = 2020;
  public const int BuildMonth = 3;
  public const int BuildDay = 19;
  public const string Platform = "Xamarin.Mac";
  public const string Version = "7.2.40.234";
  public const string ProductName = "WhoIs";
}
