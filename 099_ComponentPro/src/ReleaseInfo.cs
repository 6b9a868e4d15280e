/// <summary>
/// Build constants; LicenseManager turns Year, Month and Day into the UTC date a non-trial license
/// must reach.
/// </summary>
internal sealed class ReleaseInfo
{
	public const int Year = 2020;
	public const int Month = 3;
	public const int Day = 19;
	public const string Platform = "Xamarin.Mac";
	public const string Version = "7.2.40.234";
	public const string ProductName = "IPLookup";
}
