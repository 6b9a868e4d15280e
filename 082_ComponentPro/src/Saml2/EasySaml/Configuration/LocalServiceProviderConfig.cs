/*
 * Holds the local service provider's settings: what it inherits from ProviderConfig plus the
 * assertion consumer service URL. SamlServiceProvider makes that URL absolute against the current
 * request and puts it in AuthnRequest messages when no URL is passed in, and also passes it on
 * when a response arrives.
 */
namespace ComponentPro.Saml2.EasySaml.Configuration
{
    using System.Linq;
    using ComponentPro.Saml2;

    /// <summary>
    /// This class contains the local service provider configuration information.
    /// </summary>
    public class LocalServiceProviderConfig : LocalProviderConfig
	{
        private string assertionConsumerServiceUrl;

        /// <summary>
        /// Specifies the URL of the SAML 2.0 assertion consumer service (ACS) hosted by the local service provider. The ACS is an endpoint which accepts SAML responses from partner identity providers.
        /// </summary>
        public string AssertionConsumerServiceUrl
        {
            get
            {
                return this.assertionConsumerServiceUrl;
            }
            set
            {
                this.assertionConsumerServiceUrl = value;
            }
        }
    }
}
