namespace ComponentPro.Licensing.FileSystem
{
    /// <summary>
    /// The enum indicating the status of the license.
    /// </summary>
    public enum UltimateLicenseExceptionStatus
    {
        /// <summary>
        /// <para>Indicate the license is invalid.</para>
        /// </summary>
        InvalidKey,

        /// <summary>
        /// <para>Indicate the date in file system is invalid.</para>
        /// </summary>
        InvalidDate,

        /// <summary>
        /// <para>Indicate the license has been expired.</para>
        /// </summary>
        LicenseExpired,
    }
}
