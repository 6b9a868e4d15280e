namespace ComponentPro
{
    /// <summary>
    /// Contains license key for the component.
    /// </summary>
    public static class LicenseKey
    {
        /// <summary>
        /// Read once at startup and passed to LicenseManager before the server exists.
        /// </summary>
        public const string Key = "{TrialLicenseKey}";
    }
}
