namespace ComponentPro.Saml2.EasySaml
{
    /// <summary>
    /// Enum with possible error statuses for EasySamlConfigurationException.
    /// </summary>
    public enum EasySamlConfigurationExceptionStatus
    {
        /// <summary>
        /// Indicates general error.
        /// </summary>
        GeneralFailure = -1,
    }
}
