/*
 * Supplies the license key that every ExampleBase constructor registers.
 */
namespace ComponentPro
{
    public static class LicenseKey
    {
        public const string Key = "{TrialLicenseKey}";
    }
}
