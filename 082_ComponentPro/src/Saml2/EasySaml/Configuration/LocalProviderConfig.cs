namespace ComponentPro.Saml2.EasySaml.Configuration
{
    /// <summary>
    /// This class contains the local provider configuration information.
    /// </summary>
    public abstract class LocalProviderConfig : ProviderConfig
    {
        /// <summary>
        /// Creates a LocalProviderConfig object.
        /// </summary>
	    protected LocalProviderConfig()
	    {
	    }
    }
}
