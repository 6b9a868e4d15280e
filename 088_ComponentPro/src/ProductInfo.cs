/// <summary>
/// Holds constant product identification strings used by the library.
/// </summary>
internal sealed class ProductInfo {
    public const string Version = "7.0.20.226";
    public const string Platform = ".NET CF";
    public const string TrialLabel = "(Trial)";
    public const string ProductName = "FileSystem";
}
