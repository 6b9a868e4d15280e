/// <summary>
/// Fixed product name, platform, edition and version strings held as compile-time constants.
/// </summary>
internal sealed class ProductInfo
{
	public const string Platform = "Xamarin.Mac";
	public const string Edition = "(Trial)";
	public const string Version = "7.0.40.226";
	public const string ProductName = "FileSync";
}
