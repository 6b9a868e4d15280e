/*
 * Holds compile-time constants describing the build: its day, version string, supported framework
 * range and product name.
 */
namespace ComponentPro.Net.Mail
{
    sealed class BuildInfo
    {
        public const int BuildYear = 2020;
        public const int BuildMonth = 3;
        public const int BuildDay = 19;
        public const string SupportedFrameworks = ".NET 4.0 -> 5.0.x";
        public const string Version = "7.2.40.234";
        public const string ProductName = "BounceInspector";
    }
}
