/*
 * Holds the license key string that Main passes to LicenseManager.
 */
namespace ComponentPro {
    public static class LicenseKey {

        public const string Key = "{TrialLicenseKey}";
    }
}
