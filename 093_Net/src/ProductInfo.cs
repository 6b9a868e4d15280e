/// <summary>
/// Holds fixed product identity constants and returns a readable product title.
/// </summary>
internal sealed class ProductInfo
{
	public const int Year = 2020;
	public const int Month = 3;
	public const int Day = 20;

	public const string Platform = ".NET Core/Standard";

	public const string Version = "7.2.40.234";

	public const string ProductName = "Ftp";

	public static string GetProductTitle()
	{
		// The title uses literals that repeat ProductName, Version and Platform, so editing those
		// constants leaves it unchanged.
		return "Ultimate " + "Ftp" + " v" + "7.2.40.234" + " for " + ".NET Core/Standard";
	}
}
