/*
 * Holds compile-time string constants for the version number, product name and framework range.
 */
namespace ComponentPro
{
    internal sealed class Version
    {
        public const string Ver = "6.7.40.27027";
        public const string Product = "Common";
        public const string NetVer = ".NET 4.0 -> 4.6";
        public const string Tr = "(Trial)";
    }
}
