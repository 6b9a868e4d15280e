/// <summary>
/// Constant product identification strings: platform, edition, version number and product name.
/// </summary>
internal sealed class ProductVersion
{
    public const string Platform = ".NET CF";
    public const string Edition = "(Trial)";
    public const string Version = "6.7.20.27027";
    public const string ProductName = "WhoIs";

    public ProductVersion() { }
}
