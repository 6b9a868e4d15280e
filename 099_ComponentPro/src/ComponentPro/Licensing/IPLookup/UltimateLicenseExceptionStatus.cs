namespace ComponentPro.Licensing.IPLookup
{
    /// <summary>
    /// The reason why a <see cref="ComponentPro.Licensing.IPLookup.UltimateLicenseException"/> is thrown.
    /// </summary>
    public enum UltimateLicenseExceptionStatus
    {
        /// <summary>
        /// The license key is invalid.
        /// </summary>
        InvalidKey = 0,

        /// <summary>
        /// The time period is invalid.
        /// </summary>
        InvalidDate = 1,

        /// <summary>
        /// The license is expired.
        /// </summary>
        LicenseExpired = 2,

        /// <summary>
        /// The license key is for an older version.
        /// </summary>
        InvalidVersion = 3,
    }
}
