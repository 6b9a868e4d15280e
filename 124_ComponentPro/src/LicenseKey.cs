namespace ComponentPro
{
    /// <summary>
    /// Specifies the ComponentPro license key.
    /// </summary>
    public static class LicenseKey
    {
        /// <summary>
        /// ComponentPro license key.
        /// </summary>
        public const string Key = "{TrialLicenseKey}";
    }
}
