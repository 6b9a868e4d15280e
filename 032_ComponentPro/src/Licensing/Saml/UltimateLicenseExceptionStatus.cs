namespace ComponentPro.Licensing.Saml
{
    /// <summary>
    /// Specifies the reason for a license failure.
    /// </summary>
    public enum UltimateLicenseExceptionStatus
    {
        /// <summary>
        /// The license key is invalid.
        /// </summary>
        InvalidKey = 0,

        /// <summary>
        /// The license date is invalid.
        /// </summary>
        InvalidDate = 1,

        /// <summary>
        /// The license has expired.
        /// </summary>
        LicenseExpired = 2,
    }
}
