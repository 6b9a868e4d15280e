#region

using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Xml;

using ComponentPro.Saml;

#endregion

namespace ComponentPro.Saml2
{
    /// <summary>
    /// Static helpers to sign and check SAML 2.0 messages, to tell requests from responses in a web
    /// request, and to read logout messages from it.
    /// </summary>
    public static class SamlMessageUtil
    {
        /// <summary>
        /// Default inclusive namespace prefixes used for exclusive canonicalization; "#default"
        /// stands for the default namespace.
        /// </summary>
        private const string DefaultInclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";

        /// <summary>
        /// Returns the message's ID attribute, trimmed of surrounding white space.
        /// </summary>
        private static string CheckId(XmlElement xmlElement)
        {
            var id = xmlElement.GetAttribute("ID").Trim();
            // GetAttribute gives an empty string when the attribute is absent, so a missing ID and
            // one of only white space both throw here.
            if (string.IsNullOrEmpty(id))
                throw new SamlException(SamlExceptionStatus.MissingSamlMessageId);

            return id;
        }

        /// <summary>
        /// Puts the computed signature into the message as a direct child, placed where the SAML
        /// 2.0 schema expects it: right after Issuer, or first when there is no Issuer.
        /// </summary>
        private static void InsertSignature(XmlElement xmlElement, XmlElement signatureXml)
        {
            // The signature element may come from another document, and InsertAfter and
            // PrependChild only accept nodes owned by this element's document, so it is imported
            // first.
            signatureXml =
                (XmlElement) xmlElement.OwnerDocument.ImportNode(signatureXml, true);

            // Matches by local name and namespace URI, so any prefix is found without a namespace
            // manager; "*" looks at direct children only.
            var issuer =
                (XmlElement)
                xmlElement.SelectSingleNode(string.Format("*[local-name(.) = '{0}' and namespace-uri(.) = '{1}']",
                                                          "Issuer",
                                                          "urn:oasis:names:tc:SAML:2.0:assertion"));
            if (issuer != null)
            {
                xmlElement.InsertAfter(signatureXml, issuer);
            }
            else
            {
                xmlElement.PrependChild(signatureXml);
            }
        }

        #region Signing

        /// <summary>
        /// See <see cref="SamlUtil.ComputeSignature"/>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="signingKey"></param>
        /// <param name="keyInfo"></param>
        /// <param name="inclusiveNamespacesPrefixList"></param>
        /// <param name="digestMethod"></param>
        /// <param name="signatureMethod"></param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfo keyInfo,
                                string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            // A null prefix list falls back to the default; an empty string is passed on as it is.
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = DefaultInclusiveNamespacesPrefixList;
            }

            // The ID is checked before signing, so a message without one throws before any
            // signature is computed.
            var signatureXml = SamlUtil.ComputeSignature(xmlElement, CheckId(xmlElement), signingKey, keyInfo,
                                                         new MessageSignedXml(xmlElement.OwnerDocument),
                                                         inclusiveNamespacesPrefixList, digestMethod, signatureMethod);

            // The signature is added only after it has been computed over the message.
            InsertSignature(xmlElement, signatureXml);
        }

        /// <summary>
        /// See <see cref="SamlUtil.ComputeSignature"/>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="signingKey"></param>
        /// <param name="keyInfo"></param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfo keyInfo)
        {
            // The short overloads pass the default prefix list and null digest and signature
            // methods, leaving those choices to ComputeSignature.
            Sign(xmlElement, signingKey, keyInfo,
                 DefaultInclusiveNamespacesPrefixList, null, null);
        }

        /// <summary>
        /// See <see cref="SamlUtil.ComputeSignature"/>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="signingKey"></param>
        /// <param name="keyInfoX509Data"></param>
        /// <param name="inclusiveNamespacesPrefixList"></param>
        /// <param name="digestMethod"></param>
        /// <param name="signatureMethod"></param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data,
                                string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = DefaultInclusiveNamespacesPrefixList;
            }

            var signatureXml = SamlUtil.ComputeSignature(xmlElement, CheckId(xmlElement), signingKey, keyInfoX509Data,
                                                         new MessageSignedXml(xmlElement.OwnerDocument),
                                                         inclusiveNamespacesPrefixList, digestMethod, signatureMethod);

            InsertSignature(xmlElement, signatureXml);
        }

        /// <summary>
        /// See <see cref="SamlUtil.ComputeSignature"/>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="signingKey"></param>
        /// <param name="keyInfoX509Data"></param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data)
        {
            Sign(xmlElement, signingKey, keyInfoX509Data,
                 DefaultInclusiveNamespacesPrefixList, null, null);
        }

        /// <summary>
        /// See <see cref="SamlUtil.ComputeSignature"/>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="signingKey"></param>
        /// <param name="x509Certificates"></param>
        /// <param name="inclusiveNamespacesPrefixList"></param>
        /// <param name="digestMethod"></param>
        /// <param name="signatureMethod"></param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey,
                                X509Certificate2Collection x509Certificates,
                                string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = DefaultInclusiveNamespacesPrefixList;
            }

            var signatureXml = SamlUtil.ComputeSignature(xmlElement, CheckId(xmlElement), signingKey,
                                                         x509Certificates, new MessageSignedXml(xmlElement.OwnerDocument),
                                                         inclusiveNamespacesPrefixList, digestMethod, signatureMethod);

            InsertSignature(xmlElement, signatureXml);
        }

        /// <summary>
        /// See <see cref="SamlUtil.ComputeSignature"/>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="signingKey"></param>
        /// <param name="x509Certificates"></param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey,
                                X509Certificate2Collection x509Certificates)
        {
            Sign(xmlElement, signingKey, x509Certificates,
                 DefaultInclusiveNamespacesPrefixList, null, null);
        }

        /// <summary>
        /// See <see cref="SamlUtil.ComputeSignature"/>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="signingKey"></param>
        /// <param name="x509Certificate"></param>
        /// <param name="inclusiveNamespacesPrefixList"></param>
        /// <param name="digestMethod"></param>
        /// <param name="signatureMethod"></param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate,
                                string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = DefaultInclusiveNamespacesPrefixList;
            }

            var signatureXml = SamlUtil.ComputeSignature(xmlElement, CheckId(xmlElement), signingKey,
                                                         x509Certificate, new MessageSignedXml(xmlElement.OwnerDocument),
                                                         inclusiveNamespacesPrefixList, digestMethod, signatureMethod);

            InsertSignature(xmlElement, signatureXml);
        }

        /// <summary>
        /// See <see cref="SamlUtil.ComputeSignature"/>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="signingKey"></param>
        /// <param name="x509Certificate"></param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate)
        {
            Sign(xmlElement, signingKey, x509Certificate,
                 DefaultInclusiveNamespacesPrefixList, null, null);
        }

        /// <summary>
        /// See <see cref="SamlUtil.ComputeSignature"/>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="signingKey"></param>
        /// <param name="inclusiveNamespacesPrefixList"></param>
        /// <param name="digestMethod"></param>
        /// <param name="signatureMethod"></param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey,
                                string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = DefaultInclusiveNamespacesPrefixList;
            }

            var signatureXml = SamlUtil.ComputeSignature(xmlElement, CheckId(xmlElement), signingKey,
                                                         new MessageSignedXml(xmlElement.OwnerDocument),
                                                         inclusiveNamespacesPrefixList, digestMethod, signatureMethod);

            InsertSignature(xmlElement, signatureXml);
        }

        /// <summary>
        /// See <see cref="SamlUtil.ComputeSignature"/>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="signingKey"></param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
        {
            Sign(xmlElement, signingKey, DefaultInclusiveNamespacesPrefixList, null, null);
        }

        #endregion

        #region Validation

        /// <summary>
        /// See <see cref="SamlUtil.ValidateSignature"/>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="keyInfo"></param>
        /// <returns></returns>
        public static bool Validate(XmlElement xmlElement, KeyInfo keyInfo)
        {
            // Each overload builds a new MessageSignedXml bound to the element's own document and
            // returns ComputeSignature's counterpart result unchanged.
            return SamlUtil.ValidateSignature(xmlElement, keyInfo, new MessageSignedXml(xmlElement.OwnerDocument));
        }

        /// <summary>
        /// See <see cref="SamlUtil.ValidateSignature"/>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="keyInfoX509Data"></param>
        /// <returns></returns>
        public static bool Validate(XmlElement xmlElement, KeyInfoX509Data keyInfoX509Data)
        {
            return SamlUtil.ValidateSignature(xmlElement, keyInfoX509Data, new MessageSignedXml(xmlElement.OwnerDocument));
        }

        /// <summary>
        /// See <see cref="SamlUtil.ValidateSignature"/>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="x509Certificate"></param>
        /// <returns></returns>
        public static bool Validate(XmlElement xmlElement, X509Certificate2 x509Certificate)
        {
            return SamlUtil.ValidateSignature(xmlElement, x509Certificate, new MessageSignedXml(xmlElement.OwnerDocument));
        }

        /// <summary>
        /// See <see cref="SamlUtil.ValidateSignature"/>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="signingKey"></param>
        /// <returns></returns>
        public static bool Validate(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
        {
            return SamlUtil.ValidateSignature(xmlElement, signingKey, new MessageSignedXml(xmlElement.OwnerDocument));
        }

        /// <summary>
        /// See <see cref="SamlUtil.ValidateSignature"/>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool Validate(XmlElement xmlElement)
        {
            return SamlUtil.ValidateSignature(xmlElement, new MessageSignedXml(xmlElement.OwnerDocument));
        }

        #endregion

        /// <summary>
        /// Checks if the HTTP request contains a SAML request message.
        /// </summary>
        /// <param name="request">the HTTP request</param>
        /// <returns><code>true</code> if the HTTP request contains SAML request either as a query parameter or a form parameter</returns>
        public static bool IsRequestMessage(HttpRequest request)
        {
            // The query string is checked before the form; a parameter that is present but empty
            // counts as absent.
            return !String.IsNullOrEmpty(request.QueryString["SAMLRequest"]) ||
                   !String.IsNullOrEmpty(request.Form["SAMLRequest"]);
        }

        /// <summary>
        /// Checks if the HTTP request contains a SAML response message.
        /// </summary>
        /// <param name="request">the HTTP request</param>
        /// <returns><code>true</code> if the HTTP request contains SAML response either as a query parameter or a form parameter</returns>
        public static bool IsResponseMessage(HttpRequest request)
        {
            return !String.IsNullOrEmpty(request.QueryString["SAMLResponse"]) ||
                   !String.IsNullOrEmpty(request.Form["SAMLResponse"]);
        }

        /// <summary>
        /// Checks if the HTTP request contains a SAML request message.
        /// </summary>
        /// <param name="request">the HTTP request</param>
        /// <returns><code>true</code> if the HTTP request contains SAML request either as a query parameter or a form parameter</returns>
        public static bool IsRequestMessage(HttpRequestBase request)
        {
            return !String.IsNullOrEmpty(request.QueryString["SAMLRequest"]) ||
                   !String.IsNullOrEmpty(request.Form["SAMLRequest"]);
        }

        /// <summary>
        /// Checks if the HTTP request contains a SAML response message.
        /// </summary>
        /// <param name="response">the HTTP request</param>
        /// <returns><code>true</code> if the HTTP request contains SAML response either as a query parameter or a form parameter</returns>
        public static bool IsResponseMessage(HttpRequestBase response)
        {
            return !String.IsNullOrEmpty(response.QueryString["SAMLResponse"]) ||
                   !String.IsNullOrEmpty(response.Form["SAMLResponse"]);
        }

        /// <summary>
        /// Creates a SAMl message from HTTP request if the HTTP request contains a SAML message either as a query parameter or a form parameter.
        /// </summary>
        /// <param name="request">HTTP request</param>
        /// <param name="logoutResponse">SAML logout response message</param>
        /// <param name="logoutRequest">SAML logout request message</param>
        /// <param name="key">private key for decrypting SAML assertions</param>
        public static void CreateLogoutMessage(HttpRequest request, out LogoutResponse logoutResponse, out LogoutRequest logoutRequest, AsymmetricAlgorithm key)
        {
            // Any request without a non-empty SAMLRequest is read as a logout response, including
            // one that carries neither parameter. Exactly one out value is set by this method and
            // the other is always null.
            if( IsRequestMessage(request) )
            {
                logoutRequest = LogoutRequest.CreateFromHttpRequest(request, key);
                logoutResponse = null;
            }
            else
            {
                logoutResponse = LogoutResponse.CreateFromHttpRequest(request, key);
                logoutRequest = null;
            }
        }

        /// <summary>
        /// Creates a SAMl message from HTTP request if the HTTP request contains a SAML message either as a query parameter or a form parameter. 
        /// </summary>
        /// <param name="request">HTTP request</param>
        /// <param name="logoutResponse">SAML logout response message</param>
        /// <param name="logoutRequest">SAML logout request message</param>
        public static void CreateLogoutMessage(HttpRequest request, out LogoutResponse logoutResponse, out LogoutRequest logoutRequest)
        {
            // No key is passed, so encrypted assertions are not decrypted here.
            CreateLogoutMessage(request, out logoutResponse, out logoutRequest, null);
        }

        /// <summary>
        /// Creates a SAMl message from HTTP request if the HTTP request contains a SAML message either as a query parameter or a form parameter.
        /// </summary>
        /// <param name="request">HTTP request</param>
        /// <param name="logoutResponse">SAML logout response message</param>
        /// <param name="logoutRequest">SAML logout request message</param>
        /// <param name="key">private key for decrypting SAML assertions</param>
        public static void CreateLogoutMessage(HttpRequestBase request, out LogoutResponse logoutResponse, out LogoutRequest logoutRequest, AsymmetricAlgorithm key)
        {
            if (IsRequestMessage(request))
            {
                logoutRequest = LogoutRequest.CreateFromHttpRequestBase(request, key);
                logoutResponse = null;
            }
            else
            {
                logoutResponse = LogoutResponse.CreateFromHttpRequestBase(request, key);
                logoutRequest = null;
            }
        }

        /// <summary>
        /// Creates a SAMl message from HTTP request if the HTTP request contains a SAML message either as a query parameter or a form parameter.
        /// </summary>
        /// <param name="request">HTTP request</param>
        /// <param name="logoutResponse">SAML logout response message</param>
        /// <param name="logoutRequest">SAML logout request message</param>
        public static void CreateLogoutMessage(HttpRequestBase request, out LogoutResponse logoutResponse, out LogoutRequest logoutRequest)
        {
            CreateLogoutMessage(request, out logoutResponse, out logoutRequest, null);
        }
    }
}
