using System;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using ComponentPro.Saml;
using System.Security.Cryptography.X509Certificates;

namespace ComponentPro.Saml2.Metadata
{
    /// <summary>
    /// The base class of the metadata messages.
    /// Implements the message-level signing via the <see cref="SignableSaml2Object"/> class.
    /// </summary>
    public class MetadataMessage : SignableSaml2Object
    {
        /// <summary>
        /// Signing uses this prefix list unless a derived class overrides it, so every prefix
        /// listed is kept in the canonical form that the digest covers.
        /// </summary>
        protected override string DefaultInclusiveNamespacesPrefixList
        {
            get { return _INCLUDENAMESPACE_PREFIXLIST; }
        }

        /// <summary>
        /// Creates a derived class of the <see cref="PrefixSignedXml"/>, which is defined for SAML2.
        /// </summary>
        /// <returns>A derived class of the <see cref="PrefixSignedXml"/> for SAML2</returns>
        protected override PrefixSignedXml CreateSignedXml()
        {
            // The signed-XML object needs an owner document. When none is set yet, the document of
            // a freshly built element is used. GetXml(XmlDocument) on this class throws, so only a
            // derived class that overrides it can reach this branch.
            if (OwnerDocument == null)
            {
                XmlElement element = GetXml();
                OwnerDocument = element.OwnerDocument;
            }

            // The same SignedXml subclass is used here as in the static Sign and Validate helpers,
            // so ID lookup behaves the same on both paths.
            return new SignedXmlWithIdForPostBinding(OwnerDocument);
        }

        /// <summary>
        /// These are the inclusive namespace prefixes for exclusive canonicalization. "#default"
        /// stands for the default namespace, and the others are the metadata, assertion, signature
        /// and schema prefixes used in these elements.
        /// </summary>
        private const String _INCLUDENAMESPACE_PREFIXLIST = @"#default md saml ds xs xsi";

        private string _id;

        /// <summary>
        /// The ID is kept only when the attribute is present, so a message without one leaves Id as
        /// null rather than an empty string.
        /// </summary>
        public MetadataMessage( XmlElement xmlElement ) : base( xmlElement )
        {
            if ( xmlElement.HasAttribute( @"ID" ) )
            {
                _id = xmlElement.GetAttribute( @"ID" ).Trim();
            }

            // Only direct children are scanned, so a signature nested deeper, for example inside
            // an embedded descriptor, is not taken as this message's signature. If several direct
            // children are signatures, the last one wins.
            foreach ( XmlNode xmlNode in xmlElement.ChildNodes )
            {
                if ( xmlNode is XmlElement )
                {
                    XmlElement candidateSigniture = ( XmlElement ) xmlNode;
                    if ( SignableSamlObject.IsSignatureElement( candidateSigniture ) )
                    {
                        SignatureXmlElement = candidateSigniture;
                    }
                }
            }
        }

        public override string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Signing refers to the element by its ID, so a missing or whitespace-only ID is rejected
        /// before any signature is computed.
        /// </summary>
        private static string GetIdWhichMustExist(XmlElement xmlElement)
        {
            // GetAttribute returns an empty string when the attribute is absent, so a missing
            // attribute and a blank value both throw below.
            string id = xmlElement.GetAttribute(@"ID").Trim();
            if (String.IsNullOrEmpty(id))
            {
                throw new SamlException(SamlExceptionStatus.MissingId);
            }

            return id;
        }

        private static void SetSignature(XmlElement xmlElement, XmlElement signature)
        {
            // You have to import the node into the correct document for 2 reasons.
            // 1. You can't insert nodes from a different document;
            // 2. If you import, it will have the proper namespace specified in the node.
            signature = (XmlElement)xmlElement.OwnerDocument.ImportNode(signature, true);
            // The signature is placed as the first child. It therefore lands before Issuer only
            // when the element has no other child ahead of Issuer.
            xmlElement.PrependChild(signature);
        }

        /// <summary>
        /// Signs the supplied SAML message, with an envelope-level signature. This function prepends the signature
        /// element before the <see cref="Issuer"/> element in the XML element of the message.
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <param name="signingKey">The private key for signing</param>
        /// <param name="keyInfo">The x509 certificates attached to the signature</param>
        /// <param name="inclusiveNamespacesPrefixList">
        /// The prefx list of namespaces need to be inclusive in the signing computation
        /// </param>
        /// <param name="digestMethod">Digest Method. Currently in this library, two Digest Methods
        /// are supported: <see cref="SignedXmlWithIdForPostBinding.XmlDsigSHA1Url"/> and
        /// <see cref="SignedXmlWithIdForPostBinding.XmlDsigSHA256Url"/>.</param>
        /// <param name="signatureMethod">Signing algorithm. Currently in this library, two Signature Methods
        /// are supported: <see cref="SignedXmlWithIdForPostBinding.XmlDsigRSASHA1Url"/> and
        /// <see cref="SignedXmlWithIdForPostBinding.XmlDsigRSASHA256Url"/>.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey,
            KeyInfo keyInfo, String inclusiveNamespacesPrefixList, String digestMethod, String signatureMethod )
        {
            // A null prefix list falls back to the class default. An empty string is passed on as
            // it is and is not replaced.
            if ( inclusiveNamespacesPrefixList == null )
            {
                inclusiveNamespacesPrefixList = _INCLUDENAMESPACE_PREFIXLIST;
            }

            // GetIdWhichMustExist runs while the arguments are evaluated, so a message without an
            // ID throws before ComputeSignature is called.
            XmlElement signature = SamlUtil.ComputeSignature(
                xmlElement,
                GetIdWhichMustExist(xmlElement),
                signingKey,
                keyInfo,
                new SignedXmlWithIdForPostBinding(xmlElement.OwnerDocument),
                inclusiveNamespacesPrefixList,
                digestMethod,
                signatureMethod);

            // The signature is inserted only after it has been computed over the element.
            // Inserting it first would put it inside the content being digested.
            SetSignature(xmlElement, signature);
        }

        /// <summary>
        /// Signs the supplied SAML message, with an envelope-level signature. This function prepends the signature
        /// element before the <see cref="Issuer"/> element in the XML element of the message.
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <param name="signingKey">The private key for signing</param>
        /// <param name="keyInfo">The x509 certificates attached to the signature</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfo keyInfo)
        {
            // The null digest and signature method leave the algorithm choice to ComputeSignature.
            Sign(xmlElement, signingKey, keyInfo, _INCLUDENAMESPACE_PREFIXLIST, null, null);
        }

        /// <summary>
        /// Signs the supplied SAML message, with an envelope-level signature. This function prepends the signature
        /// element before the <see cref="Issuer"/> element in the XML element of the message.
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <param name="signingKey">The private key for signing</param>
        /// <param name="keyInfoX509Data">The x509 data object for the signature</param>
        /// <param name="inclusiveNamespacesPrefixList">
        /// The prefx list of namespaces need to be inclusive in the signing computation
        /// </param>
        /// <param name="digestMethod">Digest Method. Currently in this library, two Digest Methods
        /// are supported: <see cref="SignedXmlWithIdForPostBinding.XmlDsigSHA1Url"/> and
        /// <see cref="SignedXmlWithIdForPostBinding.XmlDsigSHA256Url"/>.</param>
        /// <param name="signatureMethod">Signing algorithm. Currently in this library, two Signature Methods
        /// are supported: <see cref="SignedXmlWithIdForPostBinding.XmlDsigRSASHA1Url"/> and
        /// <see cref="SignedXmlWithIdForPostBinding.XmlDsigRSASHA256Url"/>.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey,
            KeyInfoX509Data keyInfoX509Data, String inclusiveNamespacesPrefixList, String digestMethod, String signatureMethod )
        {
            if ( inclusiveNamespacesPrefixList == null )
            {
                inclusiveNamespacesPrefixList = _INCLUDENAMESPACE_PREFIXLIST;
            }

            XmlElement signature = SamlUtil.ComputeSignature(
                xmlElement,
                GetIdWhichMustExist(xmlElement),
                signingKey,
                keyInfoX509Data,
                new SignedXmlWithIdForPostBinding(xmlElement.OwnerDocument),
                inclusiveNamespacesPrefixList,
                digestMethod,
                signatureMethod);

            SetSignature(xmlElement, signature);
        }

        /// <summary>
        /// Signs the supplied SAML message, with an envelope-level signature. This function prepends the signature
        /// element before the <see cref="Issuer"/> element in the XML element of the message.
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <param name="signingKey">The private key for signing</param>
        /// <param name="keyInfoX509Data">The x509 data object for the signature</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data)
        {
            // The null digest and signature method leave the algorithm choice to ComputeSignature.
            Sign(xmlElement, signingKey, keyInfoX509Data, _INCLUDENAMESPACE_PREFIXLIST, null, null);
        }

        /// <summary>
        /// Signs the supplied SAML message, with an envelope-level signature. This function prepends the signature
        /// element before the <see cref="Issuer"/> element in the XML element of the message. 
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <param name="signingKey">The private key for signing</param>
        /// <param name="x509Certificates">The x509 certificate collection</param>
        /// <param name="inclusiveNamespacesPrefixList">
        /// The prefx list of namespaces need to be inclusive in the signing computation
        /// </param>
        /// <param name="digestMethod">Digest Method. Currently in this library, two Digest Methods
        /// are supported: <see cref="SignedXmlWithIdForPostBinding.XmlDsigSHA1Url"/> and
        /// <see cref="SignedXmlWithIdForPostBinding.XmlDsigSHA256Url"/>.</param>
        /// <param name="signatureMethod">Signing algorithm. Currently in this library, two Signature Methods
        /// are supported: <see cref="SignedXmlWithIdForPostBinding.XmlDsigRSASHA1Url"/> and
        /// <see cref="SignedXmlWithIdForPostBinding.XmlDsigRSASHA256Url"/>.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey,
            X509Certificate2Collection x509Certificates, String inclusiveNamespacesPrefixList, String digestMethod, String signatureMethod )
        {
            if ( inclusiveNamespacesPrefixList == null )
            {
                inclusiveNamespacesPrefixList = _INCLUDENAMESPACE_PREFIXLIST;
            }

            XmlElement signature = SamlUtil.ComputeSignature(
                xmlElement,
                GetIdWhichMustExist(xmlElement),
                signingKey,
                x509Certificates,
                new SignedXmlWithIdForPostBinding(xmlElement.OwnerDocument),
                inclusiveNamespacesPrefixList,
                digestMethod,
                signatureMethod);

            SetSignature(xmlElement, signature);
        }

        /// <summary>
        /// Signs the supplied SAML message, with an envelope-level signature. This function prepends the signature
        /// element before the <see cref="Issuer"/> element in the XML element of the message.
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <param name="signingKey">The private key for signing</param>
        /// <param name="x509Certificates">The x509 certificate collection</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates)
        {
            // The null digest and signature method leave the algorithm choice to ComputeSignature.
            Sign(xmlElement, signingKey, x509Certificates, _INCLUDENAMESPACE_PREFIXLIST, null, null);
        }

        /// <summary>
        /// Signs the supplied SAML message, with an envelope-level signature. This function prepends the signature
        /// element before the <see cref="Issuer"/> element in the XML element of the message.
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <param name="signingKey">The private key for signing</param>
        /// <param name="x509Certificate">The x509 certificate</param>
        /// <param name="inclusiveNamespacesPrefixList">
        /// The prefx list of namespaces need to be inclusive in the signing computation
        /// </param>
        /// <param name="digestMethod">Digest Method. Currently in this library, two Digest Methods
        /// are supported: <see cref="SignedXmlWithIdForPostBinding.XmlDsigSHA1Url"/> and
        /// <see cref="SignedXmlWithIdForPostBinding.XmlDsigSHA256Url"/>.</param>
        /// <param name="signatureMethod">Signing algorithm. Currently in this library, two Signature Methods
        /// are supported: <see cref="SignedXmlWithIdForPostBinding.XmlDsigRSASHA1Url"/> and
        /// <see cref="SignedXmlWithIdForPostBinding.XmlDsigRSASHA256Url"/>.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey,
            X509Certificate2 x509Certificate, String inclusiveNamespacesPrefixList, String digestMethod, String signatureMethod )
        {
            if ( inclusiveNamespacesPrefixList == null )
            {
                inclusiveNamespacesPrefixList = _INCLUDENAMESPACE_PREFIXLIST;
            }

            XmlElement signature = SamlUtil.ComputeSignature(
                xmlElement,
                GetIdWhichMustExist(xmlElement),
                signingKey,
                x509Certificate,
                new SignedXmlWithIdForPostBinding(xmlElement.OwnerDocument),
                inclusiveNamespacesPrefixList,
                digestMethod,
                signatureMethod);

            SetSignature(xmlElement, signature);
        }

        /// <summary>
        /// Signs the supplied SAML message, with an envelope-level signature. This function prepends the signature
        /// element before the <see cref="Issuer"/> element in the XML element of the message.
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <param name="signingKey">The private key for signing</param>
        /// <param name="x509Certificate">The x509 certificate</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate)
        {
            // The null digest and signature method leave the algorithm choice to ComputeSignature.
            Sign(xmlElement, signingKey, x509Certificate, _INCLUDENAMESPACE_PREFIXLIST, null, null);
        }

        /// <summary>
        /// Signs the supplied SAML message, with an envelope-level signature. This function prepends the signature
        /// element before the <see cref="Issuer"/> element in the XML element of the message. 
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <param name="signingKey">The private key for signing</param>
        /// <param name="inclusiveNamespacesPrefixList">
        /// The prefx list of namespaces need to be inclusive in the signing computation
        /// </param>
        /// <param name="digestMethod">Digest Method. Currently in this library, two Digest Methods
        /// are supported: <see cref="SignedXmlWithIdForPostBinding.XmlDsigSHA1Url"/> and
        /// <see cref="SignedXmlWithIdForPostBinding.XmlDsigSHA256Url"/>.</param>
        /// <param name="signatureMethod">Signing algorithm. Currently in this library, two Signature Methods
        /// are supported: <see cref="SignedXmlWithIdForPostBinding.XmlDsigRSASHA1Url"/> and
        /// <see cref="SignedXmlWithIdForPostBinding.XmlDsigRSASHA256Url"/>.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey,
            String inclusiveNamespacesPrefixList, String digestMethod, String signatureMethod )
        {
            if ( inclusiveNamespacesPrefixList == null )
            {
                inclusiveNamespacesPrefixList = _INCLUDENAMESPACE_PREFIXLIST;
            }

            // This overload attaches no key info, so a verifier must already hold the public key.
            XmlElement signature = SamlUtil.ComputeSignature(
                xmlElement,
                GetIdWhichMustExist(xmlElement),
                signingKey,
                new SignedXmlWithIdForPostBinding( xmlElement.OwnerDocument ),
                inclusiveNamespacesPrefixList,
                digestMethod,
                signatureMethod);

            SetSignature(xmlElement, signature);
        }

        /// <summary>
        /// Signs the supplied SAML message, with an envelope-level signature. This function prepends the signature
        /// element before the <see cref="Issuer"/> element in the XML element of the message.
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <param name="signingKey">The private key for signing</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
        {
            // The null digest and signature method leave the algorithm choice to ComputeSignature.
            Sign(xmlElement, signingKey, _INCLUDENAMESPACE_PREFIXLIST, null, null);
        }

        /// <summary>
        /// Determines if the signature of the supplied SAML message is valid against the supplied
        /// <see cref="KeyInfo"/>.
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <param name="keyInfo">The supplied <see cref="KeyInfo"/></param>
        /// <returns>true, if contains signature and signed properly; otherwise, false</returns>
        public static bool Validate(XmlElement xmlElement, KeyInfo keyInfo)
        {
            // The signed-XML object is built on the element's own owner document so that ID
            // references resolve within that document.
            return SamlUtil.ValidateSignature(xmlElement, keyInfo, new SignedXmlWithIdForPostBinding(xmlElement.OwnerDocument));
        }

        /// <summary>
        /// Determines if the signature of the supplied SAML message is valid against the supplied
        /// <see cref="KeyInfoX509Data"/>.
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <param name="keyInfoX509Data">The supplied <see cref="KeyInfoX509Data"/></param>
        /// <returns>true, if contains signature and signed properly; otherwise, false</returns>
        public static bool Validate(XmlElement xmlElement, KeyInfoX509Data keyInfoX509Data)
        {
            return SamlUtil.ValidateSignature(xmlElement, keyInfoX509Data, new SignedXmlWithIdForPostBinding(xmlElement.OwnerDocument));
        }

        /// <summary>
        /// Determines if the signature of the supplied SAML message is valid against the supplied
        /// public key
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <param name="x509Certificate">The supplied public key</param>
        /// <returns>true, if contains signature and signed properly; otherwise, false</returns>
        public static bool Validate(XmlElement xmlElement, X509Certificate2 x509Certificate)
        {
            return SamlUtil.ValidateSignature(xmlElement, x509Certificate, new SignedXmlWithIdForPostBinding(xmlElement.OwnerDocument));
        }

        /// <summary>
        /// Determines if the signature of the supplied SAML message is valid against the supplied
        /// public key
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <param name="signingKey">The supplied public key</param>
        /// <returns>true, if contains signature and signed properly; otherwise, false</returns>
        public static bool Validate( XmlElement xmlElement, AsymmetricAlgorithm signingKey )
        {
            return SamlUtil.ValidateSignature(xmlElement, signingKey, new SignedXmlWithIdForPostBinding(xmlElement.OwnerDocument));
        }

        /// <summary>
        /// Determines if the signature of the supplied SAML message is valid against the public key
        /// or <see cref="X509Certificate2"/> embedded in the message.
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <returns>true, if contains signature and signed properly; otherwise, false</returns>
        public static bool Validate(XmlElement xmlElement)
        {
            // This overload trusts whatever key the message embeds, so a valid result proves
            // integrity but not who signed.
            return SamlUtil.ValidateSignature(xmlElement, new SignedXmlWithIdForPostBinding(xmlElement.OwnerDocument));
        }
    }
}
