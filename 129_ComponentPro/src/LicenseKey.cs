namespace ComponentPro
{
    /// <summary>
    /// License key of the libraries used in the samples.
    /// </summary>
    public static class LicenseKey
    {
        /// <summary>
        /// Placeholder key shared by the samples.
        /// </summary>
        public const string Key = "{TrialLicenseKey}";
    }
}
