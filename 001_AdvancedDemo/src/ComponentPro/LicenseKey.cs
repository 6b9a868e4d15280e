/*
 * Holds a license key string as a compile-time constant, inlined wherever it is read.
 */
namespace ComponentPro
{
    public static class LicenseKey
    {
        public const string Key = "{TrialLicenseKey}";
    }
}
