/*
 * Exposes one license key string as a public compile-time constant.
 */
namespace ComponentPro
{
    public static class LicenseKey
    {
        public const string Key = "{TrialLicenseKey}";
    }
}
