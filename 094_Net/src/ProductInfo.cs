internal sealed class ProductInfo {
    public const int ReleaseYear = 2020, ReleaseMonth = 3, ReleaseDay = 20;
    public const string Framework = ".NET 4.0 -> 5.0.x";
    public const string Version = "7.2.40.234", ProductName = "Ftp";
    public static string GetDescription() => "Ultimate Ftp v7.2.40.234 for .NET 4.0 -> 5.0.x";
}
