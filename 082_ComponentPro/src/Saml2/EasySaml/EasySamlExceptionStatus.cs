namespace ComponentPro.Saml2.EasySaml
{
    /// <summary>
    /// Enum with possible error statuses for EasySamlException.
    /// </summary>
    public enum EasySamlExceptionStatus
    {
        /// <summary>
        /// Indicates a file was not specified and no default was available.
        /// </summary>
        FileNameNotSpecified = 1000,

        /// <summary>
        /// Indicates general error.
        /// </summary>
        GeneralFailure = -1
    }
}
