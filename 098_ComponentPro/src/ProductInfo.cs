/// <summary>
/// Holds compile-time string constants for this build's platform, edition, version and assembly
/// name.
/// </summary>
internal sealed class ProductInfo {
    public const string Platform = "Xamarin.iOS";
    public const string EditionType = "(Trial)";
    public const string ProductVersion = "6.7.40.27027";
    public const string Assembly = "IPLookup";
    public ProductInfo() {
    }
}
