/*
 * Holds the license key that each example's constructor registers before any PDF work.
 */
namespace ComponentPro
{
    public static class LicenseKey
    {
        public const string Key = "{TrialLicenseKey}";
    }
}
