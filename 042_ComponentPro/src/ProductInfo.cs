/// <summary>
/// Keeps fixed product and build details as compile-time constants and returns a single display
/// title.
/// </summary>
internal sealed class ProductInfo
{
	/// <summary>
	/// Const values are copied into any code that uses them when it compiles, so changes need that
	/// code rebuilt.
	/// </summary>
	public const int Year = 2020;

	public const int Month = 3;

	public const int Day = 19;

	public const string SupportedFrameworks = ".NET 4.0 -> 5.0.x";

	public const string Version = "7.2.40.234";

	public const string ProductName = "Terminal";

    public static string GetProductTitle()
    {
        return "Ultimate Terminal v7.2.40.234 for .NET 4.0 -> 5.0.x";
    }
}
