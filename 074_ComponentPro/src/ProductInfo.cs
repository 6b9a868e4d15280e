/// <summary>
/// Holds compile-time constants for the product name, target platform, version and build day, with
/// an empty constructor.
/// </summary>
internal sealed class ProductInfo {
    public const int BuildYear = 2020;
    public const int BuildMonth = 3;
    public const int BuildDay = 19;
    public const string Platform = ".NET CF";
    public const string Version = "7.2.20.234";
    public const string ProductName = "IPLookup";
    public ProductInfo() {
    }
}
