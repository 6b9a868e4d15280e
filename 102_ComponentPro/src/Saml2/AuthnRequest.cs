using System;
using System.Security.Cryptography;
using ComponentPro.Saml;
using System.Xml;
using System.Web;

namespace ComponentPro.Saml2 {
	/// <summary>
	/// This element represents an authentication request
	/// </summary>
	public class AuthnRequest : RequestAbstractType {

		/// <summary>
		/// Each optional child element is held in its own field and stays null when the parsed XML
		/// lacks it, so GetXml writes only the children that were set or read.
		/// </summary>
		private NameIdPolicy nameIdPolicy;
		/// <summary>
		/// -1 marks the index as absent; GetXml writes an index attribute only when the value is
		/// zero or more, so any negative value leaves it out.
		/// </summary>
		private int assertionConsumerServiceIndex = -1;
		private int attributeConsumingServiceIndex = -1;
		private string assertionConsumerServiceUrl;
		private string providerName;
		private string protocolBinding;
		private bool forceAuthn;
		private bool isPassive;
		private RequestedAuthnContext requestedAuthnContext;
		private Conditions conditions;
        private Scoping scoping;
        private Subject subject;
        /// <summary>
        /// Only the CreateFrom factory methods set this field, so it stays null for a request built
        /// with a constructor.
        /// </summary>
        private string relayState;

        /// <summary>
        /// Gets the relay state.
        /// </summary>
        public string RelayState
        {
            get { return this.relayState; }
        }

		/// <summary>
        /// Creates AuthnRequest object from the specified HTTP request object. 
        /// </summary>
		/// <param name="httpRequest">HTTP request</param>
        /// <param name="key">public/private key of the issuer (null if the request is not signed)</param>
        /// <returns>AuthnRequest object</returns>
		public static AuthnRequest CreateFromHttpRedirect(HttpRequestBase httpRequest,
            AsymmetricAlgorithm key)
        {
            // The plain overloads read the message from the "SAMLRequest" query parameter; the
            // overloads taking messageQueryName let a caller use another name.
            return CreateFromHttpRedirect(httpRequest.RawUrl, "SAMLRequest", key);
        }

		/// <summary>
		/// Creates AuthnRequest object from the specified HTTP request object. 
		/// </summary>
		/// <param name="httpRequest">HTTP request</param>
        /// <param name="key">public/private key of the issuer (null if the request is not signed)</param>
		/// <param name="messageQueryName">Name of the query that contains the SAML message (Usually SAMLRequest)</param>
		/// <returns>AuthnRequest object</returns>
        public static AuthnRequest CreateFromHttpRedirect(HttpRequestBase httpRequest,
            string messageQueryName, AsymmetricAlgorithm key)
        {
            return CreateFromHttpRedirect(httpRequest.RawUrl, messageQueryName, key);
        }

		/// <summary>
        /// Creates AuthnRequest object from the specified HTTP request object. 
        /// </summary>
		/// <param name="httpRequest">HTTP request</param>
        /// <param name="key">public/private key of the issuer (null if the request is not signed)</param>
        /// <returns>AuthnRequest object</returns>
        public static AuthnRequest CreateFromHttpRedirect(HttpRequest httpRequest, AsymmetricAlgorithm key)
        {
            return CreateFromHttpRedirect(httpRequest.RawUrl, "SAMLRequest", key);
        }

		/// <summary>
		/// Creates AuthnRequest object from the specified HTTP request object. 
		/// </summary>
		/// <param name="httpRequest">HTTP request</param>
        /// <param name="key">public/private key of the issuer (null if the request is not signed)</param>
		/// <param name="messageQueryName">Name of the query that contains the SAML message (Usually SAMLRequest)</param>
		/// <returns>AuthnRequest object</returns>
        public static AuthnRequest CreateFromHttpRedirect(HttpRequest httpRequest, string messageQueryName,
            AsymmetricAlgorithm key)
        {
            return CreateFromHttpRedirect(httpRequest.RawUrl, messageQueryName, key);
        }

		/// <summary>
        /// Creates AuthnRequest object from the specified URL string that is sent via redirect binding. 
        /// </summary>
		/// <param name="redirectUrl">URL that contains the encoded SAML request</param>
        /// <param name="key">public/private key of the issuer (null if the request is not signed)</param>
        /// <returns>AuthnRequest object</returns>
        public static AuthnRequest CreateFromHttpRedirect(string redirectUrl, AsymmetricAlgorithm key)
        {
            return CreateFromHttpRedirect(redirectUrl, "SAMLRequest", key);
        }

		/// <summary>
        /// Creates AuthnRequest object from the specified URL string that is sent via redirect binding. 
        /// </summary>
		/// <param name="redirectUrl">URL that contains the encoded SAML request</param>
		/// <param name="messageQueryName">Name of the query that contains the SAML message (Usually SAMLRequest)</param>
        /// <param name="key">public/private key of the issuer (null if the request is not signed)</param>
		/// <returns>AuthnRequest object</returns>
        public static AuthnRequest CreateFromHttpRedirect(string redirectUrl, string messageQueryName, AsymmetricAlgorithm key)
        {
            // The signature algorithm and signature come back from ReceiveRequest but this
            // overload drops them; use the overload with out parameters to get them.
            string relayState = null;
            string signatureAlg = null;
            string signature = null;
            // The raw URL is passed whole so the query string can be decoded and, when a key is
            // given, checked against the signature before any XML is parsed.
            XmlElement xe = RedirectUtil.ReceiveRequest(redirectUrl, messageQueryName, key,
                out relayState, out signatureAlg, out signature);
            // The AuthnRequest constructor throws a SamlException when the decoded element is not
            // a protocol AuthnRequest.
            AuthnRequest authnRequest = new AuthnRequest(xe);
            // Relay state travels beside the message rather than inside it, so it is copied onto
            // the object after construction.
            authnRequest.relayState = relayState;
            return authnRequest;
        }

        /// <summary>
        /// Creates AuthnRequest object from the specified URL string that is sent via redirect binding. 
        /// </summary>
        /// <param name="redirectUrl">URL that contains the encoded SAML request</param>
        /// <param name="key">public/private key of the issuer (null if the request is not signed)</param>
        /// <param name="signatureAlg">signature algorithm</param>
        /// <param name="signature">signature</param>
        /// <returns>AuthnRequest object</returns>
        public static AuthnRequest CreateFromHttpRedirect(string redirectUrl, AsymmetricAlgorithm key,
            out string signatureAlg, out string signature)
        {
            // Like the overload above, but it hands the signature algorithm and signature to the
            // caller instead of dropping them.
            string relayState = null;
            XmlElement xe = RedirectUtil.ReceiveRequest(redirectUrl, "SAMLRequest", key,
                out relayState, out signatureAlg, out signature);
            AuthnRequest authnRequest = new AuthnRequest(xe);
            authnRequest.relayState = relayState;
            return authnRequest;
        }

        /// <summary>
        /// Creates AuthnRequest object from the specified HTTP request object. 
        /// </summary>
        /// <param name="httpRequest">HTTP request</param>
        /// <returns>AuthnRequest object</returns>
        public static AuthnRequest CreateFromHttpPost(HttpRequestBase httpRequest)
        {
            return CreateFromHttpPost(httpRequest, "SAMLRequest");
        }

		/// <summary>
		/// Creates AuthnRequest object from the specified HTTP request object. 
		/// </summary>
		/// <param name="httpRequest">HTTP request</param>
		/// <param name="messageFormVariableName">
		/// The name of the form variable that contains the base 64 Saml request. 
		/// It is SAMLRequest if it is empty.
		/// </param>
		/// <returns>AuthnRequest object</returns>
        public static AuthnRequest CreateFromHttpPost(HttpRequestBase httpRequest, string messageFormVariableName)
        {
            string relayState;
            // No key is taken here, so the POST overloads do no signature check on their own.
            XmlElement xe = PostUtil.ReceiveRequest(httpRequest, messageFormVariableName, out relayState);
            AuthnRequest authnRequest = new AuthnRequest(xe);
            authnRequest.relayState = relayState;
            return authnRequest;
        }

		/// <summary>
		/// Creates AuthnRequest object from the specified HTTP request object. 
		/// </summary>
		/// <param name="httpRequest">HTTP request</param>
		/// <returns>AuthnRequest object</returns>
        public static AuthnRequest CreateFromHttpPost(HttpRequest httpRequest)
        {
            return CreateFromHttpPost(httpRequest, "SAMLRequest");
        }

		/// <summary>
		/// Creates AuthnRequest object from the specified HTTP request object. 
		/// </summary>
		/// <param name="httpRequest">HTTP request</param>
		/// <param name="messageFormVariableName">
		/// The name of the form variable that contains the base 64 Saml request. 
		/// It is SAMLRequest if it is empty.
		/// </param>
		/// <returns>AuthnRequest object</returns>
        public static AuthnRequest CreateFromHttpPost(HttpRequest httpRequest, string messageFormVariableName)
        {
            string relayState;
            XmlElement xe = PostUtil.ReceiveRequest(httpRequest, messageFormVariableName, out relayState);
            AuthnRequest authnRequest = new AuthnRequest(xe);
            authnRequest.relayState = relayState;
            return authnRequest;
        }

		/// <summary>
		/// Constructs a new AuthnRequest instance.
		/// </summary>
		public AuthnRequest()
			: base() {
			// The field initializers already set -1; the constructor sets it again so both indexes
			// start as absent.
			this.assertionConsumerServiceIndex = (-1);
			this.attributeConsumingServiceIndex = (-1);
		}

		/// <summary>
		/// Constructs an AuthnRequest instance by loading the Xml respresentation of the object from the given text. 
		/// </summary>
		/// <param name="base64String">A text with the Xml representation of an AuthnRequest instance</param>
        public AuthnRequest(string base64String)
            : this(SamlUtil.FromBase64String(base64String))
        {
        }

		/// <summary>
		/// Constructs an AuthnRequest instance by loading the Xml respresentation of the object from the given XML element. 
		/// </summary>
		/// <param name="xmlElement">An xml element with the Xml representation of an AuthnRequest instance</param>
		public AuthnRequest(XmlElement xmlElement)
			: base(xmlElement) {
			// The indexes are reset before parsing so an attribute missing from the XML leaves
			// them absent and they are not emitted on output.
			this.assertionConsumerServiceIndex = (-1);
			this.attributeConsumingServiceIndex = (-1);
			// Only the local name and namespace are checked; the attributes and children below are
			// read without schema validation.
			if (!IsValid(xmlElement)) {
				throw new SamlException(
					SamlExceptionStatus.XmlIsNotAnAuthenticationRequest);
			}
			// A missing ForceAuthn or IsPassive attribute is read as false.
			this.forceAuthn = xmlElement.IsTrue("ForceAuthn");
			this.isPassive = xmlElement.IsTrue("IsPassive");
			this.protocolBinding = xmlElement.GetString("ProtocolBinding");
			// If GetIntegerNullable returns a negative value for a missing attribute, the index
			// stays below zero and GetXml does not emit it.
			this.assertionConsumerServiceIndex = xmlElement.GetIntegerNullable(
				"AssertionConsumerServiceIndex");
			this.assertionConsumerServiceUrl = xmlElement.GetString("AssertionConsumerServiceURL");
			this.attributeConsumingServiceIndex = xmlElement.GetIntegerNullable(
				"AttributeConsumingServiceIndex");
			this.providerName = xmlElement.GetString("ProviderName");
			// Children are matched by their own IsValid checks and unknown elements are skipped;
			// if a child type repeats, the last one wins.
			foreach (XmlNode xn in xmlElement.ChildNodes) {
				if (xn is XmlElement) {
					XmlElement child = (XmlElement)xn;
					if (Subject.IsValid(child)) {
						this.subject = new Subject(child);
					} else if (NameIdPolicy.IsValid(child)) {
						this.nameIdPolicy = new NameIdPolicy(child);
					} else if (Conditions.IsValid(child)) {
						this.conditions = new Conditions(child);
					} else if (RequestedAuthnContext.IsValid(child)) {
						this.requestedAuthnContext = new RequestedAuthnContext(child);
					} else if (Scoping.IsValid(child)) {
						this.scoping = new Scoping(child);
					} 
				}
			}
		}

        /// <summary>
        /// The document is built from GetXml once and then cached in x, so later signing reuses the
        /// same document instead of building a new one.
        /// </summary>
        protected override PrefixSignedXml CreateSignedXml()
        {
            if (OwnerDocument == null)
            {
                XmlElement xmlElement = this.GetXml();
                OwnerDocument = xmlElement.OwnerDocument;
            }
            return new Saml2SignedXml(OwnerDocument);
        }

		/// <summary>
		/// Indicates whether the given XML element is a valid SAML Authentication Request element.
		/// </summary>
		/// <param name="xmlElement">The XML element to check.</param>
		/// <returns>True if it is valid, false otherwise.</returns>
		public static bool IsValid(XmlElement xmlElement) {
			return xmlElement.LocalName.Equals("AuthnRequest") &&
				xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
		}

		/// <summary>
		/// Gets the XmlElement representation of the SAML AuthnRequest object.
		/// </summary>
		/// <param name="xmlDocument">The XML document used to create the XmlElement.</param>
		/// <returns>An XmlElement representation of the AuthnRequest object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument) {
			// The samlp prefix is fixed here, so every AuthnRequest written by this class uses it
			// regardless of the source XML.
			XmlElement xmlElement = xmlDocument.CreateElement("samlp",
				"AuthnRequest", "urn:oasis:names:tc:SAML:2.0:protocol");
			// The base class fills the common request attributes and children first, so they come
			// before the AuthnRequest children, as the schema order requires.
			base.UpdateXml(xmlElement);
			// ForceAuthn and IsPassive are always written, even when false, unlike the optional
			// attributes below.
			xmlElement.SetAttribute("ForceAuthn", this.forceAuthn ? "true" : "false");
			xmlElement.SetAttribute("IsPassive", this.isPassive ? "true" : "false");
			if (!String.IsNullOrEmpty(this.protocolBinding)) {
				xmlElement.SetAttribute("ProtocolBinding", this.protocolBinding);
			}
			// Zero is a valid index, so the check is for zero or more rather than for a positive
			// value.
			if (this.assertionConsumerServiceIndex >= 0) {
				xmlElement.SetAttribute("AssertionConsumerServiceIndex",
					this.assertionConsumerServiceIndex.ToString());
			}
			if (!String.IsNullOrEmpty(this.assertionConsumerServiceUrl)) {
				xmlElement.SetAttribute("AssertionConsumerServiceURL",
					this.assertionConsumerServiceUrl);
			}
			if (this.attributeConsumingServiceIndex >= 0) {
				xmlElement.SetAttribute("AttributeConsumingServiceIndex",
					this.attributeConsumingServiceIndex.ToString());
			}
			if (!String.IsNullOrEmpty(this.providerName)) {
				xmlElement.SetAttribute("ProviderName", this.providerName);
			}
			// The append order Subject, NameIDPolicy, Conditions, RequestedAuthnContext, Scoping
			// follows the schema sequence; reordering these produces XML that does not match the
			// schema.
			if (this.subject != null) {
				xmlElement.AppendChild(
					this.subject.GetXml(xmlDocument));
			}
			if (this.nameIdPolicy != null) {
				xmlElement.AppendChild(
					this.nameIdPolicy.GetXml(xmlDocument));
			}
			if (this.conditions != null) {
				xmlElement.AppendChild(
					this.conditions.GetXml(xmlDocument));
			}
			if (this.requestedAuthnContext != null) {
				xmlElement.AppendChild(
					this.requestedAuthnContext.GetXml(xmlDocument));
			}
            if (this.scoping != null) {
                xmlElement.AppendChild(
                    this.scoping.GetXml(xmlDocument));
            }  
			return xmlElement;
		}

		/// <summary>
		/// Gets or sets the AssertionConsumerService index attribute.
		/// </summary>
		public Int32 AssertionConsumerServiceIndex {
			get {
				return this.assertionConsumerServiceIndex;
			} set {
				this.assertionConsumerServiceIndex = value;
			}
		}

		/// <summary>
		/// Gets or sets the location where authentication response should be sent to.
		/// </summary>
		public string AssertionConsumerServiceUrl {
			get {
				return this.assertionConsumerServiceUrl;
			} set {
				this.assertionConsumerServiceUrl = value;
			}
		}

		/// <summary>
		/// Gets or sets the AttributeConsumingService index attribute.
		/// </summary>
		public Int32 AttributeConsumingServiceIndex {
			get {
				return this.attributeConsumingServiceIndex;
			} set {
				this.attributeConsumingServiceIndex = value;
			}
		}

		/// <summary>
		/// Gets or sets the Conditions element.
		/// </summary>
		public Conditions Conditions {
			get {
				return this.conditions;
			} set {
				this.conditions = value;
			}
		}

		/// <summary>
		/// Gets or sets the ForceAuthn bit.
		/// </summary>
		public bool ForceAuthn {
			get {
				return this.forceAuthn;
			} set {
				this.forceAuthn = value;
			}
		}

		/// <summary>
		/// Gets or sets the IsPassive attribute.
		/// </summary>
		public bool IsPassive {
			get {
				return this.isPassive;
			} set {
				this.isPassive = value;
			}
		}

		/// <summary>
		/// Gets or sets the NameIdPolicy element.
		/// </summary>
		public NameIdPolicy NameIdPolicy {
			get {
				return this.nameIdPolicy;
			} set {
				this.nameIdPolicy = value;
			}
		}

		/// <summary>
		/// Gets or sets the ProtocolBinding attribute.
		/// </summary>
		public string ProtocolBinding {
			get {
				return this.protocolBinding;
			} set {
				this.protocolBinding = value;
			}
		}

		/// <summary>
		/// Gets or sets the ProviderName attribute.
		/// </summary>
		public string ProviderName {
			get {
				return this.providerName;
			} set {
				this.providerName = value;
			}
		}

		/// <summary>
		/// Gets or sets the RequestedAuthnContext element.
		/// </summary>
		public RequestedAuthnContext RequestedAuthnContext {
			get {
				return this.requestedAuthnContext;
			} set {
				this.requestedAuthnContext = value;
			}
		}

        /// <summary>
        /// Gets or sets the scoping element.
        /// </summary>
        public Scoping Scoping
        {
            get
            {
                return this.scoping;
            }
            set
            {
                this.scoping = value;
            }
        }

		/// <summary>
		/// Gets or sets the subject element.
		/// </summary>
		public Subject Subject {
			get {
				return this.subject;
			} set {
				this.subject = value;
			}
		}

        /// <summary>
        /// Redirects the HTTP response to the identity provider that with the query parameters. It uses the HTTP Redirect Binding.  
        /// </summary>
        /// <param name="httpResponse">The HTTP response to the service provider that will be redirected.</param>
        /// <param name="baseUrl">URL that the request will be sent</param>
        /// <param name="relayState">The relay state string to be appended as query parameter.</param>
        /// <param name="key">public/private key of the issuer (null if the request is not signed)</param>
        /// <param name="signatureAlgorithm">The signature algorithm URI to be used in query parameters</param>
        public void Redirect(HttpResponseBase httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key,
            string signatureAlgorithm)
        {
            // The request is serialized by GetXml each time Redirect is called, so changes made to
            // this object before the call are sent.
            RedirectUtil.SendRequest(httpResponse, baseUrl, this.GetXml(), relayState, key, signatureAlgorithm);
        }

        /// <summary>
        /// Redirects the HTTP response to the identity provider that with the query parameters. It uses the HTTP Redirect Binding.  
        /// </summary>
        /// <param name="httpResponse">The HTTP response to the service provider that will be redirected.</param>
        /// <param name="baseUrl">URL that the request will be sent</param>
        /// <param name="relayState">The relay state string to be appended as query parameter.</param>
        /// <param name="key">public/private key of the issuer (null if the request is not signed)</param>
        public void Redirect(HttpResponseBase httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key)
        {
            // With a null signature algorithm, the algorithm choice is left to RedirectUtil
            // whenever a key is supplied.
            RedirectUtil.SendRequest(httpResponse, baseUrl, this.GetXml(), relayState, key, null);
        }

        /// <summary>
        /// Redirects the HTTP response to the identity provider that with the query parameters. It uses the HTTP Redirect Binding.  
        /// </summary>
        /// <param name="httpResponse">The HTTP response to the service provider that will be redirected.</param>
        /// <param name="baseUrl">URL that the request will be sent</param>
        /// <param name="relayState">The relay state string to be appended as query parameter.</param>
        /// <param name="key">public/private key of the issuer (null if the request is not signed)</param>
        /// <param name="signatureAlgorithm">The signature algorithm URI to be used in query parameters</param>
        public void Redirect(HttpResponse httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key, 
            string signatureAlgorithm)
        {
            RedirectUtil.SendRequest(httpResponse, baseUrl, this.GetXml(), relayState, key, signatureAlgorithm);
        }

        /// <summary>
        /// Redirects the HTTP response to the identity provider that with the query parameters. It uses the HTTP Redirect Binding.  
        /// </summary>
        /// <param name="httpResponse">The HTTP response to the service provider that will be redirected.</param>
        /// <param name="baseUrl">URL that the request will be sent</param>
        /// <param name="relayState">The relay state string to be appended as query parameter.</param>
        /// <param name="key">public/private key of the issuer (null if the request is not signed)</param>
        public void Redirect(HttpResponse httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key)
        {
            RedirectUtil.SendRequest(httpResponse, baseUrl, this.GetXml(), relayState, key, null);
        }

        /// <summary>
        /// Sends the HTTP response to the identity provider using POST binding.  
        /// </summary>
        /// <param name="httpResponse">The HTTP response to the service provider that will be redirected.</param>
        /// <param name="baseUrl">URL that the request will be sent</param>
        /// <param name="relayState">The relay state string to be appended as form variable in the form.</param>
        public void SendHttpPost(HttpResponseBase httpResponse, string baseUrl, string relayState)
        {
            // POST binding takes no key here, so any signing must already be in the XML returned
            // by GetXml.
            PostUtil.SendRequest(httpResponse, baseUrl, this.GetXml(), relayState);
        }

        /// <summary>
        /// Sends the HTTP response to the identity provider using POST binding.  
        /// </summary>
        /// <param name="httpResponse">The HTTP response to the service provider that will be redirected.</param>
        /// <param name="baseUrl">URL that the request will be sent</param>
        /// <param name="relayState">The relay state string to be appended as form variable in the form.</param>
        public void SendHttpPost(HttpResponse httpResponse, string baseUrl, string relayState)
        {
            PostUtil.SendRequest(httpResponse, baseUrl, this.GetXml(), relayState);
        }
    }
}
