/// <summary>
/// Holds compile-time constant strings naming the product, its platform, edition and version;
/// instances carry no state.
/// </summary>
internal sealed class ProductInfo
{
	public const string Version = "7.0.40.226";
	public const string Platform = "Xamarin.Android";
	public const string Edition = "(Trial)";
	public const string ProductName = "FileSystem";

	public ProductInfo()
	{
	}
}
