/// <summary>
/// Holds constant build and product metadata and builds a display title string.
/// </summary>
internal sealed class ProductInfo
{
	public const int BuildYear = 2020;

	public const int BuildMonth = 3;

	public const int BuildDay = 20;

	public const string SupportedFrameworks = ".NET 4.0 -> 5.0.x";

	public const string Version = "7.2.40.234";

	public const string ProductName = "Sftp";

	public static string GetProductTitle()
	{
		// The title repeats these values as literals, so changing the constants alone leaves it
		// unchanged.
		return "Ultimate Sftp v7.2.40.234 for " + ".NET 4.0 -> 5.0.x";
	}
}
