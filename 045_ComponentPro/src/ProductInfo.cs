/*
 * Compile-time constant strings that identify the product: version, name, target platform and
 * trial suffix.
 */
using System;

namespace ComponentPro
{
    internal sealed class ProductInfo
    {
        public const string Version = "6.7.40.27027";
        
        public const string Name = "WhoIs";

        public const string Platform = "Xamarin.Android";
        
        public const string TrialSuffix = "(Trial)";
    }
}
