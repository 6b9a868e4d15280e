/// <summary>
/// Holds the product name, version, target framework range and build label as string constants.
/// </summary>
internal sealed class ProductInfo
{
	public const string ProductName = "Zip";
	public const string Version = "6.8.40.4155";
	public const string TargetFramework = ".NET 4.0 -> 4.6";
	public const string BuildType = "(Production)";
}
