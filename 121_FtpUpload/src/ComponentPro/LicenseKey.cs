namespace ComponentPro
{
    /// <summary>
    /// This class contains license key.
    /// </summary>
    public static class LicenseKey
    {
        /// <summary>
        /// A placeholder that must be replaced with a valid key.
        /// </summary>
        public const string Key = "{TrialLicenseKey}";
    }
}
