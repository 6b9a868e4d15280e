/*
 * Holds compile-time constant strings that describe the product: its platform, trial label,
 * version and name.
 */
namespace ComponentPro.Common
{
    internal sealed class ProductInfo
    {
        public const string Platform = ".NET CF";
        public const string TrialSuffix = "(Trial)";
        public const string Version = "6.7.20.27027";
        public const string ProductName = "Common";
    }
}
