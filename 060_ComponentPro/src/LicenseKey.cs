namespace ComponentPro
{
    /// <summary>
    /// Holds the key that Main passes to LicenseManager before any SFTP call.
    /// </summary>
    public static class LicenseKey
    {
        /// <summary>
        /// Sets a license key for this product.
        /// </summary>
        public const string Key = "{TrialLicenseKey}";
    }
}
