namespace ComponentPro
{
    // Replace with commercial license key to use Ultimate Word package
    // OR just leave it as it is to use the evaluation version
    public static class LicenseKey
    {
        /// <summary>
        /// Passed to LicenseManager.SetLicenseKey whenever an example is constructed.
        /// </summary>
        public const string Key = "{TrialLicenseKey}";
    }
}
