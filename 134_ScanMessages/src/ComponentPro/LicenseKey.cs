/*
 * Supplies the key string that Main registers with LicenseManager at startup.
 */
namespace ComponentPro {
    public static class LicenseKey {
        public const string Key = "{TrialLicenseKey}";
    }
}
