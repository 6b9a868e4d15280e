using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Specialized;
using System.IO.Compression;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// This class implements a part of the HTTP redirect binding in the SAML 2.0 (http://saml.xml.org/saml-specifications) specification.
    /// </summary>
    public static class RedirectUtil
    {
        private static string EncodeSamlMessage(XmlElement samlMessage)
        {
            string xml = samlMessage.OuterXml;
            SamlTrace.Log(LogLevel.Verbose, "Encoding SAML XML message: {0}", xml);

            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(xml);

                using (var ms = new MemoryStream())
                {
                    // compression using deflate without header
                    var deflateStream = new DeflateStream(ms, CompressionMode.Compress);
                    deflateStream.Write(bytes, 0, bytes.Length);
                    deflateStream.Close();
                    var compressedBytes = ms.ToArray();

                    var result = Convert.ToBase64String(compressedBytes);

                    SamlTrace.Log(LogLevel.Verbose, "Encoded SAML message using deflate: {0}", result);
                    return result;
                }                
            }
            catch (Exception e)
            {
                // Error converting a SAML XML message to a Base64-encoded query string parameter.
                throw new SamlException(e, SamlExceptionStatus.FailedToEncodeMessage);
            }
        }

        private static XmlElement DecodeSamlMessage(string content)
        {
            SamlTrace.Log(LogLevel.Verbose, "SAML message to decode: {0}", content);
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(content);
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToConvertHttpRedirectEncodedMessage);
            }

            var buffer = new byte[1024];
            try
            {
                using (var ms = new MemoryStream())
                {
                    using (var cp = new MemoryStream(bytes))
                    {
                        using (var deflateStream = new DeflateStream(cp, System.IO.Compression.CompressionMode.Decompress))
                        {
                            while (true)
                            {
                                int read = deflateStream.Read(buffer, 0, buffer.Length);
                                if (read == 0)
                                {
                                    break;
                                }

                                ms.Write(buffer, 0, read);
                            }
                        }

                        bytes = ms.ToArray();
                        var xml = Encoding.UTF8.GetString(bytes);
                        SamlTrace.Log(LogLevel.Verbose, "Decoded SAML message: " + xml);
                        var doc = new XmlDocument();
                        using (var strReader = new StringReader(xml))
                        using (var xmlReader = XmlReader.Create(strReader, Utils.SafeXmlReaderSettings))
                        {
                            doc.Load(xmlReader);
                        }
                        return doc.DocumentElement;
                    }
                }
            }
            catch (Exception e)
            {
                try
                {
                    return SamlUtil.FromBase64String(content);
                }
                catch
                {
                }

                throw new SamlException(e, SamlExceptionStatus.FailedToDecodeMessage);
            }
        }

        private static HashAlgorithm GetHashAlgorithm(AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            if (String.IsNullOrEmpty(signatureAlgorithm))
            {
                if (key is DSA)
                {
                    signatureAlgorithm = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
                }
                else if (key is RSA)
                {
                    signatureAlgorithm = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                }
                else
                {
                    throw new SamlException("The key type is not supported: " + key.GetType().FullName);
                }
            }

            SamlTrace.Log(LogLevel.Verbose, string.Format("Signature algorithm: {0}", signatureAlgorithm));
            HashAlgorithm hashAlgorithm = null;
            switch (signatureAlgorithm)
            {
                case "http://www.w3.org/2000/09/xmldsig#dsa-sha1":
                    break;
                case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                    hashAlgorithm = new SHA1CryptoServiceProvider();
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":
                    hashAlgorithm = new SHA256Managed();
                    break;
                default:
                    throw new SamlException("The signature algorithm is not supported: " + signatureAlgorithm);
            }
            return hashAlgorithm;
        }

        private static HashAlgorithmName ConvertToHashAlgorithmName(string signatureAlgorithm)
        {
            switch (signatureAlgorithm)
            {
                case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                    return HashAlgorithmName.SHA1;
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":
                    return HashAlgorithmName.SHA256;
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384":
                    return HashAlgorithmName.SHA384;
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512":
                    return HashAlgorithmName.SHA512;
                default:
                    throw new SamlException(string.Format("The signature algorithm {0} is not supported.", signatureAlgorithm));
            }
        }

        private static byte[] GenerateSignatureValue(AsymmetricAlgorithm key, string signatureAlgorithm, byte[] data)
        {
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Data to generate signature: ", data);

                if (!(key is RSA))
                    throw new SamlException(ComponentPro.Saml.SamlExceptionStatus.KeyTypeIsNotSupported, key.GetType().FullName);

                var signature = ((RSA)key).SignData(data, ConvertToHashAlgorithmName(signatureAlgorithm), RSASignaturePadding.Pkcs1);
                
                SamlTrace.Log(LogLevel.Verbose, "Generated Signature: ", signature);
                return signature;
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToGenerateXmlSignature);
            }
        }

        private static bool VerifySignature(AsymmetricAlgorithm key, byte[] data, byte[] signature, string signatureAlgorithm)
        {
            try
            {
                if (SamlTrace.LogLevel >= LogLevel.Verbose)
                {
                    SamlTrace.Log(LogLevel.Verbose, "RedirectBindingVerifySignature - Verifying signature");
                    SamlTrace.Log(LogLevel.Verbose, "Signed data:", data);
                    SamlTrace.Log(LogLevel.Verbose, "Signature:", signature);
                }

                if (!(key is RSA))
                    throw new SamlException(ComponentPro.Saml.SamlExceptionStatus.KeyTypeIsNotSupported);

                var result = ((RSA)key).VerifyData(data, signature, ConvertToHashAlgorithmName(signatureAlgorithm), RSASignaturePadding.Pkcs1);
                
                SamlTrace.Log(LogLevel.Verbose, "Redirect - VerifySignature - Signature verification result: {0}", result);
                return result;
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToVerifyTheXmlSignature);
            }
        }

        private static void CheckSignatureAlgorithm(string signatureAlgorithm, AsymmetricAlgorithm key)
        {
            SamlTrace.Log(LogLevel.Verbose, "CheckSignatureAlgorithm - Signature algorithm: {0}", signatureAlgorithm);
            if (String.IsNullOrEmpty(signatureAlgorithm))
            {
                // Missing signature algorithm.
                throw new SamlException(SamlExceptionStatus.MissingSignatureAlgorithm);
            }

            if (signatureAlgorithm == "http://www.w3.org/2000/09/xmldsig#dsa-sha1")
            {
                if (!(key is DSA))
                {
                    // The key does not match the signature algorithm.
                    throw new SamlException(SamlExceptionStatus.KeyTypeDoesNotMatchTheSignatureAlgorithm);
                }
            }
            else if (signatureAlgorithm == "http://www.w3.org/2000/09/xmldsig#rsa-sha1" ||
                signatureAlgorithm == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256" ||
                signatureAlgorithm == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384" ||
                signatureAlgorithm == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512")
            {
                if (!(key is RSA))
                {
                    // The key does not match the signature algorithm.
                    throw new SamlException("The key type does not match the signature algorithm");
                }
            }
            else
            {
                // The signature algorithm is not supported.
                throw new SamlException(SamlExceptionStatus.SignatureAlgorithmIsNotSupported);
            }
        }

        private static void CheckSignatureAlgorithm(AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            if (String.IsNullOrEmpty(signatureAlgorithm))
            {
                // Missing signature algorithm.
                throw new SamlException(SamlExceptionStatus.MissingSignatureAlgorithm);
            }

            if (signatureAlgorithm == "http://www.w3.org/2000/09/xmldsig#dsa-sha1")
            {
                if (!(key is DSA))
                {
                    // The key does not match the signature algorithm.
                    throw new SamlException(SamlExceptionStatus.KeyTypeDoesNotMatchTheSignatureAlgorithm);
                }
            }
            else if (signatureAlgorithm == "http://www.w3.org/2000/09/xmldsig#rsa-sha1" ||
                signatureAlgorithm == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256" ||
                signatureAlgorithm == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384" ||
                signatureAlgorithm == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512")
            {
                if (!(key is RSA))
                {
                    // The key does not match the signature algorithm.
                    throw new SamlException(SamlExceptionStatus.KeyTypeDoesNotMatchTheSignatureAlgorithm);
                }
            }
            else
            {
                // The signature algorithm is not supported.
                throw new SamlException(SamlExceptionStatus.SignatureAlgorithmIsNotSupported);
            }
        }

        private static void CheckSignature(string constructedUrl, string signature, string messageQueryName, AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            byte[] decodedSignature;
            try
            {
                decodedSignature = Convert.FromBase64String(signature);
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToConvertHttpRedirectSignature);
            }

            var queryStringNameValue = SamlUtil.ParseQueryStringNameValueCollection(constructedUrl, false);
            NameValueCollection signingParameters = new NameValueCollection();

            signingParameters.Add(messageQueryName, queryStringNameValue[messageQueryName]);

            if (queryStringNameValue["RelayState"] != null)
            {
                signingParameters.Add("RelayState", queryStringNameValue["RelayState"]);
            }

            signingParameters.Add("SigAlg", queryStringNameValue["SigAlg"]);

            var signingData = SamlUtil.ConstructQueryString(signingParameters, false);

            SamlTrace.Log(LogLevel.Verbose, "CheckSignature - Signed data: " + signingData);
            var bytes = Encoding.UTF8.GetBytes(signingData);

            if (!VerifySignature(key, bytes, decodedSignature, signatureAlgorithm))
            {
                throw new SamlException(SamlExceptionStatus.FailedToVerifyTheXmlSignature);
            }

            SamlTrace.Log(LogLevel.Verbose, "CheckSignature - HTTP redirect signature verified successfully.");
        }

        /// <summary>
        /// Creates a HTTP redirect query string.
        /// The returned query string does not include the leading "?".
        /// </summary>
        /// <param name="messageQueryName">The SAML message query name.</param>
        /// <param name="samlMessage">The SAML request for HTTP redirect.</param>
        /// <param name="relayState">Relay state field, which typically refers to the URL for the resource to be accessed after a successful login.</param>
        /// <param name="key">Key for signing.</param>
        /// <param name="signatureAlgorithm">Signature algorithm, eg. http://www.w3.org/2000/09/xmldsig#rsa-sha1.</param>
        /// <returns></returns>
        public static NameValueCollection CreateQueryString(string messageQueryName, XmlElement samlMessage,
            string relayState, AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            NameValueCollection qsNameValue = new NameValueCollection();
            qsNameValue.Add(messageQueryName, EncodeSamlMessage(samlMessage));

            if (!string.IsNullOrEmpty(relayState))
            {
                qsNameValue.Add("RelayState", relayState);
            }

            if (key != null)
            {
                if (String.IsNullOrEmpty(signatureAlgorithm))
                {
                    if (key is DSA)
                    {
                        signatureAlgorithm = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
                    }
                    else if (key is RSA)
                    {
                        signatureAlgorithm = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                    }
                    else
                    {
                        throw new SamlException(SamlExceptionStatus.KeyTypeIsNotSupported, key.GetType().FullName);
                    }
                }

                qsNameValue.Add("SigAlg", signatureAlgorithm);

                byte[] signature = GenerateSignatureValue(key, signatureAlgorithm, Encoding.UTF8.GetBytes(SamlUtil.ConstructQueryString(qsNameValue)));
                qsNameValue.Add("Signature", Convert.ToBase64String(signature));
            }

            SamlTrace.Log(LogLevel.Verbose, "HTTP redirect query string: {0}", qsNameValue);
            return qsNameValue;
        }

        /// <summary>
        /// Parses an HTTP redirect query string or returns null in case the parameter named messageQueryName is missing.
        /// </summary>
        /// <param name="redirectUrl"></param>
        /// <param name="messageQueryName">The SAML message query name.</param>
        /// <param name="key">Key for signing.</param>
        /// <param name="relayState">Gets the relay state field.</param>
        /// <param name="signatureAlgorithm">Signature algorithm, eg. http://www.w3.org/2000/09/xmldsig#rsa-sha1.</param>
        /// <param name="signature">Signature value.</param>
        /// <returns>The SAML requst of HTTP redirect.</returns>
        public static XmlElement ParseQueryString(string redirectUrl, string messageQueryName, 
            AsymmetricAlgorithm key, out string relayState, out string signatureAlgorithm, out string signature)
        {
            var queryStringNameValue = SamlUtil.ParseQueryStringNameValueCollection(redirectUrl);
            var encodedMessage = queryStringNameValue[messageQueryName];
            if (String.IsNullOrEmpty(encodedMessage))
            {
                throw new SamlException(SamlExceptionStatus.QueryStringIsMissing, messageQueryName);
            }

            var samlMessage = DecodeSamlMessage(encodedMessage);

            relayState = queryStringNameValue["RelayState"];
            SamlTrace.Log(LogLevel.Verbose, "ParseQueryString - Relay state: {0}", relayState);

            signatureAlgorithm = queryStringNameValue["SigAlg"];
            SamlTrace.Log(LogLevel.Verbose, "Signature algorithm: {0}", signatureAlgorithm);

            signature = queryStringNameValue["Signature"];
            SamlTrace.Log(LogLevel.Verbose, "ParseQueryString - Signature: {0}", signature);

            if (!string.IsNullOrEmpty(signature) && key != null)
            {
                CheckSignatureAlgorithm(signatureAlgorithm, key);
                CheckSignature(redirectUrl, signature, messageQueryName, key, signatureAlgorithm);
            }

            return samlMessage;
        }

        /// <summary>
        /// Constructs redirect URL that includes the HTTP redirect query string.
        /// SAMLRequest has to be present for SAML requests and SAMLResponse for responses.
        /// RelayState, SigAlg and Signature are optional.
        /// </summary>
        /// <param name="baseURL">The base IdP URL.</param>
        /// <param name="samlRequest">The SAML request of HTTP redirect.</param>
        /// <param name="relayState">The optional relay state.</param>
        /// <param name="key">The optional signing key.</param>
        /// <param name="signatureAlgorithm">The optional signature algorithm.</param>
        /// <returns></returns>
        private static string ConstructSamlRequestUrl(string baseURL, XmlElement samlRequest, string relayState,
            AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            var qs = RedirectUtil.CreateQueryString("SAMLRequest", samlRequest, relayState, key, signatureAlgorithm);
            var url = SamlUtil.ConstructQueryStringUrl(baseURL, qs);
            SamlTrace.Log(LogLevel.Verbose, "Redirect URL: {0}", url);
            return url;
        }

        private static string ConstructSamlRequestUrl(string baseURL, XmlElement samlRequest, string relayState,
            AsymmetricAlgorithm key)
        {
            return ConstructSamlRequestUrl(baseURL, samlRequest, relayState, key, null);
        }

        /// <summary>
        /// Constructs redirect URL that includes the HTTP redirect query string.
        /// SAMLResponse has to be present for SAML responses.
        /// RelayState, SigAlg and Signature are optional.
        /// </summary>
        /// <param name="baseURL">The base IdP URL.</param>
        /// <param name="samlResponse">The SAML response of HTTP redirect.</param>
        /// <param name="relayState">The optional relay state.</param>
        /// <param name="key">The optional signing key.</param>
        /// <param name="signatureAlgorithm">The otional signature algorithm.</param>
        /// <returns></returns>
        private static string ConstructSamlResponseUrl(string baseURL, XmlElement samlResponse, string relayState,
            AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            var qs = RedirectUtil.CreateQueryString("SAMLResponse", samlResponse, relayState, key, signatureAlgorithm);
            var url = SamlUtil.ConstructQueryStringUrl(baseURL, qs);
            SamlTrace.Log(LogLevel.Verbose, "Redirect URL: {0}", url);
            return url;
        }

        private static string ConstructSamlResponseUrl(string baseURL, XmlElement samlResponse, string relayState,
            AsymmetricAlgorithm key)
        {
            return ConstructSamlResponseUrl(baseURL, samlResponse, relayState, key, null);
        }

        /// <summary>
        /// Extract the SAML request from a redirect URL.
        /// </summary>
        /// <param name="redirectURL">Redirect URL with the SAML request query string.</param>
        /// <param name="relayState">The optional relay state obtained from the redirect URL.</param>
        /// <param name="signed">Is the redirect URL signed?</param>
        /// <param name="key">The key with which to verify the signature, or null if not used for verifying the signature.</param>
        /// <returns>The SAML request.</returns>
        public static XmlElement ExtractRequestFromRedirectUrl(string redirectURL, out string relayState, out bool signed, AsymmetricAlgorithm key)
        {
            string signatureAlgorithm;
            string signature;
            var xml = ParseQueryString(redirectURL, "SAMLRequest", key, out relayState, out signatureAlgorithm, out signature);
            signed = !string.IsNullOrEmpty(signature);
            return xml;
        }

        /// <summary>
        /// Extract the SAML response from a redirect URL.
        /// </summary>
        /// <param name="redirectURL">Redirect URL with the SAML response query string.</param>
        /// <param name="relayState">The optional relay state obtained from the redirect URL.</param>
        /// <param name="signed">Is the redirect URL signed?</param>
        /// <param name="key">The key with which to verify the signature, or null if not used for verifying the signature.</param>
        /// <returns>The SAML response.</returns>
        public static XmlElement ExtractResponseFromRedirectUrl(string redirectURL, out string relayState, out bool signed, AsymmetricAlgorithm key)
        {
            string signatureAlgorithm;
            string signature;
            var xml = ParseQueryString(redirectURL, "SAMLResponse", key, out relayState, out signatureAlgorithm, out signature);
            signed = !string.IsNullOrEmpty(signature);
            return xml;
        }

        /// <summary>
        /// Extract the SAML message, either request or response, from a redirect URL.
        /// </summary>
        /// <param name="redirectURL">Redirect URL with the SAML message query string.</param>
        /// <param name="relayState">The optional relay state obtained from the redirect URL.</param>
        /// <param name="isRequest">true if the SAML message is a request, false otherwise.</param>
        /// <param name="signed">Is the redirect URL signed?</param>
        /// <param name="key">The key with which to verify the signature, or null if not used for verifying the signature.</param>
        /// <returns>The SAML request.</returns>
        public static XmlElement ExtractMessageFromRedirectUrl(string redirectURL, out string relayState, out bool isRequest, out bool signed, AsymmetricAlgorithm key)
        {
            var queryStringNameValue = SamlUtil.ParseQueryStringNameValueCollection(redirectURL);
            var encodedMessage = queryStringNameValue["SAMLRequest"];
            if (!string.IsNullOrEmpty(encodedMessage))
            {
                isRequest = true;
                return ExtractRequestFromRedirectUrl(redirectURL, out relayState, out signed, key);
            }

            encodedMessage = queryStringNameValue["SAMLResponse"];
            if (!string.IsNullOrEmpty(encodedMessage))
            {
                isRequest = false;
                return ExtractResponseFromRedirectUrl(redirectURL, out relayState, out signed, key);
            }

            throw new SamlException(SamlExceptionStatus.NoSamlMessageQueryStringParameter);
        }

        /// <summary>
        /// Sends a SAML request with HTTP redirect.
        /// </summary>
        /// <param name="httpResponse">Redirect URL with the SAML request query string.</param>
        /// <param name="baseURL">The base IdP URL.</param>
        /// <param name="samlMessage">The SAML request of HTTP redirect.</param>
        /// <param name="relayState">The optional relay state.</param>
        /// <param name="key">Signing key, or null if the message is not signed.</param>
        /// <param name="signatureAlgorithm">Signature algorithm, eg. "http://www.w3.org/2000/09/xmldsig#rsa-sha1", or null if unspecified.</param>
        public static void SendRequest(HttpResponse httpResponse, string baseURL, XmlElement samlMessage,
            string relayState, AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            SamlTrace.Log(LogLevel.Verbose, "Sending request over HTTP Redirect, baseURL={0}, samlMessage={1}, relayState={2}",
                baseURL, samlMessage.OuterXml, relayState);
            SamlUtil.Redirect(httpResponse, ConstructSamlRequestUrl(baseURL, samlMessage, relayState, key, signatureAlgorithm), null);
            SamlTrace.Log(LogLevel.Verbose, "Request sent over HTTP Redirect");
        }

        /// <summary>
        /// Sends a SAML request with HTTP redirect.
        /// </summary>
        /// <param name="httpResponse">Redirect URL with the SAML request query string.</param>
        /// <param name="baseURL">The base IdP URL.</param>
        /// <param name="samlMessage">The SAML request of HTTP redirect.</param>
        /// <param name="relayState">The optional relay state.</param>
        /// <param name="key">Signing key, or null if the message is not signed.</param>
        public static void SendRequest(HttpResponse httpResponse, string baseURL, XmlElement samlMessage,
            string relayState, AsymmetricAlgorithm key)
        {
            SendRequest(httpResponse, baseURL, samlMessage, relayState, key, null);
        }

        /// <summary>
        /// Gets a SAML request through HTTP redirect or returns null if it is missing.
        /// </summary>
        /// <param name="httpRequest">The HTTP request that is used to retrieve the SAML request.</param>
        /// <param name="relayState">The optional relay state.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signature">The signature.</param>
        /// <returns>The SAML request XML element.</returns>
        public static XmlElement ReceiveRequest(HttpRequest httpRequest, out string relayState, out string signatureAlgorithm, out string signature)
        {
            return ReceiveRequest(SamlUtil.RawUrl(httpRequest), out relayState, out signatureAlgorithm, out signature);
        }

        /// <summary>
        /// Gets a SAML request through HTTP redirect or returns null if it is missing.
        /// If the signature is present, the validate method is called to validate the signature.
        /// </summary>
        /// <param name="httpRequest">The HTTP request that is used to retrieve the SAML request.</param>
        /// <param name="relayState">The optional relay state.</param>
        /// <param name="signed">This value is set to true if the request has a signature and the key is not null.</param>
        /// <param name="key">The key for verifying the signature, or null if the signature is not verified.</param>
        /// <returns>The SAML request XML element.</returns>
        public static XmlElement ReceiveRequest(HttpRequest httpRequest, out string relayState, out bool signed, AsymmetricAlgorithm key)
        {
            return ReceiveRequest(SamlUtil.RawUrl(httpRequest), out relayState, out signed, key);
        }

        /// <summary>
        /// Gets a SAML request through HTTP redirect or returns null if it is missing.
        /// </summary>
        /// <param name="rawUrl">The raw URL.</param>
        /// <param name="relayState">The optional relay state.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signature">The signature.</param>
        /// <returns>The SAML request XML element.</returns>
        public static XmlElement ReceiveRequest(string rawUrl, out string relayState, out string signatureAlgorithm, out string signature)
        {
            return ReceiveRequest(rawUrl, "SAMLRequest", null, out relayState, out signatureAlgorithm, out signature);
        }

        /// <summary>
        /// Gets a SAML request through HTTP redirect or returns null if it is missing.
        /// </summary>
        /// <param name="rawUrl">The raw URL.</param>
        /// <param name="messageQueryName">The message query name.</param>
        /// <param name="key">The key.</param>
        /// <param name="relayState">The optional relay state.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signature">The signature.</param>
        /// <returns>The SAML request XML element.</returns>
        public static XmlElement ReceiveRequest(string rawUrl, string messageQueryName, AsymmetricAlgorithm key, out string relayState, out string signatureAlgorithm, out string signature)
        {   
            SamlTrace.Log(LogLevel.Verbose, "Receiving request over HTTP Redirect.");
            SamlTrace.Log(LogLevel.Verbose, rawUrl);

            var samlRequest = ParseQueryString(rawUrl, messageQueryName, key, out relayState, out signatureAlgorithm, out signature);

            SamlTrace.Log(LogLevel.Verbose,
                "Received request over HTTP Redirect, samlMessage={0}, relayState={1}, signatureAlgorithm={2}, signature={3}",
                samlRequest.OuterXml, relayState, signatureAlgorithm, signature);
            return samlRequest;
        }

        /// <summary>
        /// Receives a SAML request from a redirect URL.
        /// </summary>
        /// <param name="rawUrl">Redirect URL with the SAML request query string.</param>
        /// <param name="relayState">The optional relay state.</param>
        /// <param name="signed">true if the request was signed, false otherwise.</param>
        /// <param name="key">Key with which to verify the signature, or null if the signature should not be verified.</param>
        /// <returns>SAML request.</returns>
        public static XmlElement ReceiveRequest(string rawUrl, out string relayState, out bool signed, AsymmetricAlgorithm key)
        {
            string signatureAlgorithm;
            string signature;
            var request = ReceiveRequest(rawUrl, out relayState, out signatureAlgorithm, out signature);
            signed = !string.IsNullOrEmpty(signature);
            if (signed && key != null)
            {
                ValidateRequestSignature(rawUrl, signatureAlgorithm, signature, key);
            }
            return request;
        }


        /// <summary>
        /// Validates the redirect URL, based on the signature algorithm, signature.
        /// </summary>
        /// <param name="redirectUrl">The redirect URL.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="key">The key.</param>
        public static void ValidateRequestSignature(string redirectUrl, string signatureAlgorithm, string signature, AsymmetricAlgorithm key)
        {
            if (!string.IsNullOrEmpty(signature))
            {
                CheckSignatureAlgorithm(key, signatureAlgorithm);
                CheckSignature(redirectUrl, signature, "SAMLRequest", key, signatureAlgorithm);
            }
        }

        /// <summary>
        /// Validates the signature present in the redirect URL.
        /// </summary>
        /// <param name="httpRequest">HTTP redirect URL with the SAML request query string.</param>
        /// <param name="key">Key with which to validate the signature</param>
        /// <param name="signatureAlgorithm">Signature algorithm in the form of http://www.w3.org/2000/09/xmldsig#rsa-sha1</param>
        /// <param name="signature">The signature string</param>
        public static void ValidateRequestSignature(HttpRequest httpRequest, string signatureAlgorithm, string signature, AsymmetricAlgorithm key)
        {
            ValidateRequestSignature(SamlUtil.RawUrl(httpRequest), signatureAlgorithm, signature, key);
        }

        /// <summary>
        /// Sends a SAML response with HTTP redirect.
        /// </summary>
        /// <param name="httpResponse">HTTP redirect URL with the SAML response query string.</param>
        /// <param name="baseUrl">The base identity provider URL.</param>
        /// <param name="samlMessage">The SAML response of HTTP redirect.</param>
        /// <param name="relayState">The optional relay state.</param>
        /// <param name="key">Signing key, or null if the message is not signed.</param>
        /// <param name="signatureAlgorithm">Signature algorithm, eg. "http://www.w3.org/2000/09/xmldsig#rsa-sha1", or null if unspecified.</param>
        public static void SendResponse(HttpResponse httpResponse, string baseUrl, XmlElement samlMessage, string relayState, AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            SamlTrace.Log(LogLevel.Verbose, string.Format("Sending response over HTTP Redirect, baseURL={0}, samlMessage={1}, relayState={2}", baseUrl, samlMessage.OuterXml, relayState));
            SamlUtil.Redirect(httpResponse, ConstructSamlResponseUrl(baseUrl, samlMessage, relayState, key, signatureAlgorithm), null);
            SamlTrace.Log(LogLevel.Verbose, "Response sent over HTTP Redirect");
        }

        /// <summary>
        /// Sends a SAML response with HTTP redirect.
        /// </summary>
        /// <param name="httpResponse">HTTP redirect URL with the SAML response query string.</param>
        /// <param name="baseUrl">The base identity provider URL.</param>
        /// <param name="samlMessage">The SAML response of HTTP redirect.</param>
        /// <param name="relayState">The optional relay state.</param>
        /// <param name="key">Signing key, or null if the message is not signed.</param>
        public static void SendResponse(HttpResponse httpResponse, string baseUrl, XmlElement samlMessage, string relayState, AsymmetricAlgorithm key)
        {
            SendResponse(httpResponse, baseUrl, samlMessage, relayState, key, null);
        }

        /// <summary>
        /// Gets a SAML response from HTTP redirect or returns null if it is missing.
        /// </summary>
        /// <param name="httpRequest">The HTTP request that is used to retrieve the SAML response.</param>
        /// <param name="relayState">The optional relay state.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signature">The signature.</param>
        /// <returns>The SAML response XML element.</returns>
        public static XmlElement ReceiveResponse(HttpRequest httpRequest, out string relayState, out string signatureAlgorithm, out string signature)
        {
            SamlTrace.Log(LogLevel.Verbose, "Receiving response over HTTP Redirect.");
            SamlTrace.Log(LogLevel.Verbose, httpRequest);

            var samlResponse = ParseQueryString(SamlUtil.RawUrl(httpRequest), "SAMLResponse", null, out relayState, out signatureAlgorithm, out signature);

            SamlTrace.Log(LogLevel.Verbose,
                "Received response over HTTP Redirect, samlMessage={0}, relayState={1}, signatureAlgorithm={2}, signature={3}",
                samlResponse.OuterXml, relayState, signatureAlgorithm, signature);
            return samlResponse;
        }

        /// <summary>
        /// Gets a SAML response from HTTP redirect or returns null if it is missing.
        /// </summary>
        /// <param name="httpRequest">The HTTP request that is used to retrieve the SAML response.</param>
        /// <param name="relayState">The optional relay state.</param>
        /// <param name="signed">This value is set to true if the request has a signature and the key is not null</param>
        /// <param name="key">Key for signing</param>
        /// <returns>The SAML response XML element.</returns>
        public static XmlElement ReceiveResponse(HttpRequest httpRequest, out string relayState, out bool signed, AsymmetricAlgorithm key)
        {
            string signatureAlgorithm;
            string signature;
            var response = ReceiveResponse(httpRequest, out relayState, out signatureAlgorithm, out signature);
            signed = !string.IsNullOrEmpty(signature);
            if (signed && key != null)
            {
                ValidateResponseSignature(httpRequest, signatureAlgorithm, signature, key);
            }
            return response;
        }

        /// <summary>
        /// Validates the redirect URL, based on the signature algorithm, signature.
        /// </summary>
        /// <param name="redirectUrl">The redirect URL.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="key">The key.</param>
        public static void ValidateResponseSignature(string redirectUrl, string signatureAlgorithm, string signature, AsymmetricAlgorithm key)
        {
            if (!string.IsNullOrEmpty(signature))
            {
                CheckSignatureAlgorithm(key, signatureAlgorithm);
                CheckSignature(redirectUrl, signature, "SAMLResponse", key, signatureAlgorithm);
            }
        }

        /// <summary>
        /// Validates the signature present in the redirect URL.
        /// </summary>
        /// <param name="httpRequest">HTTP redirect URL with the SAML response query string.</param>
        /// <param name="key">Key with which to validate the signature</param>
        /// <param name="signatureAlgorithm">Signature algorithm in the form of http://www.w3.org/2000/09/xmldsig#rsa-sha1</param>
        /// <param name="signature">The signature string</param>
        public static void ValidateResponseSignature(HttpRequest httpRequest, string signatureAlgorithm, string signature, AsymmetricAlgorithm key)
        {
            if (!string.IsNullOrEmpty(signature))
            {
                CheckSignatureAlgorithm(key, signatureAlgorithm);
                CheckSignature(SamlUtil.RawUrl(httpRequest), signature, "SAMLResponse", key, signatureAlgorithm);
            }
        }

        /// <summary>
        /// Gets a SAML message (request or response) through HTTP redirect or returns null if it is missing.
        /// </summary>
        /// <param name="httpRequest">The HTTP request that is used to retrieve the SAML response.</param>
        /// <param name="relayState">The optional relay state.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="isRequest">Whether the message is a request or response.</param>
        /// <returns>The SAML response or request.</returns>
        public static XmlElement ReceiveMessage(HttpRequest httpRequest, out string relayState, out string signatureAlgorithm, out string signature, out bool isRequest)
        {
            SamlTrace.Log(LogLevel.Verbose, "Determining HTTP Redirect message type");

            var encodedMessage = SamlUtil.GetRequestQueryStringParameterValue(httpRequest, "SAMLRequest");
            if (!string.IsNullOrEmpty(encodedMessage))
            {
                isRequest = true;
                return ReceiveRequest(httpRequest, out relayState, out signatureAlgorithm, out signature);
            }

            encodedMessage = SamlUtil.GetRequestQueryStringParameterValue(httpRequest, "SAMLResponse");
            if (!string.IsNullOrEmpty(encodedMessage))
            {
                isRequest = false;
                return ReceiveResponse(httpRequest, out relayState, out signatureAlgorithm, out signature);
            }
            SamlTrace.Log(LogLevel.Verbose, httpRequest);
            throw new SamlException(SamlExceptionStatus.NoSamlMessageQueryStringParameter);
        }

        /// <summary>
        /// Gets a SAML message (either request or response) through HTTP redirect or returns null if it is missing.
        /// </summary>
        /// <param name="httpRequest">The HTTP request that is used to retrieve the SAML message.</param>
        /// <param name="relayState">The optional relay state.</param>
        /// <param name="isRequest">True if the SAML message is a request, false otherwise.</param>
        /// <param name="signed">True if the SAML message has a signature and the key is not null, false otherwise.</param>
        /// <param name="key">Key for signing</param>
        /// <returns>The SAML message XML element.</returns>
        public static XmlElement ReceiveMessage(HttpRequest httpRequest, out string relayState, out bool isRequest, out bool signed, AsymmetricAlgorithm key)
        {
            string signatureAlgorithm;
            string signature;
            var samlMessage = ReceiveMessage(httpRequest, out relayState, out signatureAlgorithm, out signature, out isRequest);
            signed = !string.IsNullOrEmpty(signature);
            if (signed && key != null)
            {
                if (isRequest)
                    ValidateRequestSignature(httpRequest, signatureAlgorithm, signature, key);
                else 
                    ValidateResponseSignature(httpRequest, signatureAlgorithm, signature, key);
            }
            return samlMessage;
        }

    }
}
