internal sealed class ProductInfo
{
	/// <summary>
	/// The product version.</summary>
	public const string Version = "6.7.20.27027";
	/// <summary>
	/// The product code.</summary>
	public const string ProductCode = ".NET CF";
	/// <summary>
	/// The trial suffix definition.</summary>
	public const string TrialSuffix = "(Trial)";
	/// <summary>
	/// The product name.</summary>
	public const string ProductName = "IPLookup";
}
