using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;
using Microsoft.AspNetCore.Http;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// Provides message-related functionality.
    /// </summary>
    public static class SamlMessageUtil
    {
        /// <summary>
        /// The ID is trimmed before checking, so an attribute made only of spaces counts as
        /// missing. The returned, trimmed ID is the reference that gets signed, so it must match
        /// the attribute once whitespace is removed.
        /// </summary>
        private static string GetNonBlankIDAttribute(XmlElement messageElement)
        {
            string id = messageElement.GetAttribute("ID").Trim();
            if (string.IsNullOrEmpty(id))
            {
                throw new SamlException(SamlExceptionStatus.MissingSamlMessageId);
            }
            return id;
        }

        /// <summary>
        /// The signature comes back in another document, so it must be imported first. Inserting a
        /// node from a foreign document throws ArgumentException.
        /// </summary>
        private static void AppendSignatureElement(XmlElement parentElement, XmlElement signatureElement)
        {
            // Import the signature element to the document owning the message
            signatureElement = (XmlElement)parentElement.OwnerDocument.ImportNode(signatureElement, true);

            // Prepend the signature after the Issuer element
            XmlElement issuerElement = (XmlElement)parentElement.SelectSingleNode(
                "*[local-name(.) = 'Issuer' and namespace-uri(.) = 'urn:oasis:names:tc:SAML:2.0:assertion']");
            // SAML 2.0 schemas place ds:Signature right after saml:Issuer, or first when there is
            // no Issuer. Placing it anywhere else breaks schema validation at the receiver.
            if (issuerElement != null)
                parentElement.InsertAfter(signatureElement, issuerElement);
            else
                parentElement.PrependChild(signatureElement);
        }

        /// <summary>
        /// Digitally signs the SAML message with an asymmetric key and appends the signature to the message.
        /// </summary>
        /// <param name="xmlElement">The SAML message element to sign.</param>
        /// <param name="signingKey">The signing key.</param>
        /// <param name="keyInfo">The key info structure to include in the signature.</param>
        /// <param name="inclusiveNamespacesPrefixList">Namespaces, which are considered as inclusive on signing.</param>
        /// <param name="digestMethod">The digest algorithm to use.</param>
        /// <param name="signatureMethod">The signature algorithm to use.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey,
            KeyInfo keyInfo, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            // Null means the default inclusive prefixes are used. An empty string passes through
            // as an explicit empty list.
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
            }

            // The signature is computed before it is inserted. Inserting it first would change the
            // content the enveloped reference digests.
            XmlElement signatureElement = SamlUtil.ComputeSignature(
                xmlElement,
                GetNonBlankIDAttribute(xmlElement),
                signingKey,
                keyInfo,
                new SamlSignedXml(xmlElement.OwnerDocument),
                inclusiveNamespacesPrefixList,
                digestMethod,
                signatureMethod);

            AppendSignatureElement(xmlElement, signatureElement);
        }

        /// <summary>
        /// Digitally signs the SAML message with an asymmetric key and appends the signature to the message.
        /// </summary>
        /// <param name="xmlElement">The SAML message element to sign.</param>
        /// <param name="signingKey">The signing key.</param>
        /// <param name="keyInfo">The key info structure to include in the signature.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfo keyInfo)
        {
            // Passing null for digest and signature method leaves the algorithm choice to
            // ComputeSignature.
            Sign(xmlElement, signingKey, keyInfo, "#default samlp saml ds xs xsi", null, null);
        }

        /// <summary>
        /// Digitally signs the SAML message with an asymmetric key and appends the signature to the message.
        /// </summary>
        /// <param name="xmlElement">The SAML message element to sign.</param>
        /// <param name="signingKey">The signing key.</param>
        /// <param name="keyInfoX509Data">The X509 certificate data to include in the signature.</param>
        /// <param name="inclusiveNamespacesPrefixList">Namespaces, which are considered as inclusive on signing.</param>
        /// <param name="digestMethod">The digest algorithm to use.</param>
        /// <param name="signatureMethod">The signature algorithm to use.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data,
            string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
            }

            XmlElement signatureElement = SamlUtil.ComputeSignature(
                xmlElement,
                GetNonBlankIDAttribute(xmlElement),
                signingKey,
                keyInfoX509Data,
                new SamlSignedXml(xmlElement.OwnerDocument),
                inclusiveNamespacesPrefixList,
                digestMethod,
                signatureMethod);

            AppendSignatureElement(xmlElement, signatureElement);
        }

        /// <summary>
        /// Digitally signs the SAML message with an asymmetric key and appends the signature to the message.
        /// </summary>
        /// <param name="xmlElement">The SAML message element to sign.</param>
        /// <param name="signingKey">The signing key.</param>
        /// <param name="keyInfoX509Data">The X509 certificate data to include in the signature.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data)
        {
            Sign(xmlElement, signingKey, keyInfoX509Data, "#default samlp saml ds xs xsi", null, null);
        }

        /// <summary>
        /// Digitally signs the SAML message with an asymmetric key and appends the signature to the message.
        /// </summary>
        /// <param name="xmlElement">The SAML message element to sign.</param>
        /// <param name="signingKey">The signing key.</param>
        /// <param name="x509Certificates">The X509 certificates to include in the signature.</param>
        /// <param name="inclusiveNamespacesPrefixList">Namespaces, which are considered as inclusive on signing.</param>
        /// <param name="digestMethod">The digest algorithm to use.</param>
        /// <param name="signatureMethod">The signature algorithm to use.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates,
            string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
            }

            XmlElement signatureElement = SamlUtil.ComputeSignature(
                xmlElement,
                GetNonBlankIDAttribute(xmlElement),
                signingKey,
                x509Certificates,
                new SamlSignedXml(xmlElement.OwnerDocument),
                inclusiveNamespacesPrefixList,
                digestMethod,
                signatureMethod);

            AppendSignatureElement(xmlElement, signatureElement);
        }

        /// <summary>
        /// Digitally signs the SAML message with an asymmetric key and appends the signature to the message.
        /// </summary>
        /// <param name="xmlElement">The SAML message element to sign.</param>
        /// <param name="signingKey">The signing key.</param>
        /// <param name="x509Certificates">The X509 certificates to include in the signature.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates)
        {
            Sign(xmlElement, signingKey, x509Certificates, "#default samlp saml ds xs xsi", null, null);
        }

        /// <summary>
        /// Digitally signs the SAML message with an asymmetric key and appends the signature to the message.
        /// </summary>
        /// <param name="xmlElement">The SAML message element to sign.</param>
        /// <param name="signingKey">The signing key.</param>
        /// <param name="x509Certificate">The X509 certificate to include in the signature.</param>
        /// <param name="inclusiveNamespacesPrefixList">Namespaces, which are considered as inclusive on signing.</param>
        /// <param name="digestMethod">The digest algorithm to use.</param>
        /// <param name="signatureMethod">The signature algorithm to use.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate,
            string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
            }

            XmlElement signatureElement = SamlUtil.ComputeSignature(
                xmlElement,
                GetNonBlankIDAttribute(xmlElement),
                signingKey,
                x509Certificate,
                new SamlSignedXml(xmlElement.OwnerDocument),
                inclusiveNamespacesPrefixList,
                digestMethod,
                signatureMethod);

            AppendSignatureElement(xmlElement, signatureElement);
        }

        /// <summary>
        /// Digitally signs the SAML message with an asymmetric key and appends the signature to the message.
        /// </summary>
        /// <param name="xmlElement">The SAML message element to sign.</param>
        /// <param name="signingKey">The signing key.</param>
        /// <param name="x509Certificate">The X509 certificate to include in the signature.</param>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate)
        {
            Sign(xmlElement, signingKey, x509Certificate, "#default samlp saml ds xs xsi", null, null);
        }

        /// <summary>
        /// Digitally signs the SAML message with an asymmetric key and appends the signature to the message.
        /// </summary>
        /// <param name="xmlElement">The SAML message element to sign.</param>
        /// <param name="signingKey">The signing key.</param>
        /// <param name="inclusiveNamespacesPrefixList">Namespaces, which are considered as inclusive on signing.</param>
        /// <param name="digestMethod">The digest algorithm to use.</param>
        /// <param name="signatureMethod">The signature algorithm to use.</param>
        /// <remarks>
        /// The implementation looks up a certificate for <paramref name="signingKey"/> in the key store, if not it
        /// returns the signature without <see cref="KeyInfo"/>.
        /// </remarks>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, string inclusiveNamespacesPrefixList,
            string digestMethod, string signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
            }

            // This overload passes no key info. ComputeSignature finds the certificate itself, or
            // omits KeyInfo when none is found.
            XmlElement signatureElement = SamlUtil.ComputeSignature(
                xmlElement,
                GetNonBlankIDAttribute(xmlElement),
                signingKey,
                new SamlSignedXml(xmlElement.OwnerDocument),
                inclusiveNamespacesPrefixList,
                digestMethod,
                signatureMethod);

            AppendSignatureElement(xmlElement, signatureElement);
        }

        /// <summary>
        /// Digitally signs the SAML message with an asymmetric key and appends the signature to the message.
        /// </summary>
        /// <param name="xmlElement">The SAML message element to sign.</param>
        /// <param name="signingKey">The signing key.</param>
        /// <remarks>
        /// The implementation looks up a certificate for <paramref name="signingKey"/> in the key store, if not it
        /// returns the signature without <see cref="KeyInfo"/>.
        /// </remarks>
        public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
        {
            Sign(xmlElement, signingKey, "#default samlp saml ds xs xsi", null, null);
        }

        /// <summary>
        /// Validates the SAML message signature with an asymmetric key using the specified key info structure. The
        /// element with the specified ID must be signed in order for the validation to pass.
        /// </summary>
        /// <param name="xmlElement">The SAML message element to sign.</param>
        /// <param name="keyInfo">The key info structure to include in the signature.</param>
        /// <returns><code>true</code> when signature verification passes, <code>false</code> otherwise.</returns>
        public static bool Validate(XmlElement xmlElement, KeyInfo keyInfo)
        {
            // Each call builds a new SamlSignedXml over the message's owner document, so no
            // signature state carries over between validations.
            return SamlUtil.ValidateSignature(xmlElement, keyInfo, new SamlSignedXml(xmlElement.OwnerDocument));
        }

        /// <summary>
        /// Validates the SAML message signature with an asymmetric key using the specified X509 data structure. The
        /// element with the specified ID must be signed in order for the validation to pass.
        /// </summary>
        /// <param name="xmlElement">The SAML message element to sign.</param>
        /// <param name="keyInfoX509Data">The X509 certificate data to include in the signature.</param>
        /// <returns><code>true</code> when signature verification passes, <code>false</code> otherwise.</returns>
        public static bool Validate(XmlElement xmlElement, KeyInfoX509Data keyInfoX509Data)
        {
            return SamlUtil.ValidateSignature(xmlElement, keyInfoX509Data, new SamlSignedXml(xmlElement.OwnerDocument));
        }

        /// <summary>
        /// Validates the SAML message signature with an asymmetric key using the specified X509 certificate. The
        /// element with the specified ID must be signed in order for the validation to pass.
        /// </summary>
        /// <param name="xmlElement">The SAML message element to sign.</param>
        /// <param name="x509Certificate">The X509 certificate to include in the signature.</param>
        /// <returns><code>true</code> when signature verification passes, <code>false</code> otherwise.</returns>
        public static bool Validate(XmlElement xmlElement, X509Certificate2 x509Certificate)
        {
            return SamlUtil.ValidateSignature(xmlElement, x509Certificate, new SamlSignedXml(xmlElement.OwnerDocument));
        }

        /// <summary>
        /// Validates the SAML message signature with an asymmetric key. The element with the specified ID must be
        /// signed in order for the validation to pass.
        /// </summary>
        /// <param name="xmlElement">The SAML message xml element to validate.</param>
        /// <param name="signingKey">The signing key to use.</param>
        /// <returns><code>true</code> when signature verification passes, <code>false</code> otherwise.</returns>
        public static bool Validate(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
        {
            return SamlUtil.ValidateSignature(xmlElement, signingKey, new SamlSignedXml(xmlElement.OwnerDocument));
        }

        /// <summary>
        /// Validates the SAML message signature using the the key info structure specified within the signature 
        /// itself. The element with the specified ID must be signed in order for the validation to pass. The assertion
        /// is trusted if there is an appropriate certificate for the signature in the trusted people certificate
        /// store. If the message has not an appreciate signature, the validation always fails.
        /// </summary>
        /// <param name="xmlElement">The SAML message xml element to validate.</param>
        /// <returns><code>true</code> when signature verification passes, <code>false</code> otherwise.</returns>
        public static bool Validate(XmlElement xmlElement)
        {
            // With no key supplied, the key comes from the signature's own KeyInfo. A message
            // without a usable signature returns false.
            return SamlUtil.ValidateSignature(xmlElement, new SamlSignedXml(xmlElement.OwnerDocument));
        }

        /// <summary>
        /// Determines if the HTTP request is a SAML request.
        /// </summary>
        /// <param name="request">The HTTP request to check.</param>
        public static bool IsRequestMessage(HttpRequest request)
        {
            // Redirect binding carries messages in the query string on GET. Every other method is
            // assumed to carry a form body.
            switch (request.Method)
            {
                case "GET":
                    return !string.IsNullOrEmpty(request.Query["SAMLRequest"]);
                default:
                    // Reading Form on a request that has no form content type throws
                    // InvalidOperationException, so a non-GET without a form body fails here
                    // instead of returning false.
                    return !string.IsNullOrEmpty(request.Form["SAMLRequest"]);
            }
        }

        /// <summary>
        /// Determines if the HTTP request is a SAML response.
        /// </summary>
        /// <param name="request">The HTTP request to check.</param>
        public static bool IsResponseMessage(HttpRequest request)
        {
            switch (request.Method)
            {
                case "GET":
                    return !string.IsNullOrEmpty(request.Query["SAMLResponse"]);
                default:
                    return !string.IsNullOrEmpty(request.Form["SAMLResponse"]);
            }
        }

        /// <summary>
        /// Creates a <see cref="LogoutResponse"/> object.
        /// </summary>
        /// <param name="request">The request to get values from when creating the LogoutResponse.</param>
        /// <param name="logoutResponse">The created logout response if request was a response message, <code>null</code> otherwise.</param>
        /// <param name="logoutRequest">The created logout request if request was a request message, <code>null</code> otherwise</param>
        /// <param name="key">The decryption key to use.</param>
        public static void CreateLogoutMessage(HttpRequest request, out LogoutResponse logoutResponse, out LogoutRequest logoutRequest, AsymmetricAlgorithm key)
        {
            // Anything that is not a request is treated as a response, including a request that
            // carries neither parameter. LogoutResponse then reports the missing message.
            if (IsRequestMessage(request))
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
        /// Creates a <see cref="LogoutResponse"/> object.
        /// </summary>
        /// <param name="request">The request to get values from when creating the LogoutResponse.</param>
        /// <param name="logoutResponse">The created logout response if request was a response message, <code>null</code> otherwise.</param>
        /// <param name="logoutRequest">The created logout request if request was a request message, <code>null</code> otherwise</param>
        public static void CreateLogoutMessage(HttpRequest request, out LogoutResponse logoutResponse, out LogoutRequest logoutRequest)
        {
            // A null key is passed through for when the message holds nothing encrypted that needs
            // decrypting.
            CreateLogoutMessage(request, out logoutResponse, out logoutRequest, null);
        }
    }
}
