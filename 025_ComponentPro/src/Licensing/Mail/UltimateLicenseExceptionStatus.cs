namespace ComponentPro.Licensing.Mail {
    /// <summary>
    /// Status values of a license exception.
    /// </summary>
    public enum UltimateLicenseExceptionStatus {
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
