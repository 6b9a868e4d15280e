/*
 * Holds the license key string that Main registers with LicenseManager.
 */
namespace ComponentPro
{
    public static class LicenseKey
    {
        public const string Key = "{TrialLicenseKey}";
    }
}
