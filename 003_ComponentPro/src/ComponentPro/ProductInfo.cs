using System;
using System.Reflection;

namespace ComponentPro
{
    /// <summary>
    /// Product version and edition data kept as constants.
    /// </summary>
    internal sealed class ProductInfo
    {
        internal const string TargetFrameworkRange = ".NET 2.0 -> 3.5"; // .NET Range
        /// <summary>
        /// Edition marker for the trial build.
        /// </summary>
        internal const string VersionSuffix = "(Trial)"; // Release Type / Version Suffix
        internal const string Version = "6.7.20.27027"; // Version
        internal const string Module = "Common"; // Module Name
    }
}
