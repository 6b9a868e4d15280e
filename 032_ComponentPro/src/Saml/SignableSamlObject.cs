/*
 * Base for SAML objects that can carry an XML digital signature. It keeps the signature element
 * and offers signing, validation, export and Base64 serialization. Every Sign overload ends in one
 * of five full overloads. Each of those builds a PrefixSignedXml through the subclass's
 * CreateSignedXml, applies the chosen signature prefix, and stores the element that
 * SamlUtil.ComputeSignature returns for this object's Id. Shorter overloads fill in
 * DefaultInclusiveNamespacesPrefixList, and the shortest pass null for the digest and signature
 * methods. Validate overloads hand the stored element and a fresh PrefixSignedXml to
 * SamlUtil.VerifySignature.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace ComponentPro.Saml
{
    public abstract class SignableSamlObject : SamlObject
    {
        /// <summary>
        /// Holds the signature produced by Sign, and null means unsigned. It is internal, so other
        /// code in the assembly can also set it.
        /// </summary>
        internal XmlElement SignatureXmlElement = null;

        /// <summary>
        /// Copied onto each PrefixSignedXml at signing time, so it must be set before Sign is
        /// called. Changing it later does not alter a stored signature.
        /// </summary>
        private string signaturePrefix = null;

        /// <summary>
        /// Passed to SamlUtil.ComputeSignature on every signing call, so it should be set before
        /// signing.
        /// </summary>
        public abstract string Id { get; set; }

        /// <summary>
        /// Used as the inclusive-namespaces list by every Sign overload that does not take one
        /// explicitly.
        /// </summary>
        protected abstract string DefaultInclusiveNamespacesPrefixList { get; }

        /// <summary>
        /// Called afresh for every Sign and Validate, so no signed-XML object is shared between
        /// operations.
        /// </summary>
        protected abstract PrefixSignedXml CreateSignedXml();

        protected SignableSamlObject(XmlElement element)
            : base(element)
        {
        }

        public virtual XmlElement SignatureElement
        {
            get { return SignatureXmlElement; }
        }

        /// <summary>
        /// Only checks that a signature element is stored and does not verify it.
        /// </summary>
        public virtual bool IsSigned()
        {
            return SignatureXmlElement != null;
        }

        public string SignaturePrefix
        {
            get { return signaturePrefix; }
            set { signaturePrefix = value; }
        }

        /// <summary>
        /// Matches on the local name alone, so an element with that name in any namespace counts.
        /// </summary>
        internal static bool IsSignatureElement(XmlElement element)
        {
            return element.LocalName == "Signature";
        }

        public string ToBase64String()
        {
            XmlElement element = GetXml();
            // Serializes the current XML as UTF-8 before Base64 encoding. The next overload lets
            // the caller choose the encoding.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(element.OuterXml));
        }

        public string ToBase64String(Encoding encoding)
        {
            XmlElement element = GetXml();
            return Convert.ToBase64String(encoding.GetBytes(element.OuterXml));
        }

        public void ExportSignature(XmlElement xmlElement)
        {
            if (SignatureXmlElement == null)
                throw new SamlException(SamlExceptionStatus.SamlObjectIsNotSigned);

            // ImportNode with a deep copy lets the signature join a different document, and the
            // stored element itself stays where it is.
            xmlElement.AppendChild(xmlElement.OwnerDocument.ImportNode(SignatureXmlElement, true));
        }

        /// <summary>
        /// Appends the signature under the document's root element.
        /// </summary>
        public void ExportSignature(XmlDocument document)
        {
            ExportSignature(document.DocumentElement);
        }

        public void Sign(X509Certificate2 x509Certificate)
        {
            Sign(x509Certificate, null, null);
        }

        public void Sign(AsymmetricAlgorithm signingKey)
        {
            Sign(signingKey, null, null);
        }

        public void Sign(AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate)
        {
            Sign(signingKey, x509Certificate, null, null);
        }

        public void Sign(AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates)
        {
            Sign(signingKey, x509Certificates, null, null);
        }

        /// <summary>
        /// Signs with the certificate's own private key, so the certificate must carry one. It also
        /// passes the certificate itself to SamlUtil.ComputeSignature.
        /// </summary>
        public void Sign(X509Certificate2 x509Certificate, string digestMethod, string signatureMethod)
        {
            Sign(x509Certificate.PrivateKey, x509Certificate, DefaultInclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }

        public void Sign(AsymmetricAlgorithm signingKey, string digestMethod, string signatureMethod)
        {
            Sign(signingKey, DefaultInclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }

        public void Sign(AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate, string digestMethod, string signatureMethod)
        {
            Sign(signingKey, x509Certificate, DefaultInclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }

        public void Sign(AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates, string digestMethod, string signatureMethod)
        {
            Sign(signingKey, x509Certificates, DefaultInclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }

        public void Sign(AsymmetricAlgorithm signingKey, KeyInfo keyInfo, string digestMethod, string signatureMethod)
        {
            Sign(signingKey, keyInfo, DefaultInclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }

        public void Sign(AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data, string digestMethod, string signatureMethod)
        {
            Sign(signingKey, keyInfoX509Data, DefaultInclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }

        /// <summary>
        /// In each full overload, a new PrefixSignedXml gets the current signature prefix, and the
        /// result of SamlUtil.ComputeSignature replaces any earlier signature, so signing twice
        /// keeps only the last result. This overload passes no certificate or key info.
        /// </summary>
        public void Sign(AsymmetricAlgorithm signingKey, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            PrefixSignedXml signedXml = CreateSignedXml();
            signedXml.SignaturePrefix = signaturePrefix;

            this.SignatureXmlElement = SamlUtil.ComputeSignature(null, Id, signingKey, signedXml, inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }

        public void Sign(AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            PrefixSignedXml signedXml = CreateSignedXml();
            signedXml.SignaturePrefix = signaturePrefix;

            this.SignatureXmlElement = SamlUtil.ComputeSignature(null, Id, signingKey, x509Certificate, signedXml, inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }

        public void Sign(AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            PrefixSignedXml signedXml = CreateSignedXml();
            signedXml.SignaturePrefix = signaturePrefix;

            this.SignatureXmlElement = SamlUtil.ComputeSignature(null, Id, signingKey, x509Certificates, signedXml, inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }

        public void Sign(AsymmetricAlgorithm signingKey, KeyInfo keyInfo, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            PrefixSignedXml signedXml = CreateSignedXml();
            signedXml.SignaturePrefix = signaturePrefix;

            this.SignatureXmlElement = SamlUtil.ComputeSignature(null, Id, signingKey, keyInfo, signedXml, inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }

        public void Sign(AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            PrefixSignedXml signedXml = CreateSignedXml();
            signedXml.SignaturePrefix = signaturePrefix;

            this.SignatureXmlElement = SamlUtil.ComputeSignature(null, Id, signingKey, keyInfoX509Data, signedXml, inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }


        /// <summary>
        /// Sets SigningKey from the first KeyInfo clause that yields a key: the public key of the
        /// first certificate in an X509Data clause, or an RSA or DSA key value. X509Data clauses
        /// without certificates and clauses of other types are skipped, and NoSigningKey is thrown
        /// when nothing matches.
        /// </summary>
        private static void CheckSignedInfo(SignedXml signedXml)
        {
            foreach (object key in signedXml.KeyInfo)
            {
                if (key is KeyInfoX509Data)
                {
                    KeyInfoX509Data keyInfoX509Data = ((KeyInfoX509Data)key);
                    if (keyInfoX509Data.Certificates.Count > 0)
                    {
                        X509Certificate x509Certificate = (X509Certificate)keyInfoX509Data.Certificates[0];
                        X509Certificate2 x509Certificate2 = new X509Certificate2(x509Certificate);
                        AsymmetricAlgorithm publicKey = x509Certificate2.PublicKey.Key;
                        signedXml.SigningKey = publicKey;
                        return;
                    }
                }
                else if (key is RSAKeyValue)
                {
                    RSAKeyValue rsaKeyValue = (RSAKeyValue)key;
                    signedXml.SigningKey = rsaKeyValue.Key;
                    return;
                }
                else if( key is DSAKeyValue)
                {
                    DSAKeyValue dsaKeyValue = (DSAKeyValue)key;
                    signedXml.SigningKey = dsaKeyValue.Key;
                    return;
                }
            }
            throw new SamlException(SamlExceptionStatus.NoSigningKey);
        }

        /// <summary>
        /// Passes no key and leaves key selection to SamlUtil.VerifySignature. The overloads below
        /// supply a key, certificate or key info to check against instead.
        /// </summary>
        public bool Validate()
        {
            return SamlUtil.VerifySignature(SignatureXmlElement, CreateSignedXml());
        }

        public bool Validate(AsymmetricAlgorithm signingKey)
        {
            return SamlUtil.VerifySignature(SignatureXmlElement, signingKey, CreateSignedXml());
        }

        public bool Validate(X509Certificate2 x509Certificate)
        {
            return SamlUtil.VerifySignature(SignatureXmlElement, x509Certificate, CreateSignedXml());
        }

        public bool Validate(KeyInfo keyInfo)
        {
            return SamlUtil.VerifySignature(SignatureXmlElement, keyInfo, CreateSignedXml());
        }

        public bool Validate(KeyInfoX509Data keyInfoX509Data)
        {
            return SamlUtil.VerifySignature(SignatureXmlElement, keyInfoX509Data, CreateSignedXml());
        }

    }
}
