using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Web;
using System.Xml;

namespace ComponentPro.Saml
{
    /// <summary>
    /// The helpers the SAML classes call under this name: XML signatures over a referenced ID (enveloped, exclusive
    /// c14n with an inclusive prefix list), and thin ways into <see cref="Util"/> for encryption, base64, dates, query
    /// strings, forms and redirects.
    /// </summary>
    internal static class SamlUtil
    {
        internal const string DsNamespace = "http://www.w3.org/2000/09/xmldsig#";
        internal const string RsaSha256 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        internal const string Sha256 = "http://www.w3.org/2001/04/xmlenc#sha256";

        #region signatures

        internal static XmlElement ComputeSignature(XmlElement xmlElement, string id, AsymmetricAlgorithm signingKey,
            SignedXml signedXml, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            return ComputeSignature(xmlElement, id, signingKey, (KeyInfo)null, signedXml, inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }

        internal static XmlElement ComputeSignature(XmlElement xmlElement, string id, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate,
            SignedXml signedXml, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            return ComputeSignature(xmlElement, id, signingKey, new KeyInfoX509Data(x509Certificate), signedXml, inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }

        internal static XmlElement ComputeSignature(XmlElement xmlElement, string id, AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates,
            SignedXml signedXml, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            KeyInfoX509Data data = new KeyInfoX509Data();
            foreach (X509Certificate2 certificate in x509Certificates)
                data.AddCertificate(certificate);
            return ComputeSignature(xmlElement, id, signingKey, data, signedXml, inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }

        internal static XmlElement ComputeSignature(XmlElement xmlElement, string id, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data,
            SignedXml signedXml, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(keyInfoX509Data);
            return ComputeSignature(xmlElement, id, signingKey, keyInfo, signedXml, inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }

        /// <summary>
        /// Signs the element whose ID is <paramref name="id"/> in the signed XML's document and returns the Signature
        /// element; the caller places it.
        /// </summary>
        internal static XmlElement ComputeSignature(XmlElement xmlElement, string id, AsymmetricAlgorithm signingKey, KeyInfo keyInfo,
            SignedXml signedXml, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            if (signingKey == null)
                throw new ArgumentNullException("signingKey");

            signedXml.SigningKey = signingKey;
            if (keyInfo != null)
                signedXml.KeyInfo = keyInfo;
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            if (signatureMethod != null)
                signedXml.SignedInfo.SignatureMethod = signatureMethod;
            else if (signingKey is RSA)
                signedXml.SignedInfo.SignatureMethod = RsaSha256;

            Reference reference = new Reference("#" + id);
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform(inclusiveNamespacesPrefixList));
            reference.DigestMethod = digestMethod ?? Sha256;
            signedXml.AddReference(reference);

            try
            {
                signedXml.ComputeSignature();
            }
            catch (CryptographicException e)
            {
                throw new SamlException(e, SamlExceptionStatus.InternalError);
            }

            PrefixSignedXml prefixSignedXml = signedXml as PrefixSignedXml;
            if (prefixSignedXml != null && !string.IsNullOrEmpty(prefixSignedXml.SignaturePrefix))
                return PrefixSignature(signedXml.GetXml(), prefixSignedXml.SignaturePrefix, signingKey);
            return signedXml.GetXml();
        }

        /// <summary>
        /// Writes the signature with a namespace prefix on its elements (e.g. ds:Signature). The prefix enters the
        /// canonical SignedInfo, so its signature value is computed again over the prefixed form.
        /// </summary>
        private static XmlElement PrefixSignature(XmlElement signature, string prefix, AsymmetricAlgorithm signingKey)
        {
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            XmlElement prefixed = (XmlElement)document.AppendChild(Prefix(document, signature, prefix));

            XmlElement signedInfo = (XmlElement)prefixed.GetElementsByTagName("SignedInfo", DsNamespace)[0];
            XmlElement signatureMethod = (XmlElement)signedInfo.GetElementsByTagName("SignatureMethod", DsNamespace)[0];
            SignatureDescription description = (SignatureDescription)CryptoConfig.CreateFromName(signatureMethod.GetAttribute("Algorithm"));
            XmlDocument signedInfoDocument = new XmlDocument();
            signedInfoDocument.PreserveWhitespace = true;
            signedInfoDocument.AppendChild(signedInfoDocument.ImportNode(signedInfo, true));
            XmlDsigExcC14NTransform c14n = new XmlDsigExcC14NTransform();
            c14n.LoadInput(signedInfoDocument);
            HashAlgorithm hash = description.CreateDigest();
            byte[] digest = c14n.GetDigestedOutput(hash);
            byte[] value = description.CreateFormatter(signingKey).CreateSignature(hash);

            XmlElement signatureValue = (XmlElement)prefixed.GetElementsByTagName("SignatureValue", DsNamespace)[0];
            signatureValue.InnerText = Convert.ToBase64String(value);
            return prefixed;
        }

        private static XmlNode Prefix(XmlDocument document, XmlNode node, string prefix)
        {
            XmlElement element = node as XmlElement;
            if (element == null)
                return document.ImportNode(node, true);
            XmlElement copy = element.NamespaceURI == DsNamespace
                ? document.CreateElement(prefix, element.LocalName, DsNamespace)
                : document.CreateElement(element.Prefix, element.LocalName, element.NamespaceURI);
            foreach (XmlAttribute attribute in element.Attributes)
            {
                if (attribute.Name != "xmlns")
                    copy.Attributes.Append((XmlAttribute)document.ImportNode(attribute, true));
            }
            foreach (XmlNode child in element.ChildNodes)
                copy.AppendChild(Prefix(document, child, prefix));
            return copy;
        }

        private static XmlElement GetSignatureElement(XmlElement xmlElement)
        {
            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child != null && child.LocalName == "Signature" && child.NamespaceURI == DsNamespace)
                    return child;
            }
            return null;
        }

        internal static bool IsSigned(XmlElement xmlElement)
        {
            return GetSignatureElement(xmlElement) != null;
        }

        /// <summary>
        /// Copies a signed element into a document of its own, with the namespaces in scope, so that its signature can
        /// be checked apart from the message around it.
        /// </summary>
        internal static XmlElement PrepareForSignatureValidation(XmlElement xmlElement)
        {
            return Util.CreateCopyOfXmlElement(xmlElement);
        }

        private static SignedXml LoadSignature(XmlElement xmlElement, SignedXml signedXml)
        {
            XmlElement signature = GetSignatureElement(xmlElement);
            if (signature == null)
                throw new SamlException(SamlExceptionStatus.SamlObjectIsNotSigned);
            return Load(signature, signedXml);
        }

        /// <summary>
        /// Loads a signature to check. A signature that stands in a signed element is checked over a copy of that
        /// element in a document of its own (with the namespaces in scope), as the enveloped-signature transform of
        /// some runtimes removes the wrong Signature where a document holds several (a signed assertion in a signed
        /// response).
        /// </summary>
        private static SignedXml Load(XmlElement signature, SignedXml signedXml)
        {
            XmlElement signed = signature.ParentNode as XmlElement;
            if (signed != null)
            {
                signed = PrepareForSignatureValidation(signed);
                signedXml = new SignedXmlWithIdResolver(signed.OwnerDocument);
                signature = GetSignatureElement(signed);
            }
            signedXml.LoadXml(signature);
            return signedXml;
        }

        internal static bool ValidateSignature(XmlElement xmlElement, SignedXml signedXml)
        {
            return CheckSignature(LoadSignature(xmlElement, signedXml), null);
        }

        internal static bool ValidateSignature(XmlElement xmlElement, AsymmetricAlgorithm signingKey, SignedXml signedXml)
        {
            return CheckSignature(LoadSignature(xmlElement, signedXml), signingKey);
        }

        internal static bool ValidateSignature(XmlElement xmlElement, X509Certificate2 x509Certificate, SignedXml signedXml)
        {
            return CheckSignature(LoadSignature(xmlElement, signedXml), x509Certificate.PublicKey.Key);
        }

        internal static bool ValidateSignature(XmlElement xmlElement, KeyInfo keyInfo, SignedXml signedXml)
        {
            return CheckSignature(LoadSignature(xmlElement, signedXml), GetKey(keyInfo));
        }

        internal static bool ValidateSignature(XmlElement xmlElement, KeyInfoX509Data keyInfoX509Data, SignedXml signedXml)
        {
            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(keyInfoX509Data);
            return ValidateSignature(xmlElement, keyInfo, signedXml);
        }

        internal static bool VerifySignature(XmlElement signatureElement, SignedXml signedXml)
        {
            if (signatureElement == null)
                throw new SamlException(SamlExceptionStatus.SamlObjectIsNotSigned);
            return CheckSignature(Load(signatureElement, signedXml), null);
        }

        internal static bool VerifySignature(XmlElement signatureElement, AsymmetricAlgorithm signingKey, SignedXml signedXml)
        {
            if (signatureElement == null)
                throw new SamlException(SamlExceptionStatus.SamlObjectIsNotSigned);
            return CheckSignature(Load(signatureElement, signedXml), signingKey);
        }

        internal static bool VerifySignature(XmlElement signatureElement, X509Certificate2 x509Certificate, SignedXml signedXml)
        {
            return VerifySignature(signatureElement, x509Certificate.PublicKey.Key, signedXml);
        }

        internal static bool VerifySignature(XmlElement signatureElement, KeyInfo keyInfo, SignedXml signedXml)
        {
            return VerifySignature(signatureElement, GetKey(keyInfo), signedXml);
        }

        internal static bool VerifySignature(XmlElement signatureElement, KeyInfoX509Data keyInfoX509Data, SignedXml signedXml)
        {
            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(keyInfoX509Data);
            return VerifySignature(signatureElement, keyInfo, signedXml);
        }

        /// <summary>
        /// The public key a KeyInfo carries: the first X.509 certificate, RSA or DSA key value.
        /// </summary>
        private static AsymmetricAlgorithm GetKey(KeyInfo keyInfo)
        {
            foreach (object clause in keyInfo)
            {
                KeyInfoX509Data x509Data = clause as KeyInfoX509Data;
                if (x509Data != null && x509Data.Certificates != null && x509Data.Certificates.Count > 0)
                    return new X509Certificate2((X509Certificate)x509Data.Certificates[0]).PublicKey.Key;
                if (clause is RSAKeyValue)
                    return ((RSAKeyValue)clause).Key;
                if (clause is DSAKeyValue)
                    return ((DSAKeyValue)clause).Key;
            }
            throw new SamlException(SamlExceptionStatus.NoSigningKey);
        }

        private static bool CheckSignature(SignedXml signedXml, AsymmetricAlgorithm key)
        {
            try
            {
                return key == null ? signedXml.CheckSignature() : signedXml.CheckSignature(key);
            }
            catch (CryptographicException e)
            {
                Diagnostics.SamlTrace.Log(Diagnostics.LogLevel.Error, "Signature check failed: {0}", e.Message);
                return false;
            }
        }

        #endregion

        #region encryption

        internal static XmlElement Encrypt(XmlElement xmlElement, AsymmetricAlgorithm keyEncryptingKey,
            EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
        {
            return Util.EncryptXml(xmlElement, keyEncryptingKey, keyEncryptionMethod, dataEncryptionMethod, keyInfo);
        }

        internal static XmlElement Encrypt(XmlElement xmlElement, X509Certificate2 x509Certificate,
            EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            return Util.EncryptXml(xmlElement, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
        }

        internal static XmlElement Decrypt(XmlElement xmlElement, XmlNodeList encryptedKeys, AsymmetricAlgorithm keyDecryptingKey,
            EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            return Util.DecryptXml(xmlElement, encryptedKeys, keyDecryptingKey, keyEncryptionMethod, dataEncryptionMethod);
        }

        internal static XmlElement Decrypt(XmlElement xmlElement, XmlNodeList encryptedKeys, X509Certificate2 x509Certificate,
            EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            return Util.DecryptXml(xmlElement, encryptedKeys, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
        }

        internal static XmlElement Decrypt(XmlElement xmlElement, EncryptedKey encryptedKey, AsymmetricAlgorithm keyDecryptingKey,
            EncryptionMethod dataEncryptionMethod)
        {
            return Util.DecryptXml(xmlElement, encryptedKey, keyDecryptingKey, dataEncryptionMethod);
        }

        #endregion

        #region values

        internal static XmlElement FromBase64String(string base64String)
        {
            return Util.FromBase64String(base64String);
        }

        internal static string ToDateTimeString(DateTime dateTime)
        {
            return Util.ToString(dateTime);
        }

        internal static DateTime ToDateTime(string value, string name)
        {
            return Util.ToDateTime(value);
        }

        internal static bool ToBoolean(string value, string name)
        {
            return Util.ToBoolean(value);
        }

        /// <summary>An xs:boolean as its XML text.</summary>
        internal static string ToXmlBoolean(bool value)
        {
            return XmlConvert.ToString(value);
        }

        internal static string GetOptionalAttributeString(XmlElement xmlElement, string name)
        {
            return xmlElement.HasAttribute(name) ? xmlElement.GetAttribute(name) : null;
        }

        internal static XmlDocument CreateNewXmlDocument()
        {
            return Util.CreateXmlDocument();
        }

        internal static string EscapeXmlText(string s)
        {
            return Util.HtmlEncode(s);
        }

        internal static string EncodeHtmlAttribute(string s)
        {
            return Util.HtmlEncode(s);
        }

        /// <summary>
        /// Reads a message sent by the HTTP-Redirect binding: base64, then raw deflate.
        /// </summary>
        internal static XmlDocument DecodeXmlDocument(string encodedMessage)
        {
            byte[] data = Convert.FromBase64String(encodedMessage);
            using (DeflateStream deflate = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(deflate, Encoding.UTF8))
            {
                return Util.ToXmlDocument(reader.ReadToEnd());
            }
        }

        #endregion

        #region query strings, forms and redirects

        internal static NameValueCollection ParseQueryString(string url)
        {
            return Util.ParseQueryString(url);
        }

        internal static NameValueCollection ParseQueryString(string url, bool urlDecode)
        {
            return Util.ParseQueryString(url, urlDecode);
        }

        internal static string GenerateQueryString(NameValueCollection parameters)
        {
            return Util.ToString(parameters);
        }

        internal static string GenerateQueryString(NameValueCollection parameters, bool urlEncode)
        {
            return Util.ToString(parameters, urlEncode);
        }

        internal static string GenerateRedirectURL(string baseUrl, string queryString)
        {
            return baseUrl + (baseUrl.IndexOf('?') >= 0 ? "&" : "?") + queryString;
        }

        internal static string GenerateRedirectURL(string baseUrl, NameValueCollection parameters)
        {
            return Util.AppendQueryString(baseUrl, parameters);
        }

        internal static string GetUrl(string baseUrl, NameValueCollection parameters)
        {
            return Util.AppendQueryString(baseUrl, parameters);
        }

        internal static string AddParametersToURI(string url, NameValueCollection parameters)
        {
            return Util.AppendQueryString(url, parameters);
        }

        internal static string GetQueryStringParameter(HttpRequest httpRequest, string name)
        {
            return Util.GetQueryStringValue(httpRequest, name);
        }

        internal static string GetQueryStringParameter(HttpRequestBase httpRequest, string name)
        {
            return Util.GetQueryStringValue(httpRequest, name);
        }

        internal static string GetFormParameter(HttpRequest httpRequest, string name)
        {
            return Util.GetFormValue(httpRequest, name);
        }

        internal static string GetFormParameter(HttpRequestBase httpRequest, string name)
        {
            return Util.GetFormValue(httpRequest, name);
        }

        internal static string GetFormVariable(HttpRequest httpRequest, string name)
        {
            return Util.GetFormValue(httpRequest, name);
        }

        internal static string GetFormVariable(HttpRequestBase httpRequest, string name)
        {
            return Util.GetFormValue(httpRequest, name);
        }

        internal static string GetStringFromFormVariable(HttpRequest httpRequest, string name)
        {
            return Util.GetFormValue(httpRequest, name);
        }

        internal static string GetStringFromFormVariable(HttpRequestBase httpRequest, string name)
        {
            return Util.GetFormValue(httpRequest, name);
        }

        /// <summary>A parameter from the query string, else from the form.</summary>
        internal static string GetHttpRequestParameterValue(HttpRequest httpRequest, string name)
        {
            return Util.GetQueryStringValue(httpRequest, name) ?? Util.GetFormValue(httpRequest, name);
        }

        internal static string GetHttpRequestParameterValue(HttpRequestBase httpRequest, string name)
        {
            return Util.GetQueryStringValue(httpRequest, name) ?? Util.GetFormValue(httpRequest, name);
        }

        internal static string GetRequestParameterValue(HttpRequest httpRequest, string name)
        {
            return GetHttpRequestParameterValue(httpRequest, name);
        }

        internal static string GetRequestParameterValue(HttpRequestBase httpRequest, string name)
        {
            return GetHttpRequestParameterValue(httpRequest, name);
        }

        internal static void Redirect(HttpResponse httpResponse, string url)
        {
            httpResponse.Redirect(url, false);
        }

        internal static void Redirect(HttpResponseBase httpResponse, string url)
        {
            httpResponse.Redirect(url, false);
        }

        internal static void Redirect(HttpResponse httpResponse, string url, NameValueCollection parameters)
        {
            Util.Redirect(httpResponse, url, parameters);
        }

        internal static void Redirect(HttpResponseBase httpResponse, string url, NameValueCollection parameters)
        {
            Util.Redirect(httpResponse, url, parameters);
        }

        internal static void RedirectUser(HttpResponse httpResponse, string url, NameValueCollection parameters)
        {
            RedirectUser(httpResponse, url, parameters, false);
        }

        internal static void RedirectUser(HttpResponseBase httpResponse, string url, NameValueCollection parameters)
        {
            RedirectUser(httpResponse, url, parameters, false);
        }

        internal static void RedirectUser(HttpResponse httpResponse, string url, NameValueCollection parameters, bool endResponse)
        {
            httpResponse.Redirect(Util.AppendQueryString(url, parameters), endResponse);
        }

        internal static void RedirectUser(HttpResponseBase httpResponse, string url, NameValueCollection parameters, bool endResponse)
        {
            httpResponse.Redirect(Util.AppendQueryString(url, parameters), endResponse);
        }

        #endregion
    }
}
