namespace ComponentPro.Licensing.Ssh {
    /// <summary>
    /// Defines available status codes for the exception thrown when using a trial license.
    /// </summary>
    public enum UltimateLicenseExceptionStatus {
        /// <summary>
        /// The license key has been modified and is no longer valid.
        /// </summary>
        InvalidKey,

        /// <summary>
        /// The license contains invalid date.
        /// </summary>
        InvalidDate,
        /// <summary>
        /// The license has expired. Values follow declaration order, so inserting a member above
        /// renumbers this one.
        /// </summary>
        LicenseExpired

    }
}
