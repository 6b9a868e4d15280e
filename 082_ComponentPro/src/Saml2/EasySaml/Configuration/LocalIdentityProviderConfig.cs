/*
 * Holds the local identity provider's settings: the name, description and signing certificates it
 * inherits, plus the single sign-on service URL. Every value is stored as given, with no checks.
 */
namespace ComponentPro.Saml2.EasySaml.Configuration
{
    using ComponentPro.Saml2;

    /// <summary>
    /// This class contains the local identity provider configuration information.
    /// </summary>
    public class LocalIdentityProviderConfig : LocalProviderConfig
	{
        /// <summary>
        /// Null until set. The setter accepts any string, including an empty one.
        /// </summary>
        private string singleSignOnServiceUrl;

        /// <summary>
        /// Specifies the URL of the SAML 2.0 single sign-on (SSO) service hosted by the local identity provider. Partner service providers use this URL to initiate SAML SSO.
        /// </summary>
        public string SingleSignOnServiceUrl
        {
            get
            {
                return this.singleSignOnServiceUrl;
            }
            set
            {
                this.singleSignOnServiceUrl = value;
            }
        }
	}
}
