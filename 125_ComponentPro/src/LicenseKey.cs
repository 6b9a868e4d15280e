/*
 * Holds the license key string that ExampleBase registers before any sample runs.
 */
namespace ComponentPro
{
    public static class LicenseKey
    {
        public const string Key = "{TrialLicenseKey}";
    }
}
