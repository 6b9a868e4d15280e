namespace ComponentPro.Licensing.TemplateEngine
{
    /// <summary>
    /// Specifies errors encountered by some method or property.
    /// </summary>
    public enum UltimateLicenseExceptionStatus
    {
        /// <summary>Invalid key.</summary>
        InvalidKey = 0,

        /// <summary>Invalid date.</summary>
        InvalidDate = 1,

        /// <summary>License expired.</summary>
        LicenseExpired = 2
    }
}
