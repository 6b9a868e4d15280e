/*
 * Compile-time product constants; LicenseManager combines BuildYear, BuildMonth and BuildDay into
 * a UTC date that a non-trial key's expiry must not precede.
 */
namespace ComponentPro
{    
    internal sealed class ProductConsts
    {
        public const string BaseSupportedDotNetVersion = ".NET 4.0 -> 5.0.x";        
        public const int BuildYear = 2020;
        public const int BuildMonth = 3;
        public const int BuildDay = 19;
        public const string FileVersion = "7.2.40.234";
        public const string ProductSuite = "TemplateEngine";

    }
}
