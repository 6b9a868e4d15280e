namespace ComponentPro
{
    /// <summary>
    /// This static class contains the license key that was registered to you. You must set
    /// the license key to unlock the component's functionality.
    /// </summary>
    public static class LicenseKey
    {
        /// <summary>
        /// Set the value of this constant to the license key you have received.
        /// </summary>
        public const string Key = "{TrialLicenseKey}";
    }
}
