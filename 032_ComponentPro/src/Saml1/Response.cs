using ComponentPro.Licensing.Saml;

namespace ComponentPro.Saml1
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.Xml;
    using ComponentPro.Saml;
    using ComponentPro.Saml.Diagnostics;

    /// <summary>
    /// Represents the SAML response which contains assertions for a subject.
    /// </summary>
    public class Response: SignableSaml1Object
    {
        /// <summary>
        /// Runs once, before the first use of Response. If the check throws, the runtime wraps it
        /// in a TypeInitializationException, and every later use of the type fails the same way.
        /// </summary>
        static Response()
        {
            LicenseManager.CheckLicense("ComponentPro.Saml");
        }

        #region Private fields

        /// <summary>
        /// Holds Assertion objects or already built XmlElement assertions. The parameterless
        /// constructor creates an ArrayList, which takes both. The parsing constructor creates a
        /// List&lt;Assertion&gt;, whose non-generic Add throws for anything that is not an
        /// Assertion.
        /// </summary>
        private IList assertions;
        private Status status;
        private string inResponseTo;
        private DateTime issueInstant;
        private int majorVersion;
        private int minorVersion;
        private string recipient;
        private string id;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Response class.
        /// </summary>
        public Response(): base(null)
        {
            // A new response gets a fresh identifier, version 1.1 and the current UTC time, so it
            // can be serialized and signed without setting anything else.
            id = SamlSettings.IdentifierGenerator.Generate();
            majorVersion = 1;
            minorVersion = 1;
            issueInstant = DateTime.UtcNow;
            assertions = new ArrayList();
        }

        /// <summary>
        /// Initializes a new instance of the Response class.
        /// </summary>
        public Response(string base64String): this(SamlUtil.FromBase64String(base64String))
        {

        }

        /// <summary>
        /// Initializes a new instance of the Response class. 
        /// </summary>
        /// <param name="xmlElement">An XmlElement which represents the SAML response.</param>
        public Response(XmlElement xmlElement): base(xmlElement)
        {
            // ResponseID is the value a signature reference points to.
            // ResponseSignedXml.GetIdElement looks elements up by this attribute.
            id = XmlUtil.GetAttribute(xmlElement, "ResponseID"); 
            // InResponseTo stays null when the attribute is absent, so GetTagForSignature leaves
            // it out when the response is written back.
            if (xmlElement.HasAttribute("InResponseTo"))
            {
                inResponseTo = XmlUtil.GetAttribute(xmlElement, "InResponseTo");
            }

            // Any failure reading either version number, whatever its type, surfaces as a
            // SamlException with FailedToConvertVersionNumber, built from the original exception.
            try
            {
                majorVersion = XmlUtil.GetIntAttribute(xmlElement, "MajorVersion");
                minorVersion = XmlUtil.GetIntAttribute(xmlElement, "MinorVersion");
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToConvertVersionNumber);
            }

            issueInstant = XmlUtil.GetDateTimeAttribute(xmlElement, "IssueInstant");
            recipient = XmlUtil.GetAttribute(xmlElement, "Recipient");
            assertions = new List<Assertion>();

            IsValid(xmlElement);           

            // Only element children are considered, and they are tested in order: signature,
            // status, assertion. A later Signature or Status replaces an earlier one. Assertions
            // accumulate in document order, and unrecognised elements are ignored.
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (childNode is XmlElement)
                {
                    XmlElement childElement = (XmlElement)childNode;

                    // signature
                    if (IsSignatureElement(childElement))
                    {
                        // The parsed element itself is kept, still owned by the source document.
                        // GetTagForSignature imports a copy when writing.
                        SignatureXmlElement = childElement;

                    }
                        // status
                    else if (Status.IsValid(childElement))
                    {
                        status = new Status(childElement);
                    }

                        // assertion
                    else if (Assertion.IsValid(childElement))
                    {
                        assertions.Add(new Assertion(childElement));
                    }
                }
            }
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Checks if a given XmlElement is a valid SAML response. 
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked.</param>
        /// <returns><b>true</b> if the XmlElement is a valid SAML response; otherwise <b>false</b>.</returns>
        public static Boolean IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null) throw new ArgumentNullException("xmlElement");
            // Name and namespace are compared ordinally and case-sensitively. SAML 1.1 also uses
            // the 1.0 protocol namespace, so the version comes from MajorVersion and MinorVersion,
            // not from this check. A null argument throws instead of returning false.
            return (xmlElement.LocalName.Equals("Response") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol"));
        }

        /// <summary>
        /// Gets an XmlElement which represents the element tag for generating the digital signature.  
        /// </summary>
        /// <param name="xmlDocument">The owner document for the tag.</param>
        /// <returns>The XmlElement which represents the element tag.</returns>
        private XmlElement GetTagForSignature(XmlDocument xmlDocument)
        {
            // Builds a throwaway element named "temp" in the target document to collect the
            // attributes and the signature in one fixed order: ResponseID, InResponseTo,
            // MajorVersion, MinorVersion, IssueInstant, Recipient. GetXml then copies them onto
            // the real element.
            if (xmlDocument == null) throw new ArgumentNullException("xmlDocument");

            XmlElement tempXmlElement = xmlDocument.CreateElement("temp");
            tempXmlElement.SetAttribute("ResponseID", id);

            // Optional attributes are written only when non-null. An empty string is still
            // written.
            if (inResponseTo != null)
            {
                tempXmlElement.SetAttribute("InResponseTo", inResponseTo);
            }

            tempXmlElement.SetAttribute("MajorVersion", majorVersion.ToString());
            tempXmlElement.SetAttribute("MinorVersion", minorVersion.ToString());
            tempXmlElement.SetAttribute("IssueInstant", SamlUtil.ToDateTimeString(issueInstant));

            if (recipient != null)
            {
                tempXmlElement.SetAttribute("Recipient", recipient);
            }

            if (SignatureXmlElement != null)
            {
                // Deep import, so the stored signature is copied into this document and the
                // element it came from is left in place.
                tempXmlElement.AppendChild(xmlDocument.ImportNode(SignatureXmlElement, true));
            }

            return tempXmlElement;
        }

        /// <summary>
        /// Gets an XmlElement which represents the SAML response. 
        /// </summary>
        /// <param name="xmlDocument">The XmlDocument which is used to generate the XmlElement.</param>
        /// <returns>An XmlElement which represents the response element.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            // create the response element

            XmlElement responseElement = xmlDocument.CreateElement("samlp", "Response", "urn:oasis:names:tc:SAML:1.0:protocol");

            // Output order is attributes, then the signature, then Status, then assertions. The
            // signature must come first among the children, which is also where PrependSignature
            // puts it when signing.
            XmlElement tempResponseElement = GetTagForSignature(xmlDocument);

            // copy the attributes

            foreach (XmlAttribute attribute in tempResponseElement.Attributes)
            {
                // The attributes already belong to xmlDocument, because the temp element was
                // created there, so a clone can be appended without importing.
                responseElement.Attributes.Append((XmlAttribute)attribute.Clone());
            }

            // copy the signature if there is one

            foreach (XmlNode childNode in tempResponseElement.ChildNodes)
            {
                responseElement.AppendChild(xmlDocument.ImportNode(childNode, true));
            }

            // create the status element

            if (status != null)
            {
                // With no status set, no Status element is written.
                responseElement.AppendChild(status.GetXml(xmlDocument));
            }

            // create the assertion elements
            foreach (object assertion in assertions)
            {
                // Assertion objects are serialized afresh. XmlElement entries are imported as they
                // are, so any signature inside them is carried over unchanged. Entries of any
                // other type are skipped without error.
                if (assertion is Assertion)
                {
                    responseElement.AppendChild(((Assertion)assertion).GetXml(xmlDocument));
                }
                else if (assertion is XmlElement)
                {
                    responseElement.AppendChild(xmlDocument.ImportNode((XmlElement)assertion, true));
                }
            }

            return responseElement;
        }

        /// <summary>
        /// Returns the assertions defined in the SAML message.
        /// </summary>
        /// <returns>The assertions defined in the SAML message.</returns>
        public Assertion[] GetAssertions()
        {
            // Returns only the Assertion entries; XmlElement entries are left out (see
            // SignedAssertions). A null list gives an empty array.
            List<Assertion> assertionsArray = new List<Assertion>();
            if (assertions != null)
            {
                foreach (object assertion in assertions)
                {
                    if (assertion is Assertion)
                    {
                        assertionsArray.Add((Assertion)assertion);
                    }
                }
            }
            return assertionsArray.ToArray();
        }

        #endregion
        
        
        #region Public properties

        /// <summary>
        /// Gets or sets the collection of the assertions included in the response.
        /// The objects contained in the collection shall be Assertion or XmlElement objects.
        /// </summary>
        public IList Assertions
        {
            set
            {
                // Null is accepted here. GetAssertions and SignedAssertions treat it as empty, but
                // GetXml iterates the list directly and needs it non-null.
                assertions = value;                
            }
            get
            {
                return assertions;
            }
        }

        /// <summary>
        /// Gets the assertions in the collection. The objects contained in the collection shall be signed XmlElement objects.
        /// </summary>
        public XmlElement[] SignedAssertions
        {
            get
            {
                // Mirror of GetAssertions: returns only the XmlElement entries, in list order. A
                // null list gives an empty array.
                List<XmlElement> assertionsArray = new List<XmlElement>();
                if (assertions != null)
                {
                    foreach (object assertion in assertions)
                    {
                        if (assertion is XmlElement)
                        {
                            assertionsArray.Add((XmlElement)assertion);
                        }
                    }
                }
                return assertionsArray.ToArray();
            }
        }


        /// <summary>
        /// Gets or sets the status object which indicates the status of this response.
        /// </summary>
        public Status Status
        {
            set
            {
                status = value;
            }
            get
            {
                return status;
            }
        }

        /// <summary>
        /// Gets or sets the Response ID identifier which uniquely identifies the request that corresponds to this response.
        /// </summary>
        public string InResponseTo
        {
            set
            {
                inResponseTo = value;
            }
            get
            {
                return inResponseTo;
            }
        }
        
        /// <summary>
        /// Gets or sets the instant at which the response was issued.
        /// </summary>
        public DateTime IssueInstant
        {
            set
            {
                issueInstant = value;
            }
            get
            {
                return issueInstant;
            }
        }

        /// <summary>
        /// Gets or sets the SAML major version number. 1 for SAML 1.0 and 2 for SAML 2.0 respectively.
        /// </summary>
        public int MajorVersion
        {
            set
            {
                majorVersion = value;
            }
            get
            {
                return majorVersion;
            }
        }

        /// <summary>
        /// Gets or sets the SAML minor version number. 1 for SAML 1.1 and 0 for SAML 2.0 respectively.
        /// </summary>
        public int MinorVersion
        {
            set
            {
                minorVersion = value;
            }
            get
            {
                return minorVersion;
            }
        }

        /// <summary>
        /// Gets or sets the URI reference indicating the intended recipient of this response.
        /// </summary>        
        public string Recipient
        {
            set
            {
                recipient = value;
            }
            get
            {
                return recipient;
            }
        }
        #endregion


        #region Implementation of ISigned

        /// <summary>
        /// Gets or sets the object identifier which uniquely identifies the response.
        /// </summary>
        public override string Id
        {
            set
            {
                id = value;
            }
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Constructs a new PrefixSignedXml instance which is used to generate or verify the digital signature. 
        /// </summary>
        /// <returns>A new PrefixSignedXml instance.</returns>
        protected override PrefixSignedXml CreateSignedXml()
        {
            // With no document yet, the response is serialized once and its owner document is
            // adopted, so the signed-XML object works on a real tree. Later calls reuse that
            // document instead of rebuilding it.
            if (OwnerDocument == null)
            {
                XmlElement element = GetXml();
                OwnerDocument = element.OwnerDocument;
            }
            // ResponseSignedXml is used so that references resolve through ResponseID.
            return new ResponseSignedXml(OwnerDocument);
        }

        #endregion

        /// <summary>
        /// Retrieves the id attribute of the specified element. This method throws SamlException if the id is missing.
        /// </summary>
        /// <param name="xmlElement">The element to check.</param>
        /// <returns>The id of the element.</returns>
        private new static string GetAndValidateIdAttribute(XmlElement xmlElement)
        {
            // XmlElement.GetAttribute returns an empty string for a missing attribute. Both a
            // missing and an empty ResponseID are therefore rejected here, before any signing work
            // is done.
            var id = xmlElement.GetAttribute("ResponseID");
            if (String.IsNullOrEmpty(id))
            {
                throw new SamlException(SamlExceptionStatus.MissingTheResponseId);
            }
            return id;
        }

        /// <summary>
        /// The signature becomes the first child of the response, ahead of Status and the
        /// assertions, the same position GetXml gives it. It is inserted only after the signature
        /// has been computed.
        /// </summary>
        private static void PrependSignature(XmlElement parent, XmlElement signatureElement)
        {
            parent.PrependChild(signatureElement);
        }

        #region Digital signature methods
        
        #region Signing

        /// <summary>
        /// Computes the signature using the given XmlElement, asymmetric algorithm and key information for the response.
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the response.</param>
        /// <param name="signingKey">The signing key of the digital signature, for example, an RSACryptoServiceProvider object.</param>
        /// <param name="keyInfo">The key information, which allows the recipient to validate the signature.</param>
        /// <param name="inclusiveNamespacesPrefixList">The list of namespace prefixes that are handled in the manner described by the W3C Exclusive XML Canonicalization specification.</param>
        /// <param name="digestMethod">A string that contains the URI associated with the hashing algorithm for the signature.</param>
        /// <param name="signatureMethod">A string that contains the URI associated with the signature algorithm.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfo keyInfo, String inclusiveNamespacesPrefixList, String digestMethod, String signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                // This is the same default as DefaultInclusiveNamespacesPrefixList in
                // SignableSaml1Object, so keep the two in step. Only null selects it; an empty
                // string is passed through as given.
                inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
            }
            // The identifier is read first, so a missing or empty ResponseID throws before the
            // element is touched and it is left unsigned.
            XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement, GetAndValidateIdAttribute(xmlElement), signingKey, keyInfo, new ResponseSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);

            PrependSignature(xmlElement, signatureElement);
        }
       
        /// <summary>
        /// Computes the signature using the given XmlElement, asymmetric algorithm and key information for the response.
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the response.</param>
        /// <param name="signingKey">The signing key of the digital signature, for example, an RSACryptoServiceProvider object.</param>
        /// <param name="keyInfo">The key information, which allows the recipient to validate the signature.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfo keyInfo)
        {
            // Null prefix list, digest method and signature method fall back to the handling of
            // the full overload.
            Sign(xmlElement, signingKey, keyInfo, null, null, null);
        }

        /// <summary>
        /// Computes the signature using the given XmlElement, asymmetric algorithm and key information for the response. 
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the response.</param>
        /// <param name="signingKey">The signing key of the digital signature, for example, an RSACryptoServiceProvider object.</param>
        /// <param name="keyInfoX509Data">The key information, which is encapsulated in a KeyInfoX509Data object and which allows the recipient to validate the signature.</param>
        /// <param name="inclusiveNamespacesPrefixList">The list of namespace prefixes that are handled in the manner described by the W3C Exclusive XML Canonicalization specification.</param>
        /// <param name="digestMethod">A string that contains the URI associated with the hashing algorithm for the signature.</param>
        /// <param name="signatureMethod">A string that contains the URI associated with the signature algorithm.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data, String inclusiveNamespacesPrefixList, String digestMethod, String signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
            }
            XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement, GetAndValidateIdAttribute(xmlElement), signingKey, keyInfoX509Data, new ResponseSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);

            PrependSignature(xmlElement, signatureElement);
        }
       
        /// <summary>
        /// Computes the signature using the given XmlElement, asymmetric algorithm and key information for the response.
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the response.</param>
        /// <param name="signingKey">The signing key of the digital signature, for example, an RSACryptoServiceProvider object.</param>
        /// <param name="keyInfoX509Data">The key information, which is encapsulated in a KeyInfoX509Data object and which allows the recipient to validate the signature.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data)
        {
            Sign(xmlElement, signingKey, keyInfoX509Data, null, null, null);
        }

        /// <summary>
        /// Computes the signature using the given XmlElement, asymmetric algorithm and a collection of certificates for the response.
        /// The first certificate in the collection is used as the signing certificate. All certificates in the collection will be included in the produced signature.
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the response.</param>
        /// <param name="signingKey">The signing key of the digital signature, for example, an RSACryptoServiceProvider object.</param>
        /// <param name="x509Certificates">The collection of certificates.</param>
        /// <param name="inclusiveNamespacesPrefixList">The list of namespace prefixes that are handled in the manner described by the W3C Exclusive XML Canonicalization specification.</param>
        /// <param name="digestMethod">A string that contains the URI associated with the hashing algorithm for the signature.</param>
        /// <param name="signatureMethod">A string that contains the URI associated with the signature algorithm.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates, String inclusiveNamespacesPrefixList, String digestMethod, String signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
            }
            XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement, GetAndValidateIdAttribute(xmlElement), signingKey, x509Certificates, new ResponseSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);

            PrependSignature(xmlElement, signatureElement);
        }
       
        /// <summary>
        /// Computes the signature using the given XmlElement, asymmetric algorithm and a collection of certificates for the response.
        /// The first certificate in the collection is used as the signing certificate. All certificates in the collection will be included in the produced signature.
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the response.</param>
        /// <param name="signingKey">The signing key of the digital signature, for example, an RSACryptoServiceProvider object.</param>
        /// <param name="x509Certificates">The collection of certificates.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates)
        {
            Sign(xmlElement, signingKey, x509Certificates, null, null, null);
        }

        /// <summary>
        /// Computes the signature using the given XmlElement, asymmetric algorithm and X509Certificate2 object for the response. 
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the response.</param>
        /// <param name="signingKey">The signing key of the digital signature, for example, an RSACryptoServiceProvider object.</param>
        /// <param name="x509Certificate">The X509Certificate2 object, which is the signing certificate.</param>
        /// <param name="inclusiveNamespacesPrefixList">The list of namespace prefixes that are handled in the manner described by the W3C Exclusive XML Canonicalization specification.</param>
        /// <param name="digestMethod">A string that contains the URI associated with the hashing algorithm for the signature.</param>
        /// <param name="signatureMethod">A string that contains the URI associated with the signature algorithm.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate, String inclusiveNamespacesPrefixList, String digestMethod, String signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
            }
            XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement, GetAndValidateIdAttribute(xmlElement), signingKey, x509Certificate, new ResponseSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);

            PrependSignature(xmlElement, signatureElement);
        }
       
        /// <summary>
        /// Computes the signature using the given XmlElement, asymmetric algorithm and X509Certificate2 object for the response. 
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the response.</param>
        /// <param name="signingKey">The signing key of the digital signature, for example, an RSACryptoServiceProvider object.</param>
        /// <param name="x509Certificate">The X509Certificate2 object, which is the signing certificate.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate)
        {
            Sign(xmlElement, signingKey, x509Certificate, null, null, null);
        }

        /// <summary>
        /// Computes the signature using the given XmlElement, asymmetric algorithm for the response. The key information for the response is gotten from the asymmetric algorithm automatically.
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the response.</param>
        /// <param name="signingKey">The signing key of the digital signature, for example, an RSACryptoServiceProvider object.</param>
        /// <param name="inclusiveNamespacesPrefixList">The list of namespace prefixes that are handled in the manner described by the W3C Exclusive XML Canonicalization specification.</param>
        /// <param name="digestMethod">A string that contains the URI associated with the hashing algorithm for the signature.</param>
        /// <param name="signatureMethod">A string that contains the URI associated with the signature algorithm.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, String inclusiveNamespacesPrefixList, String digestMethod, String signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
            }
            XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement, GetAndValidateIdAttribute(xmlElement), signingKey, new ResponseSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);

            PrependSignature(xmlElement, signatureElement);
        }
        
        /// <summary>
        /// Computes the signature using the given XmlElement, asymmetric algorithm for the response. The key information for the response is gotten from the asymmetric algorithm automatically.
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the response.</param>
        /// <param name="signingKey">The signing key of the digital signature, for example, an RSACryptoServiceProvider object.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
        {
            Sign(xmlElement, signingKey, null, null, null);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Checks the digital signature of the response using the given KeyInfo containing the key of signing and verifying for the response.
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the response.</param>
        /// <param name="keyInfo">The KeyInfo containing the key of signing and verifying.</param>
        /// <returns><b>true</b> if the signature is valid; otherwise <b>false</b>.</returns>
        public static Boolean Validate(XmlElement xmlElement, KeyInfo keyInfo)
        {
            // Validation also goes through ResponseSignedXml, so the signature reference is
            // matched against ResponseID. The base SignedXml lookup only matches attributes named
            // Id, id or ID.
            return SamlUtil.ValidateSignature(xmlElement, keyInfo, new ResponseSignedXml(xmlElement));
        }

        /// <summary>
        /// Checks the digital signature of the response using the given KeyInfoX509Data containing the key of signing certificate and verifying certificates for the response.
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the response.</param>
        /// <param name="keyInfoX509Data">The KeyInfoX509Data containing the key of signing certificate and verifying certificates.</param>
        /// <returns><b>true</b> if the signature is valid; otherwise <b>false</b>.</returns>
        public static Boolean Validate(XmlElement xmlElement, KeyInfoX509Data keyInfoX509Data)
        {
            return SamlUtil.ValidateSignature(xmlElement, keyInfoX509Data, new ResponseSignedXml(xmlElement));
        }

        /// <summary>
        /// Checks the digital signature of the response using the given asymmetric algorithm containing the key of signing for the response. Certificates included in the response will be used to verify the signature.
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the response.</param>
        /// <param name="signingKey">An AsymmetricAlgorithm object contains the key of signing.</param>
        /// <returns><b>true</b> if the signature is valid; otherwise <b>false</b>.</returns>
        public static Boolean Validate(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
        {
            return SamlUtil.ValidateSignature(xmlElement, signingKey, new ResponseSignedXml(xmlElement));
        }

        /// <summary>
        /// Checks the digital signature of the response using the given X509Certificate2 containing the key of signing certificate.
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the response.</param>
        /// <param name="x509Certificate">The X509Certificate2 containing the key of signing certificate.</param>
        /// <returns><b>true</b> if the signature is valid; otherwise <b>false</b>.</returns>
        public static Boolean Validate(XmlElement xmlElement, X509Certificate2 x509Certificate)
        {
            return SamlUtil.ValidateSignature(xmlElement, x509Certificate, new ResponseSignedXml(xmlElement));
        }

        /// <summary>
        /// Checks the digital signature of the response. Certificates included in the response will be used to verifying the signature.
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the response.</param>
        /// <returns><b>true</b> if the signature is valid; otherwise <b>false</b>.</returns>
        public static Boolean Validate(XmlElement xmlElement)
        {
            // No key is supplied, so the result rests on the certificates carried inside the
            // response's own signature.
            return SamlUtil.ValidateSignature(xmlElement, new ResponseSignedXml(xmlElement));
        }

        #endregion

        #endregion
    }


    /// <summary>
    /// A private class to be used in generating the digital signature. 
    /// </summary>
    class ResponseSignedXml : PrefixSignedXml
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ResponseSignedXml class.
        /// </summary>
        public ResponseSignedXml()
        {

        }

        /// <summary>
        /// Initializes a new instance of the ResponseSignedXml class with the specified XmlDocument.
        /// </summary>
        /// <param name="document">The XmlDocument containing the XmlElement signed by the ResponseSignedXml.</param>
        public ResponseSignedXml(XmlDocument document) : base(document)
        {

        }

        /// <summary>
        /// Initializes a new instance of the ResponseSignedXml class with the specified XmlElement.
        /// </summary>
        /// <param name="elem">The XmlElement to be signed.</param>
        public ResponseSignedXml(XmlElement elem) : base(elem)
        {

        }

        #endregion


        #region Public methods

        /// <summary>
        /// Gets the XmlElement matching the specified identifier.
        /// </summary>
        /// <param name="document">The XmlDocument containing the XmlElement to match.</param>
        /// <param name="idValue">The identifier for the XmlElement.</param>
        /// <returns>The XmlElement in the XmlDocument object that matches the specified identifier.</returns>
        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            // A null document yields no element instead of an exception, so the reference simply
            // fails to resolve.
            if (document == null)
            {
                return null;
            }

            // an identifier containing a quote cannot be matched safely
            if (idValue != null && idValue.IndexOf('\'') >= 0)
            {
                return null;
            }

            // construct the lookup xpath
            var sb = new System.Text.StringBuilder();
            sb.AppendFormat("//*[local-name(.) = '{0}' and namespace-uri(.) = '{1}' and @{2}='{3}']", "Response", "urn:oasis:names:tc:SAML:1.0:protocol", "ResponseID", idValue);
            string xpath = sb.ToString();

            // select all the nodes matching that xpath
            XmlNodeList nodeList = document.SelectNodes(xpath);
            if (nodeList == null || nodeList.Count == 0)
            {
                // At verbose level the whole document, assertions included, goes to the trace.
                SamlTrace.Log(LogLevel.Verbose, "No XML element was found with a message ID of {0} in the document {1}", idValue, document.OuterXml);
                return null;
            }

            // if several elements share the identifier, none is used
            if (nodeList.Count > 1)
            {
                return null;
            }

            var retVal = (XmlElement)nodeList[0];
            return retVal;
        }

        #endregion
    }
}
