namespace ComponentPro.Saml2.EasySaml
{
    using System.Collections.Generic;

    /// <summary>
    /// Settings of one authentication request that override the partner identity provider's configuration.
    /// </summary>
    public class AuhtnRequestSettings
    {
        public AuhtnRequestSettings()
        {
            AllowCreate = true;
            RequestedAuthnContexts = new List<string>();
            TrustedIdentityProviders = new List<TrustedIdentityProvider>();
        }

        public bool ForceAuthn { get; set; }

        public bool IsPassive { get; set; }

        public bool AllowCreate { get; set; }

        public string ProviderName { get; set; }

        public string SPNameQualifier { get; set; }

        /// <summary>The authentication context class references to request.</summary>
        public IList<string> RequestedAuthnContexts { get; set; }

        /// <summary>How the identity provider compares them: exact, minimum, maximum or better.</summary>
        public string RequestedAuthnContextComparison { get; set; }

        /// <summary>The identity providers the request may be passed to (its Scoping IDPList).</summary>
        public IList<TrustedIdentityProvider> TrustedIdentityProviders { get; set; }
    }

    /// <summary>
    /// An identity provider named in the IDPList of an authentication request.
    /// </summary>
    public class TrustedIdentityProvider
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
