/*
 * Holds a license key string as a compile-time constant.
 */
namespace ComponentPro
{
    public static class LicenseKey{ public const string Key = "{TrialLicenseKey}";}
}
