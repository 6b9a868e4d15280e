namespace ComponentPro
{
    /// <summary>
    /// License key
    /// </summary>
    public static class LicenseKey
    {
        /// <summary>
        /// The license key
        /// </summary>
        public const string Key = "{TrialLicenseKey}";
    }
}
