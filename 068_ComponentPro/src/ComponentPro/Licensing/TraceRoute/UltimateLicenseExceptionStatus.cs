namespace ComponentPro.Licensing.TraceRoute
{
    /// <summary>
    /// Ultimate exception status.
    /// </summary>
    public enum UltimateLicenseExceptionStatus
    {    
        /// <summary>
        /// Invalid key. 
        /// </summary>
        InvalidKey,

        /// <summary>
        /// Invalid date. 
        /// </summary>
        InvalidDate,

        /// <summary>
        /// License is expired. 
        /// </summary>
        LicenseExpired,
    }
}
