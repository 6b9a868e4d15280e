/// <summary>
/// Constant strings naming the build's platform, edition, version and package.
/// </summary>
internal sealed class ProductInfo
{
    public const string Platform = "Xamarin.Android";
    public const string Edition = "(Trial)";
    public const string Version = "6.7.40.27027";
    public const string Name = "Dns";
}
