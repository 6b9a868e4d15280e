using System;
using System.Collections;
using System.Collections.Generic;  
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using ComponentPro.Saml;
using ComponentPro.Licensing.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// &lt;element name="Response" type="samlp:ResponseType"/&gt;
	/// &lt;complexType name="ResponseType"&gt;
	///		&lt;complexContent&gt;
	///			 &lt;extension base="samlp:ResponseAbstractType"&gt;
	///					&lt;choice minOccurs="0" maxOccurs="unbounded"&gt;
	///						 &lt;element ref="saml:Assertion"/&gt;
	///					&lt;/choice&gt;
	///			 &lt;/extension&gt;
	///		&lt;/complexContent&gt;
	/// &lt;/complexType&gt;
	///
	/// &lt;complexType name="ResponseAbstractType"&gt;
	///		&lt;sequence&gt;
	///			 &lt;element ref="ds:Signature" minOccurs="0"/&gt;
	///			 &lt;element ref="samlp:Status"/&gt;
	///		&lt;/sequence&gt;
	///		 &lt;attribute name="ResponseID" type="saml:IDType" use="required"/&gt;
	///		 &lt;attribute name="InResponseTo" type="saml:IDReferenceType" use="optional"/&gt;
	///		 &lt;attribute name="MajorVersion" type="integer" use="required"/&gt;
	///		 &lt;attribute name="MinorVersion" type="integer" use="required"/&gt;
	///		 &lt;attribute name="IssueInstant" type="dateTime" use="required"/&gt;
	///		 &lt;attribute name="Recipient" type="anyURI" use="optional"/&gt;
	/// &lt;/complexType&gt;
	/// </summary>
	public class Response : SignableSaml1Object
	{
        /// <summary>
        /// The edition check runs once per AppDomain, before any Response is created or any static
        /// Sign or Validate overload is used.
        /// </summary>
        static Response() 
        {
            LicenseManager.ValidateEdition("ComponentPro.Saml");
        }

        /// <summary>
        /// Prefixes kept by exclusive canonicalization when signing; "#default" keeps the default
        /// namespace as well as the SAML 1.x protocol, assertion, signature and schema prefixes.
        /// </summary>
        private const string DefaultPrefixList = "#default samlp saml ds xs xsi";

        /// <summary>
        /// Items may be Assertion objects or raw XmlElement nodes; GetXml writes both kinds and
        /// skips anything else.
        /// </summary>
        private IList     m_assertions;
        private Status    m_status;
        private string    m_inResponseTo;
        private DateTime  m_issueInstant;
        private int       m_majorVersion;
        private int       m_minorVersion;
        private string    m_recipient;
        private string    m_id;

        // Default constructor
        public Response() : base(null)
        {
            // A new response gets a fresh identifier, SAML version 1.1 and the current UTC time,
            // so it can be serialized without further setup.
            m_id           = SamlSettings.IdentifierGenerator.Generate();
            m_majorVersion = 1;
            m_minorVersion = 1;
            m_issueInstant = DateTime.UtcNow;
            m_assertions   = new ArrayList();
        }

        /// <summary>
        /// Creates a Response from a Base64 encoded string
        /// </summary>
        /// <param name="base64String">The Base64 encoded string.</param>
        public Response(string base64String) : this(SamlUtil.FromBase64String(base64String))
        {
        }

        /// <summary>
        /// Creates a Response from a <see cref="XmlElement"/> containing a Response.
        /// </summary>
        /// <param name="xmlElement">The <see cref="XmlElement"/> to use to create this Response.</param>
        public Response(XmlElement xmlElement) : base(xmlElement)
        {
            // A missing ResponseID attribute yields an empty string, not null; signing later
            // rejects an empty id.
            m_id = xmlElement.GetAttribute("ResponseID");

            if (xmlElement.HasAttribute("InResponseTo"))
                m_inResponseTo = xmlElement.GetAttribute("InResponseTo");

            // Both version attributes must parse as integers; a missing or non-numeric value is
            // reported as a SamlException that wraps the parse error.
            try
            {
                m_majorVersion = int.Parse(xmlElement.GetAttribute("MajorVersion"));
                m_minorVersion = int.Parse(xmlElement.GetAttribute("MinorVersion"));
            }
            catch(Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToConvertVersionNumber);
            }

            // IssueInstant is parsed with the current culture's rules, and a missing attribute
            // makes DateTime.Parse throw a FormatException.
            m_issueInstant = DateTime.Parse(xmlElement.GetAttribute("IssueInstant"));
            // GetAttribute returns an empty string when Recipient is absent, so a parsed response
            // always writes a Recipient attribute back, even if it is empty.
            m_recipient    = xmlElement.GetAttribute("Recipient");

            // Parsed assertions are stored in a generic list, which only accepts Assertion values;
            // a default-constructed response uses an ArrayList that also accepts XmlElement.
            m_assertions = new List<Assertion>();

            IsValid(xmlElement);

            // Only element children are considered; a second Status replaces the first, and
            // children that are neither a signature, a Status nor an Assertion are dropped.
            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                if (!(node is XmlElement)) continue;

                var element = (XmlElement) node;

                // The signature element is kept as the original node so that it can be re-imported
                // unchanged when the response is written back.
                if (IsSignature(element)) m_signature = element; 
                else if (Status.IsValid(element)) m_status = new Status(element); 
                else if (Assertion.IsValid(element))  m_assertions.Add(new Assertion(element)); 
            }
        }

        /// <summary>
        /// Validates the xml to ensure it conforms to the schema
        /// </summary>
        /// <param name="xmlElement">The xml to test</param>
        /// <returns>True, if the XmlElement validates into a Response</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
                throw new ArgumentNullException("xmlElement");

            return (xmlElement.LocalName.Equals("Response") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol"));
        }

        #region methods

        /// <summary>
        /// Builds a temporary element holding the attributes and the signature of the abstract response type.
        /// </summary>
        /// <param name="xmlDocument">The XmlDocument to use for creating the XmlElement</param>
        /// <returns>The temporary XmlElement</returns>
        private XmlElement GetAbstractXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
                throw new ArgumentNullException("xmlDocument");

            // The placeholder element exists only to collect the attributes and signature; GetXml
            // copies them onto the real samlp:Response and discards it.
            XmlElement element = xmlDocument.CreateElement("temp");

            element.SetAttribute("ResponseID", m_id);

            if (m_inResponseTo != null)
                element.SetAttribute("InResponseTo", m_inResponseTo);

            element.SetAttribute("MajorVersion", m_majorVersion.ToString());
            element.SetAttribute("MinorVersion", m_minorVersion.ToString());
            element.SetAttribute("IssueInstant", SamlUtil.ToDateTimeString(m_issueInstant));

            if (m_recipient != null)
                element.SetAttribute("Recipient", m_recipient);

            // The signature is appended before Status, matching the schema order in which
            // ds:Signature comes first.
            if (m_signature != null)
                element.AppendChild(xmlDocument.ImportNode(m_signature, true));

            return element;
        }

        /// <summary>
        /// Returns this Response as a XmlElement.
        /// </summary>
        /// <param name="xmlDocument">The XmlDocument to use for creating the XmlElement</param>
        /// <returns>The generated XmlElement</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement element = xmlDocument.CreateElement("samlp", "Response", "urn:oasis:names:tc:SAML:1.0:protocol");

            XmlElement abstractElement = GetAbstractXml(xmlDocument);

            // Attribute clones are appended to the new element; attributes are copied in the order
            // they were set.
            foreach (XmlAttribute attr in abstractElement.Attributes) {
                element.Attributes.Append((XmlAttribute)attr.Clone());
            }

            foreach (XmlNode child in abstractElement.ChildNodes) {
                element.AppendChild(xmlDocument.ImportNode(child, true));
            }

            // A response without a Status is written without one, although the schema requires it.
            if (m_status != null) element.AppendChild(m_status.GetXml(xmlDocument));

            // Assertions are written after Status, in list order.
            foreach (object val in m_assertions) {
                if (val is Assertion) { 
                    element.AppendChild(((Assertion) val).GetXml(xmlDocument)); 
                } else if (val is XmlElement) {
                    element.AppendChild(xmlDocument.ImportNode((XmlElement) val, true));
                }
            }

            return element;
        }
        #endregion // Methods

        #region methods
        /// <summary>
        /// Retrieve the assertions inside this response.
        /// </summary>
        /// <returns>The Assertions in a list.</returns>
        public Assertion[] GetAssertions()
        {
            // Only Assertion objects are returned; raw XmlElement entries are exposed through
            // SignedAssertions instead.
            var assertions = new List<Assertion>();

            if (m_assertions != null) {
                foreach (object val in m_assertions) {
                    if (val is Assertion) assertions.Add((Assertion) val);
                }
            }

            return assertions.ToArray();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The assertions in this response.
        ///  The assertions could be a <see cref="Assertion"/>.
        ///  or a <see cref="XmlElement"/>.  
        /// </summary>
        public IList Assertions
        {
            get { return m_assertions; }
            set { m_assertions = value; }
        }

        /// <summary>
        /// The signed assertions in this response.
        /// </summary>
        public XmlElement[] SignedAssertions
        {
            get {
                // Raw XmlElement entries are kept as XML rather than parsed, which leaves their
                // existing signatures byte-intact; Assertion objects are excluded here.
                var assertions = new List<XmlElement>();

                if (m_assertions != null) {
                    foreach (object val in m_assertions) {
                        if (val is XmlElement) assertions.Add((XmlElement) val);
                    }
                }

                return assertions.ToArray();
            }
        }

        /// <summary>
        /// The status code and optional status message for this response.
        /// </summary>
        public Status Status 
        {
          get {return m_status;}
          set {m_status = value;}
        }

        /// <summary>
        /// Gets or sets the corresponding Request id for this response.
        /// </summary>
        public string InResponseTo 
        {
            get {return m_inResponseTo;}
            set {m_inResponseTo = value;}
        }

        /// <summary>
        /// Gets or sets the issue instant for this response.
        /// </summary>
        public DateTime IssueInstant 
        {
            get {return m_issueInstant;}
            set {m_issueInstant = value;}
        }

        /// <summary>
        /// Gets or sets the major version for this response.
        /// </summary>
        public int MajorVersion 
        {
            get {return m_majorVersion;}
            set {m_majorVersion = value;}
        }

        /// <summary>
        /// Gets or sets the minor version for this response.
        /// </summary>
        public int MinorVersion 
        {
            get {return m_minorVersion;}
            set {m_minorVersion = value;}
        }

        /// <summary>
        /// Gets or sets the recipient for this response.
        /// </summary>
        public string Recipient
        {
            get {return m_recipient;}
            set {m_recipient = value;}
        }

        /// <summary>
        /// Gets or sets the identity for this response.
        /// </summary>
        public override string Id
        {
            get {return m_id;}
            set {m_id = value;}
        }
        #endregion // Properties

        #region SignableSamlObject members  

        protected override PrefixSignedXml CreateSignedXml() {
            // The document is built only once and then cached, so the signed XML keeps referring
            // to the same document on later calls.
            if (m_xmlDocument == null) {
                XmlElement element = GetXml();
                m_xmlDocument = element.OwnerDocument;
            }
            return new SamlSignedXml(m_xmlDocument);
        }

        /// <summary>
        /// Gets the Id attribute from the XmlElement
        /// </summary>
        /// <param name="xmlElement">The XmlElement to parse for the Id attribute value.</param>
        /// <returns>The value for the Id attribute</returns>
        private static string GetIdValueFromXmlElement(XmlElement xmlElement) {
            // The signature reference must point at ResponseID; an absent or empty ID makes
            // signing fail before any cryptographic work is done.
            string id = xmlElement.GetAttribute("ResponseID");
            if (string.IsNullOrEmpty(id))
                throw new SamlException(SamlExceptionStatus.MissingTheResponseId);
            return id;
        }

        /// <summary>
        /// Inserts a node as the first child of the parent node.
        /// </summary>
        /// <param name="parent">The parent node</param>
        /// <param name="child">The node to prepend as the first child of the parent node</param>
        private static void PrependChild(XmlElement parent, XmlElement child) {
            // The signature is inserted as the first child because the schema places ds:Signature
            // before Status.
            parent.PrependChild(child);
        }

        /// <summary>
        /// Perform the XML digital signature on the response.
        /// </summary>
        /// <param name="xmlElement">The XmlElement containing the signed response.</param>
        /// <param name="signingKey">The AsymmetricAlgorithm used to sign the SignedXml.</param>
        /// <param name="keyInfo">The KeyInfo containing the information about the matching public key for the signing.</param>
        /// <param name="inclusiveNamespacesPrefixList">Whitespace separated list of namespaces to include in the canonicalization. 
        ///     This is the value of the InclusiveNamespaces PrefixList property of the SignedInfo Transform.
        /// </param>
        /// <param name="digestMethod">DigestMethod in a URI string.</param>
        /// <param name="signatureMethod">SignatureMethod in a URI string.  The defaults are RSA and SHA1</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfo keyInfo, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod) {
            // A null prefix list falls back to the default; an empty string is passed through as
            // given.
            if (inclusiveNamespacesPrefixList == null) 
                inclusiveNamespacesPrefixList = DefaultPrefixList;            

            // The signature is computed before it is inserted, so the enveloped signature never
            // covers itself.
            XmlElement signature = SamlUtil.ComputeSignature(xmlElement, Response.GetIdValueFromXmlElement(xmlElement), signingKey, keyInfo, new SamlSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
            PrependChild(xmlElement, signature);
        }

        /// <summary>
        /// Perform the XML digital signature on the response.
        /// </summary>
        /// <param name="xmlElement">The XmlElement containing the signed response.</param>
        /// <param name="signingKey">The AsymmetricAlgorithm used to sign the SignedXml.</param>
        /// <param name="keyInfo">The KeyInfo containing the information about the matching public key for the signing.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfo keyInfo) {
            // Null digest and signature methods leave the choice of algorithms to SamlUtil.
            Sign(xmlElement, signingKey, keyInfo, DefaultPrefixList, null, null);
        }

        /// <summary>
        /// Perform the XML digital signature on the response.
        /// </summary>
        /// <param name="xmlElement">The XmlElement containing the signed response.</param>
        /// <param name="signingKey">The AsymmetricAlgorithm used to sign the SignedXml.</param>
        /// <param name="keyInfoX509Data">The KeyInfoX509Data containing the public key.</param>
        /// <param name="inclusiveNamespacesPrefixList">Whitespace separated list of namespaces to include in the canonicalization. 
        ///     This is the value of the InclusiveNamespaces PrefixList property of the SignedInfo Transform.
        /// </param>
        /// <param name="digestMethod">DigestMethod in a URI string.</param>
        /// <param name="signatureMethod">SignatureMethod in a URI string.  The defaults are RSA and SHA1</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod) {
            if (inclusiveNamespacesPrefixList == null) 
                inclusiveNamespacesPrefixList = DefaultPrefixList;

            XmlElement signature = SamlUtil.ComputeSignature(xmlElement, Response.GetIdValueFromXmlElement(xmlElement), signingKey, keyInfoX509Data, new SamlSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
            PrependChild(xmlElement, signature);
        }

        /// <summary>
        /// Perform the XML digital signature on the response.
        /// </summary>
        /// <param name="xmlElement">The XmlElement containing the signed response.</param>
        /// <param name="signingKey">The AsymmetricAlgorithm used to sign the SignedXml.</param>
        /// <param name="keyInfoX509Data">The KeyInfoX509Data containing the public key.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data) {
            Sign(xmlElement, signingKey, keyInfoX509Data, DefaultPrefixList, null, null);
        }

        /// <summary>
        /// Perform the XML digital signature on the response.
        /// </summary>
        /// <param name="xmlElement">The XmlElement containing the signed response.</param>
        /// <param name="signingKey">The AsymmetricAlgorithm used to sign the SignedXml.</param>
        /// <param name="x509Certificates">A collection containing one or more X509Certificates used to create the KeyInfoX509Data.</param>
        /// <param name="inclusiveNamespacesPrefixList">Whitespace separated list of namespaces to include in the canonicalization. 
        ///     This is the value of the InclusiveNamespaces PrefixList property of the SignedInfo Transform.
        /// </param>
        /// <param name="digestMethod">DigestMethod in a URI string.</param>
        /// <param name="signatureMethod">SignatureMethod in a URI string.  The defaults are RSA and SHA1</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod) {
            if (inclusiveNamespacesPrefixList == null) 
                inclusiveNamespacesPrefixList = DefaultPrefixList;
            
            XmlElement signature = SamlUtil.ComputeSignature(xmlElement, Response.GetIdValueFromXmlElement(xmlElement), signingKey, x509Certificates, new SamlSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
            PrependChild(xmlElement, signature);
        }

        /// <summary>
        /// Perform the XML digital signature on the response.
        /// </summary>
        /// <param name="xmlElement">The XmlElement containing the signed response.</param>
        /// <param name="signingKey">The AsymmetricAlgorithm used to sign the SignedXml.</param>
        /// <param name="x509Certificates">A collection containing one or more X509Certificates used to create the KeyInfoX509Data.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates) {
            Sign(xmlElement, signingKey, x509Certificates, DefaultPrefixList, null, null);
        }

        /// <summary>
        /// Perform the XML digital signature on the response.
        /// </summary>
        /// <param name="xmlElement">The XmlElement containing the signed response.</param>
        /// <param name="signingKey">The AsymmetricAlgorithm used to sign the SignedXml.</param>
        /// <param name="x509Certificate">An X509Certificate used to create the KeyInfoX509Data.</param>
        /// <param name="inclusiveNamespacesPrefixList">Whitespace separated list of namespaces to include in the canonicalization. 
        ///     This is the value of the InclusiveNamespaces PrefixList property of the SignedInfo Transform.
        /// </param>
        /// <param name="digestMethod">DigestMethod in a URI string.</param>
        /// <param name="signatureMethod">SignatureMethod in a URI string.  The defaults are RSA and SHA1</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod) {
            if (inclusiveNamespacesPrefixList == null) 
                inclusiveNamespacesPrefixList = DefaultPrefixList;

            XmlElement signature = SamlUtil.ComputeSignature(xmlElement, Response.GetIdValueFromXmlElement(xmlElement), signingKey, x509Certificate, new SamlSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
            PrependChild(xmlElement, signature);
        }

        /// <summary>
        /// Perform the XML digital signature on the response.
        /// </summary>
        /// <param name="xmlElement">The XmlElement containing the signed response.</param>
        /// <param name="signingKey">The AsymmetricAlgorithm used to sign the SignedXml.</param>
        /// <param name="x509Certificate">An X509Certificate used to create the KeyInfoX509Data.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate) {
            Sign(xmlElement, signingKey, x509Certificate, DefaultPrefixList, null, null);
        }

        /// <summary>
        /// Perform the XML digital signature on the response.
        /// Note.  You must call set the KeyInfo for the signature before calling this method.
        /// </summary>
        /// <param name="xmlElement">The XmlElement containing the signed response.</param>
        /// <param name="signingKey">The AsymmetricAlgorithm used to sign the SignedXml.</param>
        /// <param name="inclusiveNamespacesPrefixList">Whitespace separated list of namespaces to include in the canonicalization. 
        ///     This is the value of the InclusiveNamespaces PrefixList property of the SignedInfo Transform.
        /// </param>
        /// <param name="digestMethod">DigestMethod in a URI string.</param>
        /// <param name="signatureMethod">SignatureMethod in a URI string.  The defaults are RSA and SHA1</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod) {
            if (inclusiveNamespacesPrefixList == null) 
                inclusiveNamespacesPrefixList = DefaultPrefixList;

            // This overload passes no key information, so the KeyInfo has to be set up before it
            // is called.
            XmlElement signature = SamlUtil.ComputeSignature(xmlElement, Response.GetIdValueFromXmlElement(xmlElement), signingKey, new SamlSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
            PrependChild(xmlElement, signature);
        }


        /// <summary>
        /// Perform the XML digital signature on the response.
        /// </summary>
        /// <param name="xmlElement">The XmlElement containing the signed response.</param>
        /// <param name="signingKey">The AsymmetricAlgorithm used to sign the SignedXml.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
        {
            Sign(xmlElement, signingKey, DefaultPrefixList, null, null);
        }

        /// <summary>
        /// Validates a signed SAML 1.1 Response.
        /// </summary>
        /// <param name="xmlElement">A XmlElement containing a signed SAML 1.1 Response.</param>
        /// <param name="keyInfo">The KeyInfo containing the key to use to verify.</param>
        /// <returns>True if the XmlElement was signed with the matching privatekey.</returns>
        public static bool Validate(XmlElement xmlElement, KeyInfo keyInfo) {
            // Each call creates its own SamlSignedXml over the element, so validation keeps no
            // state between calls.
            return SamlUtil.ValidateSignature(xmlElement, keyInfo, new SamlSignedXml(xmlElement));
        }

        /// <summary>
        /// Validates a signed SAML 1.1 Response.
        /// </summary>
        /// <param name="xmlElement">A XmlElement containing a signed SAML 1.1 Response.</param>
        /// <param name="keyInfoX509Data">The KeyInfoX509Data containing the public key to use to verify.</param>
        /// <returns>True if the XmlElement was signed with the matching privatekey.</returns>
        public static bool Validate(XmlElement xmlElement, KeyInfoX509Data keyInfoX509Data) {
            return SamlUtil.ValidateSignature(xmlElement, keyInfoX509Data, new SamlSignedXml(xmlElement));
        }

        /// <summary>
        /// Validates a signed SAML 1.1 Response.
        /// </summary>
        /// <param name="xmlElement">A XmlElement containing a signed SAML 1.1 Response.</param>
        /// <param name="signingKey">The AsymmetricAlgorithm to use to verify.</param>
        /// <returns>True if the XmlElement was signed with the matching privatekey.</returns>
        public static bool Validate(XmlElement xmlElement, AsymmetricAlgorithm signingKey) {
            return SamlUtil.ValidateSignature(xmlElement, signingKey, new SamlSignedXml(xmlElement));
        }

        /// <summary>
        /// Validates a signed SAML 1.1 Response.
        /// </summary>
        /// <param name="xmlElement">A XmlElement containing a signed SAML 1.1 Response.</param>
        /// <param name="x509Certificate">An X509Certificate containing the public key to use to verify.</param>
        /// <returns>True if the XmlElement was signed with the matching privatekey.</returns>
        public static bool Validate(XmlElement xmlElement, X509Certificate2 x509Certificate) {
            return SamlUtil.ValidateSignature(xmlElement, x509Certificate, new SamlSignedXml(xmlElement));
        }

        /// <summary>
        /// Validates a signed SAML 1.1 Response.
        /// Call this method after calling the SetKeyInfo method.
        /// </summary>
        /// <param name="xmlElement">A XmlElement containing a signed SAML 1.1 Response.</param>
        /// <returns>True if the XmlElement was signed with the matching privatekey.</returns>
        public static bool Validate(XmlElement xmlElement) {
            // No key is supplied here; the key has to come from the signature's own KeyInfo or
            // from one set up earlier.
            return SamlUtil.ValidateSignature(xmlElement, new SamlSignedXml(xmlElement));
        }
        #endregion // Signing members
    }
}
