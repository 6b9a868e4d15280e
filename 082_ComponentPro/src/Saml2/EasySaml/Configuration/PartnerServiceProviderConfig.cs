/*
 * Holds the settings for one partner service provider: where its assertion consumer service is,
 * whether its authentication requests are expected to be signed, whether responses and assertions
 * sent to it are signed or encrypted, and how long an issued assertion stays valid. Every property
 * is a plain stored value with no checks. The URL starts null and the four flags start false. Only
 * the lifetime starts from a non-default value, which the constructor sets.
 */
namespace ComponentPro.Saml2.EasySaml.Configuration
{
    using System;
    using ComponentPro.Saml2;

    /// <summary>
    /// This class contains the partner service provider configuration information.
    /// </summary>
    public class PartnerServiceProviderConfig : PartnerProviderConfig
	{
        private string assertionConsumerServiceUrl;
        /// <summary>
        /// False by default, like the other three flags beside it, until configuration sets it.
        /// </summary>
        private bool expectAuthnRequestSigned;
        private bool signResponse;
        private bool signAssertion;
        private bool encryptAssertion;
        private TimeSpan assertionLifeTime;

        /// <summary>
        /// Three minutes (0 hours, 3 minutes, 0 seconds), shared by all instances as the starting
        /// assertion lifetime.
        /// </summary>
        private static readonly TimeSpan DefaultAssertionLifeTime = new TimeSpan(0, 3, 0);

        /// <summary>
        /// Copies the three-minute default into the instance, so a partner that never sets
        /// AssertionLifeTime still gets a nonzero lifetime rather than TimeSpan.Zero.
        /// </summary>
        public PartnerServiceProviderConfig() : base() {
            this.assertionLifeTime = PartnerServiceProviderConfig.DefaultAssertionLifeTime;
        }
        /// <summary>
        /// Gets or sets the URL of the SAML 2.0 Assertion Consumer Service (ACS) hosted by the partner service provider.
        /// </summary>
        /// <returns>The URL of the SAML 2.0 Assertion Consumer Service (ACS) hosted by the partner service provider.</returns>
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

        /// <summary>
        /// Gets or sets whether the partner service provider will send signed authentication requests.
        /// </summary>
        /// <returns>Whether the partner service provider will send signed authentication requests.</returns>
        public bool ExpectAuthnRequestSigned
        {
            get
            {
                return this.expectAuthnRequestSigned;
            }
            set
            {
                this.expectAuthnRequestSigned = value;
            }
        }

        /// <summary>
        /// Get or sets whether the local identity provider will sign the response to be sent.
        /// </summary>
        /// <returns>Whether the local identity provider will sign the response to be sent.</returns>
        public bool SignResponse
        {
            get
            {
                return this.signResponse;
            }
            set
            {
                this.signResponse = value;
            }
        }

        /// <summary>
        /// Get or sets whether the local identity provider will sign the assertion to be sent.
        /// </summary>
        /// <returns>Whether the local identity provider will sign the assertion to be sent.</returns>
        public bool SignAssertion
        {
            get
            {
                return this.signAssertion;
            }
            set
            {
                this.signAssertion = value;
            }
        }

        /// <summary>
        /// Get or sets whether the local identity provider will encrypt the assertion to be sent.
        /// </summary>
        /// <returns>Whether the local identity provider will encrypt the assertion to be sent.</returns>
        public bool EncryptAssertion
        {
            get
            {
                return this.encryptAssertion;
            }
            set
            {
                this.encryptAssertion = value;
            }
        }

        /// <summary>
        /// The lifetime given to assertions for this partner. It defaults to three minutes from the
        /// constructor and accepts any TimeSpan unchecked, including zero or negative values.
        /// </summary>
        public TimeSpan AssertionLifeTime
        {
            get
            {
                return this.assertionLifeTime;
            }
            set
            {
                this.assertionLifeTime = value;
            }
        }
    }
}
