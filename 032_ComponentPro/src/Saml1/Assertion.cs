using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml1 {

    /// <summary>
    /// The Assertion element is of AssertionType complex type.
    /// An assertion is a package of information that supplies
    /// one or more statements made by a SAML authority.
    /// </summary>
    public class Assertion : SignableSaml1Object {

        /// <summary>
        /// Advice of this Assertion
        /// </summary>
        private Advice advice;

        /// <summary>
        /// AssertionId of this Assertion
        /// </summary>
        private string assertionId;

        /// <summary>
        /// Conditions of this Assertion
        /// </summary>
        private Conditions conditions;

        /// <summary>
        /// Issue date and time of this Assertion
        /// </summary>
        private DateTime issueInstant;

        /// <summary>
        /// Issuer of this Assertion
        /// </summary>
        private string issuer;

        /// <summary>
        /// Major version of this Assertion
        /// </summary>
        private int majorVersion;

        /// <summary>
        /// Minor version of this Assertion
        /// </summary>
        private int minorVersion;

        /// <summary>
        /// Statements list.        
        /// </summary>
        private IList<Statement> statements = new List<Statement>();

        static Assertion() {
            ComponentPro.Licensing.Saml.LicenseManager.Initialize("ComponentPro.Saml");
        }

        protected override string DefaultInclusiveNamespacesPrefixList {
            get {
                return "#default saml ds xs xsi";
            }
        }

        /// <summary>
        /// Signing needs an owning document. When none is set, the assertion is serialised once and
        /// the new element's document becomes OwnerDocument for later signing.
        /// </summary>
        protected override PrefixSignedXml CreateSignedXml() {
            if (OwnerDocument == null)
            {
                // Need to initialize OwnerDocument if not initialized
                XmlElement xmlElement = GetXml();
                OwnerDocument = xmlElement.OwnerDocument;
            }
            return new SamlAssertionSignedXml(OwnerDocument);
        }

        /// <summary>
        /// Creates an instance of Assertion class.
        /// </summary>
        public Assertion()
            : base(null) {
            // New assertions default to version 1.1, a fresh identifier from the configured
            // generator, and the current UTC time as the issue instant.
            majorVersion = 1;
            minorVersion = 1;
            assertionId = SamlSettings.IdentifierGenerator.Generate();
            issueInstant = DateTime.UtcNow;
        }

        /// <summary>
        /// Creates an instance of Assertion class from a base64-encoded string.
        /// </summary>
        /// <param name="base64String">A base64-encoded string representing
        /// the XML document that represents an Assertion.</param>
        public Assertion(string base64String)
            : this(SamlUtil.FromBase64String(base64String)) {
        }

        /// <summary>
        /// Creates an Assertion from a corresponding XmlElement.
        /// </summary>
        /// <param name="xmlElement">xmlElement XML representation of &lt;Assertion&gt;
        /// element</param>
        public Assertion(XmlElement xmlElement)
            : base(xmlElement) {

            //validate if the XML element corresponds to an Assertion
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.InvalidXmlData);

            //parse attributes
            try {
                // Both version attributes are parsed inside one try block, so a failure in either
                // one is rethrown as FailedToConvertVersionNumber with the original exception as
                // the inner exception.
                majorVersion = XmlUtil.GetAttributeAsInt(xmlElement, "MajorVersion");
                minorVersion = XmlUtil.GetAttributeAsInt(xmlElement, "MinorVersion");
            }
            catch (Exception e) {
                throw new SamlException(e, SamlExceptionStatus.FailedToConvertVersionNumber);
            }
            assertionId = XmlUtil.GetAttributeValue(xmlElement, "AssertionID");
            issuer = XmlUtil.GetAttributeValue(xmlElement, "Issuer");
            issueInstant = XmlUtil.GetAttributeAsDateTime(xmlElement, "IssueInstant");

            //parse sub elements
            XmlNodeList childNodeList = xmlElement.ChildNodes;
            // Children are classified in document order. If a signature, conditions or advice
            // element repeats, the last one wins, while statements accumulate. Unrecognised
            // elements are dropped.
            foreach (XmlNode node in childNodeList) {
                if (node is XmlElement) {
                    XmlElement childElement = (XmlElement)node;
                    if (SignableSamlObject.IsSignatureElement(childElement))
                        SignatureXmlElement = childElement;
                    else if (Conditions.IsValid(childElement))
                        conditions = new Conditions(childElement);
                    else if (Saml1.Advice.IsValid(childElement))
                        advice = new Advice(childElement);
                    else if (AuthenticationStatement.IsValid(childElement))
                        statements.Add(new AuthenticationStatement(childElement));
                    else if (AttributeStatement.IsValid(childElement))
                        statements.Add(new AttributeStatement(childElement));
                    else if (AuthorizationDecisionStatement.IsValid(childElement))
                        statements.Add(new AuthorizationDecisionStatement(childElement));
                }
            }
        }

        #region Check Functions

        /// <summary>
        /// Selects all "Assertion" XML elements from the given element. While doing so,
        /// it searches through "http://www.w3.org/2000/09/xmldsig#enveloped-signature" transforms of
        /// all signatures in the given XmlElement for removing the signatures if any.
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be used for searching "Assertion" XML elements.</param>
        /// <returns>A list of "Assertion" XML elements which are children of the given XmlElement</returns>
        public static IList<XmlElement> Select(XmlElement xmlElement) {
            IList<XmlElement> assertionElementList = new List<XmlElement>();
            XmlNodeList signedAssertionNodeList = xmlElement.SelectNodes(
                "descendant-or-self::*[local-name(.) = 'Assertion' and namespace-uri(.) = 'urn:oasis:names:tc:SAML:1.0:assertion']"
                );
            foreach(XmlElement signedAssertionElement in signedAssertionNodeList) {
                // Signed assertions are replaced by whatever PrepareForSignatureValidation
                // returns; unsigned assertions are returned as they are.
                if (SamlUtil.IsSigned(signedAssertionElement))
                    assertionElementList.Add(SamlUtil.PrepareForSignatureValidation(signedAssertionElement));
                else
                    assertionElementList.Add(signedAssertionElement);
            }
            return assertionElementList;
        }

        /// <summary>
        /// Checks if the given XmlElement corresponds to an &lt;Assertion&gt; element
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked for validity.</param>
        /// <returns>True, if XmlElement is a valid &lt;Assertion&gt; element; false, otherwise</returns>
        public static bool IsValid(XmlElement xmlElement) {
            // IsValid throws on null instead of returning false, so callers must never pass a null
            // element.
            if (xmlElement == null)
                throw new ArgumentNullException("xmlElement");

            return (xmlElement.LocalName.Equals("Assertion") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion"));
        }

        #endregion

        #region Get Functions

        /// <summary>
        /// Creates an XML representation of the &lt;Assertion&gt; element
        /// by using the given XmlDocument instance.
        /// </summary>
        /// <param name="xmlDocument">the document to be used while creating the XML representation</param>
        public override XmlElement GetXml(XmlDocument xmlDocument) {
            if (xmlDocument == null)
                throw new ArgumentNullException("xmlDocument");

            //create the XML element
            XmlElement xmlElement = xmlDocument.CreateElement("saml",
                                                                "Assertion",
                                                                "urn:oasis:names:tc:SAML:1.0:assertion");

            //add attributes
            xmlElement.SetAttribute("MajorVersion", majorVersion.ToString());
            // SetAttribute with a null value writes an empty attribute, so a null issuer or ID
            // still produces the attribute.
            xmlElement.SetAttribute("MinorVersion", minorVersion.ToString());
            xmlElement.SetAttribute("AssertionID", assertionId);
            xmlElement.SetAttribute("Issuer", issuer);

            xmlElement.SetAttribute("IssueInstant", SamlUtil.ToDateTimeString(issueInstant));

            //add child elements
            if (conditions != null)
                xmlElement.AppendChild(conditions.GetXml(xmlDocument));
            // Children are written in a fixed order: Conditions, then Advice, then the statements
            // in list order.
            if (advice != null)
                xmlElement.AppendChild(advice.GetXml(xmlDocument));
            // This loop throws NullReferenceException if Statements has been set to null, although
            // the typed getters below tolerate a null list.
            foreach (Statement statement in statements)
                xmlElement.AppendChild(statement.GetXml(xmlDocument));

            // The existing signature is imported deeply and placed as the last child, after
            // Conditions, Advice and the statements.
            if (SignatureElement != null) {
                xmlElement.AppendChild(xmlDocument.ImportNode(SignatureElement, true));
            }

            return xmlElement;
        }

        #endregion

        /// <summary>
        /// Returns or sets the &lt;Advice&gt; element. This element indicates
        /// that the relying party may wish to consider the content of this element
        /// while processing the assertion, but that the assertion must stand
        /// on its own irrespective of the interpretation of the content of this element.
        /// </summary>
        public Advice Advice {
            get {
                return advice;
            }
            set {
                advice = value;
            }
        }

        /// <summary>
        /// @AssertionID. This attribute is used to identify the SAML assertion.
        /// </summary>
        public override string Id {
            get {
                return assertionId;
            }
            set {
                assertionId = value;
            }
        }

        /// <summary>
        /// &lt;Conditions&gt; element. This element contains the conditions
        /// that MUST be evaluated when assessing the validity of and/or
        /// when using the assertion.
        /// </summary>
        public Conditions Conditions {
            get {
                return conditions;
            }
            set {
                conditions = value;
            }
        }

        /// <summary>
        /// @IssueInstant. The date and time the assertion is issued.
        /// </summary>
        public DateTime IssueInstant {
            get {
                return issueInstant;
            }
            set {
                issueInstant = value;
            }
        }

        /// <summary>
        /// @Issuer. The issuer of the assertion.
        /// </summary>
        public string Issuer {
            get {
                return issuer;
            }
            set {
                issuer = value;
            }
        }

        /// <summary>
        /// @MajorVersion. The major version of the assertion. The identifier is 1.
        /// </summary>
        public int MajorVersion {
            get {
                return majorVersion;
            }
            set {
                majorVersion = value;
            }
        }

        /// <summary>
        /// @MinorVersion. The minor version of the assertion. The identifier is 1.
        /// </summary>
        public int MinorVersion {
            get {
                return minorVersion;
            }
            set {
                minorVersion = value;
            }
        }

        /// <summary>
        /// &lt;Statement&gt; elements. This element contains the statements
        /// that MUST be evaluated when assessing when using the assertion.
        /// </summary>
        public IList<Statement> Statements {
            get {
                return statements;
            }
            set {
                statements = value;
            }
        }

        /// <summary>
        /// Returns only the &lt;AttributeStatement&gt; elements that are present
        /// in the Statements.
        /// </summary>
        public AttributeStatement[] AttributeStatements {
            // Each typed view builds a new array on every call, so changing the array has no
            // effect on Statements. A null list yields an empty array.
            get {
                List<AttributeStatement> attributeSatementList =
                    new List<AttributeStatement>();
                if (statements != null) {
                    foreach (Statement o in statements) {
                        AttributeStatement attributeStatement = o as AttributeStatement;
                        if (attributeStatement != null)
                            attributeSatementList.Add(attributeStatement);
                    }
                }
                return attributeSatementList.ToArray();
            }
        }

        /// <summary>
        /// Returns only the &lt;AuthenticationStatement&gt; element that is present
        /// in the Statements.
        /// </summary>
        public AuthenticationStatement[] AuthenticationStatements {
            get {
                List<AuthenticationStatement> authenticationSatementList =
                    new List<AuthenticationStatement>();
                if (statements != null) {
                    foreach (Statement o in statements) {
                        AuthenticationStatement authenticationStatement = o as AuthenticationStatement;
                        if (authenticationStatement != null)
                            authenticationSatementList.Add(authenticationStatement);
                    }
                }
                return authenticationSatementList.ToArray();
            }
        }

        /// <summary>
        /// Returns only the &lt;AuthorizationDecision&gt; elements that are present
        /// in the Statements.
        /// </summary>
        public AuthorizationDecisionStatement[] AuthorizationDecisionStatements {
            get {
                List<AuthorizationDecisionStatement> authorizationDecisionSatementList =
                    new List<AuthorizationDecisionStatement>();
                if (statements != null) {
                    foreach (Statement o in statements) {
                        AuthorizationDecisionStatement authorizationDecisionStatement = o as AuthorizationDecisionStatement;
                        if (authorizationDecisionStatement != null)
                            authorizationDecisionSatementList.Add(authorizationDecisionStatement);
                    }
                }
                return authorizationDecisionSatementList.ToArray();
            }
        }

        /// <summary>
        /// The ID is trimmed before the empty check, so an ID made only of whitespace counts as
        /// missing and throws MissingId.
        /// </summary>
        private static string GetId(XmlElement xmlElement) {
            string id = xmlElement.GetAttribute("AssertionID").Trim();
            if (String.IsNullOrEmpty(id))
                throw new SamlException(SamlExceptionStatus.MissingId);
            return id;
        }

        /// <summary>
        /// The signature is appended as the last child of the signed element.
        /// </summary>
        private static void AppendSignature(XmlElement xmlElement, XmlElement signatureElement) {
            xmlElement.AppendChild(signatureElement);
        }

        /// <summary>
        /// Signs the AssertionP with the given signing key.
        /// Signature block will be inserted into AssertionP as a child element
        /// with the specified prefix.
        /// </summary>
        /// <param name="xmlElement">AssertionP to be signed</param>
        /// <param name="signingKey">A standard private key that will be used to compute
        /// the digital signature</param>
        /// <param name="keyInfo">An optional KeyInfo instance. KeyInfo class provides information
        /// about the key used to compute the signature.</param>
        /// <param name="inclusiveNamespacesPrefixList"> An optional xml token list
        /// of inclusive namespace prefixes.</param>
        /// <param name="digestMethod"> The digest method to be used while signing.
        /// <param name="signatureMethod"> The signature method to be used while signing.</param></param>
        public static new void Sign(XmlElement xmlElement,
                                AsymmetricAlgorithm signingKey,
                                KeyInfo keyInfo,
                                string inclusiveNamespacesPrefixList,
                                string digestMethod,
                                string signatureMethod) {
            // A null prefix list falls back to the same default as
            // DefaultInclusiveNamespacesPrefixList; an empty string is passed through unchanged.
            if (inclusiveNamespacesPrefixList == null)
                inclusiveNamespacesPrefixList = "#default saml ds xs xsi";
            // GetId runs before any signing work, so an assertion with no AssertionID fails before
            // a signature is computed.
            XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement,
                                                                    GetId(xmlElement),
                                                                    signingKey,
                                                                    keyInfo,
                                                                    new SamlAssertionSignedXml(xmlElement),
                                                                    inclusiveNamespacesPrefixList,
                                                                    digestMethod,
                                                                    signatureMethod);
            AppendSignature(xmlElement, signatureElement);
        }

        /// <summary>
        /// Signs the AssertionP with the given signing key.
        /// Signature block will be inserted into AssertionP as a child element
        /// with the specified prefix.
        /// </summary>
        /// <param name="xmlElement">AssertionP to be signed</param>
        /// <param name="signingKey">A standard private key that will be used to compute
        /// the digital signature</param>
        /// <param name="keyInfo">An optional KeyInfo instance. KeyInfo class provides information
        /// about the key used to compute the signature.</param>
        public static new void Sign(XmlElement xmlElement,
                                AsymmetricAlgorithm signingKey,
                                KeyInfo keyInfo) {
            // The short overloads pass null digest and signature methods, leaving the choice to
            // ComputeSignature.
            Sign(xmlElement,
                    signingKey,
                    keyInfo,
                    "#default saml ds xs xsi",
                    null,
                    null);
        }

        /// <summary>
        /// Signs the AssertionP with the given signing key.
        /// Signature block will be inserted into AssertionP as a child element
        /// with the specified prefix.
        /// </summary>
        /// <param name="xmlElement">AssertionP to be signed</param>
        /// <param name="signingKey">A standard private key that will be used to compute
        /// the digital signature</param>
        /// <param name="keyInfoX509Data">KeyInfoX509Data class provides information
        /// about the key used to compute the signature.</param>
        /// <param name="inclusiveNamespacesPrefixList"> An optional xml token list
        /// of inclusive namespace prefixes.</param>
        /// <param name="digestMethod"> The digest method to be used while signing.
        /// <param name="signatureMethod"> The signature method to be used while signing.</param></param>
        public static new void Sign(XmlElement xmlElement,
                                AsymmetricAlgorithm signingKey,
                                KeyInfoX509Data keyInfoX509Data,
                                string inclusiveNamespacesPrefixList,
                                string digestMethod,
                                string signatureMethod) {
            if (inclusiveNamespacesPrefixList == null)
                inclusiveNamespacesPrefixList = "#default saml ds xs xsi";
            XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement,
                                                                    GetId(xmlElement),
                                                                    signingKey,
                                                                    keyInfoX509Data,
                                                                    new SamlAssertionSignedXml(xmlElement),
                                                                    inclusiveNamespacesPrefixList,
                                                                    digestMethod,
                                                                    signatureMethod);
            AppendSignature(xmlElement, signatureElement);
        }

        /// <summary>
        /// Signs the AssertionP with the given signing key.
        /// Signature block will be inserted into AssertionP as a child element
        /// with the specified prefix.
        /// </summary>
        /// <param name="xmlElement">AssertionP to be signed</param>
        /// <param name="signingKey">A standard private key that will be used to compute
        /// the digital signature</param>
        /// <param name="keyInfoX509Data">KeyInfoX509Data class provides information
        /// about the key used to compute the signature.</param>
        public static new void Sign(XmlElement xmlElement,
                                AsymmetricAlgorithm signingKey,
                                KeyInfoX509Data keyInfoX509Data) {
            Sign(xmlElement,
                    signingKey,
                    keyInfoX509Data,
                    "#default saml ds xs xsi",
                    null,
                    null);
        }

        /// <summary>
        /// Signs the AssertionP with the given signing key.
        /// Signature block will be inserted into AssertionP as a child element
        /// with the specified prefix.
        /// </summary>
        /// <param name="xmlElement">AssertionP to be signed</param>
        /// <param name="signingKey">A standard private key that will be used to compute
        /// the digital signature</param>
        /// <param name="x509Certificates">The X.509 certificates used for the signature.</param>
        /// <param name="inclusiveNamespacesPrefixList"> An optional xml token list
        /// of inclusive namespace prefixes.</param>
        /// <param name="digestMethod"> The digest method to be used while signing.
        /// <param name="signatureMethod"> The signature method to be used while signing.</param></param>
        public static new void Sign(XmlElement xmlElement,
                                AsymmetricAlgorithm signingKey,
                                X509Certificate2Collection x509Certificates,
                                string inclusiveNamespacesPrefixList,
                                string digestMethod,
                                string signatureMethod) {
            if (inclusiveNamespacesPrefixList == null)
                inclusiveNamespacesPrefixList = "#default saml ds xs xsi";
            XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement,
                                                                    GetId(xmlElement),
                                                                    signingKey,
                                                                    x509Certificates,
                                                                    new SamlAssertionSignedXml(xmlElement),
                                                                    inclusiveNamespacesPrefixList,
                                                                    digestMethod,
                                                                    signatureMethod);
            AppendSignature(xmlElement, signatureElement);
        }

        /// <summary>
        /// Signs the AssertionP with the given signing key.
        /// Signature block will be inserted into AssertionP as a child element
        /// with the specified prefix.
        /// </summary>
        /// <param name="xmlElement">AssertionP to be signed</param>
        /// <param name="signingKey">A standard private key that will be used to compute
        /// the digital signature</param>
        /// <param name="x509Certificates">The X.509 certificates used for the signature.</param>
        public static new void Sign(XmlElement xmlElement,
                                AsymmetricAlgorithm signingKey,
                                X509Certificate2Collection x509Certificates) {
            Sign(xmlElement,
                    signingKey,
                    x509Certificates,
                    "#default saml ds xs xsi",
                    null,
                    null);
        }

        /// <summary>
        /// Signs the AssertionP with the given signing key.
        /// Signature block will be inserted into AssertionP as a child element
        /// with the specified prefix.
        /// </summary>
        /// <param name="xmlElement">AssertionP to be signed</param>
        /// <param name="signingKey">A standard private key that will be used to compute
        /// the digital signature</param>
        /// <param name="x509Certificate">The X.509 certificate used for the signature.</param>
        /// <param name="inclusiveNamespacesPrefixList"> An optional xml token list
        /// of inclusive namespace prefixes.</param>
        /// <param name="digestMethod"> The digest method to be used while signing.</param>
        /// <param name="signatureMethod"> The signature method to be used while signing.</param>
        public static new void Sign(XmlElement xmlElement,
                                AsymmetricAlgorithm signingKey,
                                X509Certificate2 x509Certificate,
                                string inclusiveNamespacesPrefixList,
                                string digestMethod,
                                string signatureMethod) {
            if (inclusiveNamespacesPrefixList == null)
                inclusiveNamespacesPrefixList = "#default saml ds xs xsi";
            XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement,
                                                                    GetId(xmlElement),
                                                                    signingKey,
                                                                    x509Certificate,
                                                                    new SamlAssertionSignedXml(xmlElement),
                                                                    inclusiveNamespacesPrefixList,
                                                                    digestMethod,
                                                                    signatureMethod);
            AppendSignature(xmlElement, signatureElement);
        }

        /// <summary>
        /// Signs the AssertionP with the given signing key.
        /// Signature block will be inserted into AssertionP as a child element
        /// with the specified prefix.
        /// </summary>
        /// <param name="xmlElement">AssertionP to be signed</param>
        /// <param name="signingKey">A standard private key that will be used to compute
        /// the digital signature</param>
        /// <param name="x509Certificate">The X.509 certificate used for the signature.</param>
        public static new void Sign(XmlElement xmlElement,
                                AsymmetricAlgorithm signingKey,
                                X509Certificate2 x509Certificate) {
            Sign(xmlElement,
                    signingKey,
                    x509Certificate,
                    "#default saml ds xs xsi",
                    null,
                    null);
        }

        /// <summary>
        /// Signs the AssertionP with the given signing key.
        /// Signature block will be inserted into AssertionP as a child element
        /// with the specified prefix.
        /// </summary>
        /// <param name="xmlElement">AssertionP to be signed</param>
        /// <param name="signingKey">A standard public key that will be used to compute
        /// the digital signature</param>
        /// <param name="inclusiveNamespacesPrefixList"> An optional xml token list
        /// of inclusive namespace prefixes.</param>
        /// <param name="digestMethod"> The digest method to be used while signing.
        /// <param name="signatureMethod"> The signature method to be used while signing.</param></param>
        public static new void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod) {
            if (inclusiveNamespacesPrefixList == null)
                inclusiveNamespacesPrefixList = "#default saml ds xs xsi";
            XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement,
                                                                    GetId(xmlElement),
                                                                    signingKey,
                                                                    new SamlAssertionSignedXml(xmlElement),
                                                                    inclusiveNamespacesPrefixList,
                                                                    digestMethod,
                                                                    signatureMethod);
            AppendSignature(xmlElement, signatureElement);
        }

        /// <summary>
        /// Signs the AssertionP with the given signing key.
        /// Signature block will be inserted into AssertionP as a child element
        /// with the specified prefix.
        /// </summary>
        /// <param name="xmlElement">AssertionP to be signed</param>
        /// <param name="signingKey">A standard public key that will be used to compute
        /// the digital signature</param>
        public static new void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey) {
            // This overload embeds no key information, so the verifier must already hold the key.
            Sign(xmlElement,
                    signingKey,
                    "#default saml ds xs xsi",
                    null,
                    null);
        }

        /// <summary>
        /// Checks if the signature of the given signed XmlElement is valid
        /// by using the provided KeyInfo as verification key.
        /// </summary>
        /// <param name="xmlElement">The signed element to be validated.</param>
        /// <param name="keyInfo">The key to be used to verify the signed element.</param>
        /// <returns>True, if the signature is valid</returns>
        public static new bool Validate(XmlElement xmlElement, KeyInfo keyInfo) {
            // Each validation uses SamlAssertionSignedXml, so reference IDs resolve through the
            // AssertionID attribute of SAML assertion elements.
            return SamlUtil.ValidateSignature(xmlElement, keyInfo, new SamlAssertionSignedXml(xmlElement));
        }

        /// <summary>
        /// Checks if the signature of the given signed XmlElement is valid
        /// by using the provided KeyInfoX509Data as verification key.
        /// </summary>
        /// <param name="xmlElement">The signed element to be validated.</param>
        /// <param name="keyInfoX509Data">The key to be used to verify the signed element.</param>
        /// <returns>True, if the signature is valid</returns>
        public static new bool Validate(XmlElement xmlElement, KeyInfoX509Data keyInfoX509Data) {
            return SamlUtil.ValidateSignature(xmlElement, keyInfoX509Data, new SamlAssertionSignedXml(xmlElement));
        }

        /// <summary>
        /// Checks if the signature of the given signed XmlElement is valid
        /// by using the provided AsymmetricAlgorithm as verification key.
        /// </summary>
        /// <param name="xmlElement">The signed element to be validated.</param>
        /// <param name="signingKey">The key to be used to verify the signed element.</param>
        /// <returns>True, if the signature is valid</returns>
        public static new bool Validate(XmlElement xmlElement, AsymmetricAlgorithm signingKey) {
            return SamlUtil.ValidateSignature(xmlElement, signingKey, new SamlAssertionSignedXml(xmlElement));
        }

        /// <summary>
        /// Checks if the signature of the given signed XmlElement is valid
        /// by using the provided X509Certificate as verification key.
        /// </summary>
        /// <param name="xmlElement">The signed element to be validated.</param>
        /// <param name="x509Certificate">The key to be used to verify the signed element.</param>
        /// <returns>True, if the signature is valid</returns>
        public static new bool Validate(XmlElement xmlElement, X509Certificate2 x509Certificate) {
            return SamlUtil.ValidateSignature(xmlElement, x509Certificate, new SamlAssertionSignedXml(xmlElement));
        }

        /// <summary>
        /// Checks if the signature of the given signed XmlElement is valid by using the public key 
        /// included in the signed element. This function should be used 
        /// when the key is known to be inside the XmlElement.
        /// </summary>
        /// <param name="xmlElement">The signed element to be validated.</param>
        /// <returns>True, if the signature is valid</returns>
        public static new bool Validate(XmlElement xmlElement) {
            // This overload relies on key material inside the signature itself; it says nothing
            // about whether that key is trusted.
            return SamlUtil.ValidateSignature(xmlElement, new SamlAssertionSignedXml(xmlElement));
        }
    }

    /// <summary>
    /// When used as an Advice element, it refers by identifier reference
    /// to another assertion. The element has been defined so that
    /// the ID of the referenced assertion can easily be extracted
    /// in the future if desired.
    /// </summary>
    /// <example>
    ///    &lt;AssertionIDReference&gt;23123-12312-1231-123-12312-123123&lt;/AssertionIDReference&gt;
    /// </example>
    public class AssertionIdReference : Evidentiary {
        /// <summary>
        /// Reference of this AssertionIdReference
        /// </summary>
        private string reference;

        /// <summary>
        /// Creates an instance of AssertionIdReference class.
        /// </summary>
        public AssertionIdReference()
            : base(null) {
        }

        /// <summary>
        /// Creates an instance of AssertionIdReference class with
        /// the given reference.
        /// </summary>
        /// <param name="reference">reference</param>
        public AssertionIdReference(string reference)
            : base(null) {
            // The reference is stored as given, without trimming; only the XML constructor trims.
            this.reference = reference;
        }

        /// <summary>
        /// Creates an AssertionIdReference from a corresponding XmlElement.
        /// </summary>
        /// <param name="xmlElement">xmlElement XML representation of &lt;AssertionIdReference&gt;
        /// element</param>
        public AssertionIdReference(XmlElement xmlElement)
            : base(xmlElement) {


            //validate if the XML element corresponds to an AssertionIdReference
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotAAssertionIdReference);

            //extract the value of the reference
            reference = xmlElement.InnerText.Trim();
        }

        #region Check Functions

        /// <summary>
        /// Checks if the given XmlElement corresponds to an &lt;AssertionIdReference&gt; element.
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked for validity.</param>
        /// <returns>True, if XmlElement is a valid &lt;AssertionIdReference&gt; element; false, otherwise</returns>
        public static bool IsValid(XmlElement xmlElement) {
            if (xmlElement == null)
                throw new ArgumentNullException("xmlElement");

            return (
                xmlElement.LocalName.Equals("AssertionIDReference") &&
                xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion")
            );
        }

        #endregion

        #region Get Functions

        /// <summary>
        /// Creates an XML representation of the AssertionIdReference
        /// by using the given XmlDocument instance.
        /// </summary>
        /// <param name="xmlDocument">the document to be used while creating the XML representation</param>
        public override XmlElement GetXml(XmlDocument xmlDocument) {
            if (xmlDocument == null)
                throw new ArgumentNullException("xmlDocument");

            //create the XML element
            XmlElement xmlElement = xmlDocument.CreateElement("saml",
                                                                "AssertionIDReference",
                                                                "urn:oasis:names:tc:SAML:1.0:assertion");

            //add reference
            xmlElement.AppendChild(xmlDocument.CreateTextNode(reference));

            return xmlElement;
        }

        /// <summary>
        /// Returns or sets the content of Reference.
        /// </summary>
        public string Reference {
            get {
                return reference;
            }
            set {
                reference = value;
            }
        }
        #endregion
    }


}

namespace ComponentPro.Saml1 {

    /// <summary>
    /// SignedXml variant that resolves signature references by the SAML 1.0 AssertionID attribute
    /// instead of the usual Id attribute.
    /// </summary>
    internal class SamlAssertionSignedXml : PrefixSignedXml {
        /// <summary>
        /// Creates an instance of SamlAssertionSignedXml class.
        /// </summary>
        public SamlAssertionSignedXml()
            : base() {
        }

        /// <summary>
        /// Creates an instance of SamlAssertionSignedXml class with the given XmlDocument
        /// </summary>
        /// <param name="document">document</param>
        public SamlAssertionSignedXml(XmlDocument document)
            : base(document) {
        }

        /// <summary>
        /// Creates an instance of SamlAssertionSignedXml class with the given XmlElement
        /// </summary>
        /// <param name="elem">elem</param>
        public SamlAssertionSignedXml(XmlElement elem)
            : base(elem) {
        }

        /// <summary>
        /// Returns the XmlElement whose attribute Value matches the given id
        /// </summary>
        /// <param name="document">document</param>
        /// <param name="idValue">idValue</param>
        /// <returns>XmlElement whose attribute Value matches the given id</returns>
        public override XmlElement GetIdElement(XmlDocument document, string idValue) {
            // A null document yields null instead of an exception, meaning no element was found.
            if (document == null)
                return null;

            //an id containing a quote cannot be matched safely
            if (idValue != null && idValue.IndexOf('\'') >= 0)
                return null;

            //add namespace to xpath
            StringBuilder builder = new StringBuilder();
            // The ID is placed inside a single-quoted XPath literal. The quote check above keeps
            // it from ending the literal early; for example the ID "a1" gives @AssertionID='a1'.
            builder.AppendFormat(
                @"//*[local-name(.) = '{0}' and namespace-uri(.) = '{1}' and @{2}='{3}']",
                "Assertion",
                "urn:oasis:names:tc:SAML:1.0:assertion",
                "AssertionID",
                idValue
            );
            string xpath = builder.ToString();

            XmlNodeList nodeList = document.SelectNodes(xpath);
            if (nodeList == null || nodeList.Count == 0) {
                // The whole document is written to the verbose log, which may be large.
                SamlTrace.Log(
                    LogLevel.Verbose,
                    "No XML element was found with an assertion ID of {0} in the document {1}",
                    idValue,
                    document.OuterXml
                );
                return null;
            }
            // When several assertions share the ID, no element is returned.
            if (nodeList.Count > 1)
                return null;
            XmlElement elem = (XmlElement)nodeList[0];
            return elem;
        }
    }
}
