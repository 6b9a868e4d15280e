namespace ComponentPro.Saml2.EasySaml.Configuration 
{
    /// <summary>
    /// SAML 2 Relying Party configuration. This configuration defines how ComponentPro.Saml2 works as an service provider. 
    /// </summary>
    public class PartnerIdentityProviderConfig : PartnerProviderConfig
    {
        /// <summary>
        /// These fields only store values. No setter checks its input, so null, empty or unknown
        /// strings are kept as given and returned unchanged.
        /// </summary>
        private string mSingleSignOnServiceUrl;
        /// <summary>
        /// This private field is separate from the base class's private field of the same name. The
        /// sign-on binding and the logout binding can therefore differ, although both start as
        /// HTTP-Redirect.
        /// </summary>
        private string mBinding;
        /// <summary>
        /// Signing outgoing authentication requests is off until enabled.
        /// </summary>
        private bool mSignAuthnRequest;
        private bool mForceAuthn;
        /// <summary>
        /// This is the only expectation flag that starts as true. See the constructor.
        /// </summary>
        private bool mExpectAssertionOrResponseSigned;
        /// <summary>
        /// The next two flags are documented as being ORed with the combined flag above. Setting
        /// either one to true can add a requirement but cannot remove one.
        /// </summary>
        private bool mExpectResponseSigned;
        private bool mExpectAssertionSigned;
        private bool mExpectAssertionEncrypted;
        /// <summary>
        /// The Disable flags below start false, so every check they name stays on unless a flag is
        /// set to true.
        /// </summary>
        private bool mDisableAssertionReplayCheck;
        private bool mDisableRecipientCheck;
        private bool mDisableTimePeriodCheck;
        private bool mDisableAudienceRestrictionCheck;
        private bool mDisableAuthnContextCheck;
        /// <summary>
        /// When false, a pending authentication request is not replaced by a new one.
        /// </summary>
        private bool mOverridePendingAuthnRequest;
        private string mProviderName;
        /// <summary>
        /// Stays null until set. No comparison value is filled in here.
        /// </summary>
        private string mAuthnContextComparison;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public PartnerIdentityProviderConfig()
        {
            // Sign-on defaults to the HTTP-Redirect binding. The base constructor runs first and
            // sets its own, separate logout binding to the same value.
            mBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";
            // Received assertions or responses are required to be signed by default. With this set
            // to false and the two narrower flags also false, none of these three flags asks for a
            // signature.
            mExpectAssertionOrResponseSigned = true;
        }

        /// <summary>
        /// Gets or sets URL of the SSO service provided by the IdP.
        /// </summary>
        /// <value>The service URL.</value>
        public string SingleSignOnServiceUrl
        {
            // Has no default and stays null until configured.
            get { return mSingleSignOnServiceUrl; }
            set { mSingleSignOnServiceUrl = value; }
        }

        /// <summary>
        /// Gets or sets the SSO binding.
        /// </summary>
        /// <value>The SSO binding.</value>
        public string SingleSignOnServiceBinding
        {
            // Returns this class's sign-on binding field, not the logout binding held in the base
            // class.
            get { return mBinding; }
            set { mBinding = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether an SP initiated request is signed.
        /// </summary>
        /// <value><c>true</c> if sign authn request; otherwise, <c>false</c>.</value>
        public bool SignAuthnRequest
        {
            get { return mSignAuthnRequest; }
            set { mSignAuthnRequest = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable force authentication flag in SP initiated requests.
        /// </summary>
        /// <value><c>true</c> if force authn; otherwise, <c>false</c>.</value>
        public bool ForceAuthn
        {
            get { return mForceAuthn; }
            set { mForceAuthn = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the received assertions and responses are expected to be signed.
        /// </summary>
        /// <value><c>true</c> if sign response; otherwise, <c>false</c>.</value>
        /// <remarks>Default is true.</remarks>
        public bool ExpectAssertionOrResponseSigned
        {
            // Documented default is true, which matches the constructor.
            get { return mExpectAssertionOrResponseSigned; }
            set { mExpectAssertionOrResponseSigned = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the received responses are expected to be signed.
        /// </summary>
        /// <value><c>true</c> if sign response; otherwise, <c>false</c>.</value>
        /// <remarks>Default is false.</remarks>
        /// <remarks>OR operator is applied to this parameter and <see cref="ExpectAssertionOrResponseSigned"/>.</remarks>
        public bool ExpectResponseSigned
        {
            // Effective rule: a signed response is expected when this flag or
            // ExpectAssertionOrResponseSigned is true.
            get { return mExpectResponseSigned; }
            set { mExpectResponseSigned = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the received assertions are expected to be signed.
        /// </summary>
        /// <value><c>true</c> if sign response; otherwise, <c>false</c>.</value>
        /// <remarks>Default is false.</remarks>
        /// <remarks>OR operator is applied to this parameter and <see cref="ExpectAssertionOrResponseSigned"/>.</remarks>
        public bool ExpectAssertionSigned
        {
            // Effective rule: a signed assertion is expected when this flag or
            // ExpectAssertionOrResponseSigned is true.
            get { return mExpectAssertionSigned; }
            set { mExpectAssertionSigned = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the received assertions are expected to be encrypted.
        /// </summary>
        /// <value><c>true</c> if assertions are expected to be encrypted; otherwise, <c>false</c>.</value>
        public bool ExpectAssertionEncrypted
        {
            // Defaults to false. Encryption of received assertions is not required unless this is
            // set.
            get { return mExpectAssertionEncrypted; }
            set { mExpectAssertionEncrypted = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to check if assertion replay check is made.
        /// </summary>
        /// <value><c>true</c> if replay check is ignored; otherwise, <c>false</c>.</value>
        /// <remarks>This check should be disabled only in exceptional conditions.</remarks>
        public bool DisableAssertionReplayCheck
        {
            // True turns the replay check off. The name is inverted, so false means the check
            // runs.
            get { return mDisableAssertionReplayCheck; }
            set { mDisableAssertionReplayCheck = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to check the destination/recipient attribute in the response..
        /// </summary>
        /// <value><c>true</c> if recipient check is ignored; otherwise, <c>false</c>.</value>
        public bool DisableRecipientCheck
        {
            get { return mDisableRecipientCheck; }
            set { mDisableRecipientCheck = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to check the time the assertion is sent and received. 
        /// </summary>
        /// <value><c>true</c> if time period check is ignored; otherwise, <c>false</c>.</value>
        public bool DisableTimePeriodCheck
        {
            get { return mDisableTimePeriodCheck; }
            set { mDisableTimePeriodCheck = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to check the service provider is the expected party for the given request/response.
        /// </summary>
        /// <value><c>true</c> if audience restriction check is ignored; otherwise, <c>false</c>.</value>
        public bool DisableAudienceRestrictionCheck
        {
            get { return mDisableAudienceRestrictionCheck; }
            set { mDisableAudienceRestrictionCheck = value; }
        }

        /// <summary>
        /// Gets or sets Authn Context check.
        /// </summary>
        /// <value><c>true</c> if AuthnContext check is disabled; otherwise, <c>false</c>.</value>
        public bool DisableAuthnContextCheck
        {
            get { return mDisableAuthnContextCheck; }
            set { mDisableAuthnContextCheck = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether pending authentication request is overrides by new valid requests.
        /// </summary>
        /// <value><c>true</c> if pending AuthnRequest is overridden if a new one comes; otherwise, <c>false</c>.</value>
        /// <remarks>This check should be disabled only in exceptional conditions such as the user gives up the first one and start a new one.</remarks>
        public bool OverridePendingAuthnRequest
        {
            // Defaults to false, which keeps the first pending request.
            get { return mOverridePendingAuthnRequest; }
            set { mOverridePendingAuthnRequest = value; }
        }

        /// <summary>
        /// Gets or sets the name of the provider.
        /// </summary>
        /// <value>The name of the provider.</value>
        public string ProviderName
        {
            get { return mProviderName; }
            set { mProviderName = value; }
        }

        /// <summary>
        /// Gets or sets the AuthnContextComparison.
        /// </summary>
        /// <value>AuthnContextComparison.</value>
        public string AuthnContextComparison
        {
            // Stored as a free string. Nothing here limits it to particular comparison values.
            get { return mAuthnContextComparison; }
            set { mAuthnContextComparison = value; }
        }
    }
}
