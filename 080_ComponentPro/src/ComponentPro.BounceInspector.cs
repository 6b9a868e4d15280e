/// <summary>
/// Compile-time constants giving the product name, version string, platform label and the release
/// date as separate year, month and day.
/// </summary>
internal sealed class ProductInfo
{
	public const int ReleaseYear = 2020;
	public const int ReleaseMonth = 3;
	public const int ReleaseDay = 19;
	public const string Platform = ".NET Core/Standard";
	public const string Version = "7.2.40.234";
	public const string ProductName = "BounceInspector";
} // class ProductInfo
