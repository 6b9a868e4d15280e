using ComponentPro.Saml;
using Microsoft.AspNetCore.Http;
using System.Security.Cryptography;
using System.Xml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// An &lt;AuthnRequest> MAY be signed. SAML does not define any additional signature requirements
    /// for &lt;AuthnRequest>; signing is application-specific.
    /// </summary>
    public class AuthnRequest : RequestAbstractType
    {
        /// <summary>
        /// -1 means unset, and GetXml omits the attribute for any negative value. The parameterless
        /// constructor sets -1; the field's default of 0 would otherwise be written as a real
        /// index.
        /// </summary>
        private int assertionConsumerServiceIndex;
        private string assertionConsumerServiceUrl;
        private int attributeConsumingServiceIndex;
        private Conditions conditions;
        private bool forceAuthn;
        private bool isPassive;
        private NameIdPolicy nameIdPolicy;
        private string protocolBinding;
        private string providerName;
        private RequestedAuthnContext requestedAuthnContext;
        private Scoping scoping;
        private Subject subject;
        /// <summary>
        /// This is set only by the CreateFrom* factories and has no public setter. Requests built
        /// directly keep it null.
        /// </summary>
        private string relayState;

        /// <summary>
        /// Gets the relay state.
        /// </summary>
        /// <value>
        /// The relay state.
        /// </value>
        public string RelayState { get { return relayState; } }
        /// <summary>
        /// Creates an AuthnRequest from the query string of the specified HTTP request.
        /// </summary>
        /// <param name="httpRequest">The HTTP request.</param>
        public static AuthnRequest CreateFromHttpRedirect(HttpRequest httpRequest, AsymmetricAlgorithm key)
        {
            return CreateFromHttpRedirect(SamlUtil.RawUrl(httpRequest), "SAMLRequest", key);
        }
        /// <summary>
        /// Creates an AuthnRequest from the query string of the specified HTTP request.
        /// </summary>
        /// <param name="httpRequest">The HTTP request.</param>
        /// <param name="messageQueryName">Query string field name that its value is a SAML request.</param>
        public static AuthnRequest CreateFromHttpRedirect(HttpRequest httpRequest, string messageQueryName, AsymmetricAlgorithm key)
        {
            return CreateFromHttpRedirect(SamlUtil.RawUrl(httpRequest), messageQueryName, key);
        }
        /// <summary>
        /// Creates an AuthnRequest from the query string of the specified url.
        /// </summary>
        /// <param name="redirectUrl">The url which includes a SAML request in query string.</param>
        public static AuthnRequest CreateFromHttpRedirect(string redirectUrl, AsymmetricAlgorithm key)
        {
            return CreateFromHttpRedirect(redirectUrl, "SAMLRequest", key);
        }
        /// <summary>
        /// Creates an AuthnRequest from the query string of the specified url.
        /// </summary>
        /// <param name="redirectUrl">The url which includes a SAML request in query string.</param>
        /// <param name="messageQueryName">Query string field name that its value is a SAML request.</param>
        public static AuthnRequest CreateFromHttpRedirect(string redirectUrl, string messageQueryName, AsymmetricAlgorithm key)
        {
            string relayState;
            string signatureAlgorithm;
            string signature;
            // RedirectUtil decodes the query value and uses the key; relayState is returned
            // through an out parameter. This overload discards the signature algorithm and
            // signature values.
            XmlElement xmlElement = RedirectUtil.ReceiveRequest(redirectUrl, messageQueryName, key, out relayState, out signatureAlgorithm, out signature);
            AuthnRequest result = new AuthnRequest(xmlElement);
            result.relayState = relayState;
            return result;
        }
        /// <summary>
        /// Creates an AuthnRequest from the query string and signature of the specified url.
        /// </summary>
        /// <param name="redirectUrl">The url which includes a SAML request in query string.</param>
        /// <param name="key"></param>
        /// <param name="signatureAlg"></param>
        /// <param name="signature"></param>
        /// <returns></returns>
        public static AuthnRequest CreateFromHttpRedirect(string redirectUrl, AsymmetricAlgorithm key, out string signatureAlg, out string signature)
        {
            string relayState;
            // Same as above, except the signature algorithm and signature are handed back to the
            // caller.
            XmlElement xmlElement = RedirectUtil.ReceiveRequest(redirectUrl, "SAMLRequest", key, out relayState, out signatureAlg, out signature);
            AuthnRequest result = new AuthnRequest(xmlElement);
            result.relayState = relayState;
            return result;
        }
        /// <summary>
        /// Creates an AuthnRequest from the specified HTTP request.
        /// </summary>
        /// <param name="httpRequest">The HTTP request.</param>
        public static AuthnRequest CreateFromHttpPost(HttpRequest httpRequest)
        {
            return CreateFromHttpPost(httpRequest, "SAMLRequest");
        }
        /// <summary>
        /// Creates an AuthnRequest from the specified HTTP request.
        /// </summary>
        /// <param name="httpRequest">The HTTP request.</param>
        /// <param name="messageFormVariableName">Form control name that its value is a SAML request.</param>
        public static AuthnRequest CreateFromHttpPost(HttpRequest httpRequest, string messageFormVariableName)
        {
            string relayState;
            // The POST binding takes no key here, and relayState comes from the form.
            XmlElement xmlElement = PostUtil.ReceiveRequest(httpRequest, messageFormVariableName, out relayState);
            AuthnRequest result = new AuthnRequest(xmlElement);
            result.relayState = relayState;
            return result;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthnRequest"/> class.
        /// </summary>
        public AuthnRequest()
        {
            this.assertionConsumerServiceIndex = -1;
            this.attributeConsumingServiceIndex = -1;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthnRequest"/> class.
        /// </summary>
        /// <param name="base64String">The base64 string.</param>
        public AuthnRequest(string base64String) : this(SamlUtil.FromBase64String(base64String))
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthnRequest"/> class.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        public AuthnRequest(XmlElement xmlElement) : base(xmlElement)
        {
            // The defaults are set before the validity check and attribute reads. If
            // c_c.c_f9dcbef7 returns a sentinel for an absent attribute, that value overwrites -1.
            this.assertionConsumerServiceIndex = -1;
            this.attributeConsumingServiceIndex = -1;
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthenticationRequest);
            }
            this.forceAuthn = c_c.c_3fdc33f2(xmlElement, "ForceAuthn");
            this.isPassive = c_c.c_3fdc33f2(xmlElement, "IsPassive");
            this.protocolBinding = c_c.c_c451aec8(xmlElement, "ProtocolBinding");
            this.assertionConsumerServiceIndex = c_c.c_f9dcbef7(xmlElement, "AssertionConsumerServiceIndex");
            this.assertionConsumerServiceUrl = c_c.c_c451aec8(xmlElement, "AssertionConsumerServiceURL");
            this.attributeConsumingServiceIndex = c_c.c_f9dcbef7(xmlElement, "AttributeConsumingServiceIndex");
            this.providerName = c_c.c_c451aec8(xmlElement, "ProviderName");
            foreach (XmlNode n in xmlElement.ChildNodes)
            {
                if (n is XmlElement)
                {
                    XmlElement x = (XmlElement)n;
                    // Known children are matched in turn. A repeated element keeps the last
                    // occurrence, and unknown children are ignored.
                    if (Subject.IsValid(x))
                    {
                        this.subject = new Subject(x);
                    }
                    else
                    if (NameIdPolicy.IsValid(x))
                    {
                        this.nameIdPolicy = new NameIdPolicy(x);
                    }
                    else
                    if (Conditions.IsValid(x))
                    {
                        this.conditions = new Conditions(x);
                    }
                    else
                    if (RequestedAuthnContext.IsValid(x))
                    {
                        this.requestedAuthnContext = new RequestedAuthnContext(x);
                    }
                    else
                    if (Scoping.IsValid(x))
                    {
                        this.scoping = new Scoping(x);
                    }
                }
            }	
        }
        /// <summary>
        /// <inheritdoc cref="SamlObject.CreateSignedXml()"/>
        /// </summary>
        /// <returns></returns>
        protected override PrefixSignedXml CreateSignedXml()
        {
            // Builds and caches the document on first use, so the signature covers the XML as it
            // was then. Properties changed afterwards are not signed.
            if (base.a == null)
            {
                XmlElement xmlElement = this.GetXml();
                base.a = xmlElement.OwnerDocument;
            }
            return new c_n(base.a);
        }
        /// <summary>
        /// Checks whether the specified XmlElement is an AuthnRequest.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AuthnRequest") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
        }
        /// <summary>
        /// <inheritdoc cref="SamlObject.GetXml(XmlDocument)"/>
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xe = xmlDocument.CreateElement("samlp", "AuthnRequest", "urn:oasis:names:tc:SAML:2.0:protocol");
            base.UpdateXml(xe);
            // ForceAuthn and IsPassive are always written, even when false, unlike the optional
            // attributes below.
            xe.SetAttribute("ForceAuthn", (this.forceAuthn ? "true" : "false"));
            xe.SetAttribute("IsPassive", (this.isPassive ? "true" : "false"));
            if (!string.IsNullOrEmpty(this.protocolBinding))
            {
                xe.SetAttribute("ProtocolBinding", this.protocolBinding);
            }
            // Zero is a valid index and is written; only negative values mean unset.
            if (this.assertionConsumerServiceIndex >= 0)
            {
                xe.SetAttribute("AssertionConsumerServiceIndex", this.assertionConsumerServiceIndex.ToString());
            }
            if (!string.IsNullOrEmpty(this.assertionConsumerServiceUrl))
            {
                xe.SetAttribute("AssertionConsumerServiceURL", this.assertionConsumerServiceUrl);
            }
            if (this.attributeConsumingServiceIndex >= 0)
            {
                xe.SetAttribute("AttributeConsumingServiceIndex", this.attributeConsumingServiceIndex.ToString());
            }
            if (!string.IsNullOrEmpty(this.providerName))
            {
                xe.SetAttribute("ProviderName", this.providerName);
            }
            // Children are written in the fixed order Subject, NameIDPolicy, Conditions,
            // RequestedAuthnContext, Scoping, whatever order they were parsed in.
            if (this.subject != null)
            {
                xe.AppendChild(this.subject.GetXml(xmlDocument));
            }
            if (this.nameIdPolicy != null)
            {
                xe.AppendChild(this.nameIdPolicy.GetXml(xmlDocument));
            }
            if (this.conditions != null)
            {
                xe.AppendChild(this.conditions.GetXml(xmlDocument));
            }
            if (this.requestedAuthnContext != null)
            {
                xe.AppendChild(this.requestedAuthnContext.GetXml(xmlDocument));
            }
            if (this.scoping != null)
            {
                xe.AppendChild(this.scoping.GetXml(xmlDocument));
            }
            return xe;
        }
        /// <summary>
        /// Index value into the set of
        /// AssertionConsumerService elements described in the metadata. At
        /// most one of AttributeConsumingServiceIndex and the combination
        /// of ProtocolBinding and AssertionConsumerServiceURL MAY be
        /// included.
        /// </summary>
        /// <value>
        /// The assertion consumer service index.
        /// </value>
        public int AssertionConsumerServiceIndex
        {
            get { return this.assertionConsumerServiceIndex; }
            set { this.assertionConsumerServiceIndex = value; }
        }
        /// <summary>
        /// Indirectly identifies the location to which
        /// the &lt;Response> message should be returned to the requester
        /// using the SAML protocol binding specified by ProtocolBinding.
        /// </summary>
        /// <value>
        /// The assertion consumer service URL.
        /// </value>
        public string AssertionConsumerServiceUrl
        {
            get { return this.assertionConsumerServiceUrl; }
            set { this.assertionConsumerServiceUrl = value; }
        }
        /// <summary>
        /// Indirect identification of the SAML attributes that
        /// the requester desires or requires to be supplied in the
        /// assertion(s) from the identity provider. At most one of
        /// AttributeConsumingServiceIndex and the combination of
        /// ProtocolBinding and AssertionConsumerServiceURL MAY be included.
        /// </summary>
        /// <value>
        /// The attribute consuming service index.
        /// </value>
        public int AttributeConsumingServiceIndex
        {
            get { return this.attributeConsumingServiceIndex; }
            set { this.attributeConsumingServiceIndex = value; }
        }
        /// <summary>
        /// Specifics any additional parameters of the identity provider
        /// to authentication request processing.
        /// </summary>
        /// <value>
        /// The conditions.
        /// </value>
        public Conditions Conditions
        {
            get { return this.conditions; }
            set { this.conditions = value; }
        }
        /// <summary>
        /// Indicates with a Boolean value
        /// whether the identity provider MUST authenticate the presenter
        /// directly rather than rely on a previous security context. If the
        /// value is true, the identity provider MUST prevent presentation of
        /// any security mechanisms that depend on a pre-established context
        /// (e.g. TLS session resumption, or a security cookie that indicates
        /// a previous login to an IdP) and SHOULD take steps to ensure that
        /// the user is present.
        /// </summary>
        /// <value>
        /// <c>true</c> if force authn; otherwise, <c>false</c>.
        /// </value>
        public bool ForceAuthn
        {
            get { return this.forceAuthn; }
            set { this.forceAuthn = value; }
        }
        /// <summary>
        /// Indicates with a Boolean value whether
        /// the identity provider and any interacting principal (via a user
        /// agent) SHOULD NOT take control of the interface, or SHOULD
        /// interact with the principal.
        /// </summary>
        /// <value>
        /// <c>true</c> if is passive; otherwise, <c>false</c>.
        /// </value>
        public bool IsPassive
        {
            get { return this.isPassive; }
            set { this.isPassive = value; }
        }
        /// <summary>
        /// A request may include a name identifier policy
        /// that describes the kinds of name identifiers and other assistance
        /// that the service provider needs to receive from the identity
        /// provider.
        /// </summary>
        /// <value>
        /// The name identifier policy.
        /// </value>
        public NameIdPolicy NameIdPolicy
        {
            get { return this.nameIdPolicy; }
            set { this.nameIdPolicy = value; }
        }
        /// <summary>
        /// A URI reference that identifies the SAML protocol
        /// binding to be used when returning the &lt;Response> message. See
        /// SAML Bindings [SAMLBind] for more information about protocol
        /// bindings defined for SAML.
        /// </summary>
        /// <value>
        /// The protocol binding.
        /// </value>
        public string ProtocolBinding
        {
            get { return this.protocolBinding; }
            set { this.protocolBinding = value; }
        }
        /// <summary>
        /// Specifies the human-readable name of the
        /// requester for use by the presenter's user agent or the identity
        /// provider.
        /// </summary>
        /// <value>
        /// The name of the provider.
        /// </value>
        public string ProviderName
        {
            get { return this.providerName; }
            set { this.providerName = value; }
        }
        /// <summary>
        /// Specifies the authentication context
        /// requirements of authentication statements returned in response
        /// to the request.
        /// </summary>
        /// <value>
        /// The requested authn context.
        /// </value>
        public RequestedAuthnContext RequestedAuthnContext
        {
            get { return this.requestedAuthnContext; }
            set { this.requestedAuthnContext = value; }
        }
        /// <summary>
        /// This element MUST be ignored if the IsPassive flag is set to "true".
        /// </summary>
        /// <value>
        /// The scoping.
        /// </value>
        public Scoping Scoping
        {
            get { return this.scoping; }
            set { this.scoping = value; }
        }
        /// <summary>
        /// Specifies the requested subject of the resulting assertion(s).
        /// </summary>
        /// <value>
        /// The subject.
        /// </value>
        public Subject Subject
        {
            get { return this.subject; }
            set { this.subject = value; }
        }
        /// <summary>
        /// Redirects the specified HTTP response.
        /// </summary>
        /// <param name="httpResponse">The HTTP response.</param>
        /// <param name="baseUrl"></param>
        /// <param name="relayState">State information that will be returned unmodified by the responder
        /// with the actual authentication response.</param>
        /// <param name="key">Asymmetric algorithm key used to sign the sent request message.</param>
        /// <param name="signatureAlgorithm">Signature algorithm used to sign the sent request message.</param>
        public void Redirect(HttpResponse httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            // Serializes the request from its current properties on each call, then signs it with
            // key and signatureAlgorithm.
            RedirectUtil.SendRequest(httpResponse, baseUrl, this.GetXml(), relayState, key, signatureAlgorithm);
        }
        /// <summary>
        /// Redirects the specified HTTP response.
        /// </summary>
        /// <param name="httpResponse">The HTTP response.</param>
        /// <param name="baseUrl"></param>
        /// <param name="relayState">State information that will be returned unmodified by the responder
        /// with the actual authentication response.</param>
        /// <param name="key">Asymmetric algorithm key used to sign the sent request message.</param>
        public void Redirect(HttpResponse httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key)
        {
            // Passes a null algorithm, so RedirectUtil chooses the default signature algorithm.
            RedirectUtil.SendRequest(httpResponse, baseUrl, this.GetXml(), relayState, key, null);
        }
        /// <summary>
        /// Sends a form that posts the XML of this AutnRequest to the IDP via the specified HTTP response.
        /// </summary>
        /// <param name="httpResponse">The HTTP response.</param>
        /// <param name="baseUrl"></param>
        /// <param name="relayState">State information that will be returned unmodified by the responder
        /// with the actual authentication response.</param>
        public void SendHttpPost(HttpResponse httpResponse, string baseUrl, string relayState)
        {
            // This POST form is not signed by this method.
            PostUtil.SendRequest(httpResponse, baseUrl, this.GetXml(), relayState);
        }
    }
}
