using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Web;
using System.Xml;

using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// SAML redirect binding utils.
    /// </summary>
    public static class RedirectUtil
    {
        private static string EncodeMessage(XmlElement message)
        {
            string encodedMessage;

            SamlTrace.Log(LogLevel.Verbose, "Encoding SAML XML message: {0}", message.OuterXml);

            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(message.OuterXml);
                using (MemoryStream outputStream = new MemoryStream())
                {
                    DeflateStream deflater = new DeflateStream(outputStream, CompressionMode.Compress);
                    deflater.Write(bytes, 0, bytes.Length);
                    deflater.Close();

                    byte[] output = outputStream.ToArray();
                    string base64Output = Convert.ToBase64String(output);
                    SamlTrace.Log(LogLevel.Verbose, "Encoded SAML message using deflate: {0}", base64Output);
                    encodedMessage = base64Output;
                }
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToEncodeMessage);
            }

            return encodedMessage;
        }

        private static XmlElement DecodeMessage(string encodedMessage)
        {
            SamlTrace.Log(LogLevel.Verbose, "SAML message to decode: {0}", encodedMessage);
            XmlElement message = null;
            byte[] compressedBytes;
            try
            {
                compressedBytes = Convert.FromBase64String(encodedMessage);
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToConvertHttpRedirectEncodedMessage);
            }

            byte[] readBuffer = new byte[1024];

            try
            {
                using(MemoryStream outputStream = new MemoryStream())
                using(MemoryStream inputStream = new MemoryStream(compressedBytes))
                using (DeflateStream deflater = new DeflateStream(inputStream, CompressionMode.Decompress))
                {
                    while (true)
                    {
                        int numBytesRead = deflater.Read(readBuffer, 0, readBuffer.Length);

                        if (numBytesRead == 0)
                            break;

                        outputStream.Write(readBuffer, 0, numBytesRead);
                    }

                    byte[] output = outputStream.ToArray();
                    string rawXml = Encoding.UTF8.GetString(output);
                    SamlTrace.Log(LogLevel.Verbose, "Decoded SAML message: {0}", rawXml);

                    var samlMessageDocument = XmlUtil.XmlDocumentFromString(rawXml);
                    message = samlMessageDocument.DocumentElement;
                }
            }
            catch (Exception exception)
            {
                try
                {
                    return SamlUtil.FromBase64String(encodedMessage);
                }
                catch { }

                throw new SamlException(exception, SamlExceptionStatus.FailedToDecodeMessage);
            }
            return message;
        }

        private static HashAlgorithm GetHashAlgorithm(AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            if (string.IsNullOrEmpty(signatureAlgorithm))
            {
                if (key is DSACryptoServiceProvider)
                {
                    signatureAlgorithm = SignedXml.XmlDsigDSAUrl;
                }
                else if (key is RSACryptoServiceProvider)
                {
                    signatureAlgorithm = SignedXml.XmlDsigRSASHA1Url;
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
                case SignedXml.XmlDsigDSAUrl:
                    break;
                case SignedXml.XmlDsigRSASHA1Url:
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

        private static byte[] GenerateSignature(AsymmetricAlgorithm key, string signatureAlgorithm, byte[] dataToSign)
        {
            byte[] signature;
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Data to generate signature: ", dataToSign);
                if (key is DSACryptoServiceProvider)
                {
                    signature = ((DSACryptoServiceProvider) key).SignData(dataToSign);
                }
                else if (key is RSACryptoServiceProvider)
                {
                    signature = ((RSACryptoServiceProvider) key).SignData(dataToSign, GetHashAlgorithm(key,signatureAlgorithm));
                }
                else
                {
                    throw new SamlException(SamlExceptionStatus.KeyTypeIsNotSupported, key.GetType().FullName);
                }
                SamlTrace.Log(LogLevel.Verbose, "Generated Signature: ", signature);
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToGenerateXmlSignature);
            }
            return signature;
        }

        private static bool VerifySignature(AsymmetricAlgorithm key, byte[] signedData, byte[] signature, string signatureAlgorithm)
        {
            bool result;
            try
            {
                if (SamlTrace.LogLevel >= LogLevel.Verbose)
                {
                    SamlTrace.Log(LogLevel.Verbose, "RedirectBindingVerifySignature - Verifying signature");
                    SamlTrace.Log(LogLevel.Verbose, "Signed data:", signedData);
                    SamlTrace.Log(LogLevel.Verbose, "Signature:", signature);
                }
                if (key is DSACryptoServiceProvider)
                {
                    result = ((DSACryptoServiceProvider)key).VerifyData(signedData, signature);
                }
                else if (key is RSACryptoServiceProvider)
                {
                    result = ((RSACryptoServiceProvider)key).VerifyData(signedData, GetHashAlgorithm(key,signatureAlgorithm), signature);
                }
                else
                {
                    throw new SamlException(SamlExceptionStatus.KeyTypeIsNotSupported);
                }

                SamlTrace.Log(LogLevel.Verbose, "Redirect - VerifySignature - Signature verification result: {0}",
                              result);
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToVerifyTheXmlSignature);
            }

            return result;
        }

        private static void CheckSignatureAlgorithm(string signatureAlgorithm, AsymmetricAlgorithm key)
        {
            SamlTrace.Log(LogLevel.Verbose, "CheckSignatureAlgorithm - Signature algorithm: {0}", signatureAlgorithm);

            if (string.IsNullOrEmpty(signatureAlgorithm))
            {
                throw new SamlException(SamlExceptionStatus.MissingSignatureAlgorithm);
            }

            if (signatureAlgorithm == SignedXml.XmlDsigDSAUrl)
            {
                if (!(key is DSACryptoServiceProvider))
                {
                    throw new SamlException(SamlExceptionStatus.KeyTypeDoesNotMatchTheSignatureAlgorithm);
                }
            }
            else if (signatureAlgorithm == SignedXml.XmlDsigRSASHA1Url || signatureAlgorithm == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256")
            {
                if (!(key is RSACryptoServiceProvider))
                {
                    throw new SamlException("The key type does not match the signature algorithm");
                }
            }
            else
            {
                throw new SamlException(SamlExceptionStatus.SignatureAlgorithmIsNotSupported);
            }
        }

        private static void CheckSignatureAlgorithm(AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            if (string.IsNullOrEmpty(signatureAlgorithm))
            {
                throw new SamlException(SamlExceptionStatus.MissingSignatureAlgorithm);
            }

            if (signatureAlgorithm == SignedXml.XmlDsigDSAUrl)
            {
                if (!(key is DSACryptoServiceProvider))
                {
                    throw new SamlException(SamlExceptionStatus.KeyTypeDoesNotMatchTheSignatureAlgorithm);
                }
            }
            else if (signatureAlgorithm == SignedXml.XmlDsigRSASHA1Url || signatureAlgorithm == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256")
            {
                if (!(key is RSACryptoServiceProvider))
                {
                    throw new SamlException(SamlExceptionStatus.KeyTypeDoesNotMatchTheSignatureAlgorithm);
                }
            }
            else
            {
                throw new SamlException(SamlExceptionStatus.SignatureAlgorithmIsNotSupported);
            }

        }

        private static void CheckSignature(string messageQueryName, string arg, string sig, AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            byte[] signature;
            try
            {
                signature = Convert.FromBase64String(sig);
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToConvertHttpRedirectSignature);
            }

            NameValueCollection queryStringParameters = SamlUtil.ParseQueryString(arg, false);
            NameValueCollection signedValues = new NameValueCollection();
            signedValues.Add(messageQueryName, queryStringParameters[messageQueryName]);
            
            if (queryStringParameters["RelayState"] != null)
                signedValues.Add("RelayState", queryStringParameters["RelayState"]);

            signedValues.Add("SigAlg", queryStringParameters["SigAlg"]);

            String signedQueryString = SamlUtil.GenerateQueryString(signedValues, false);
            SamlTrace.Log(LogLevel.Verbose, "CheckSignature - Signed data: {0}", signedQueryString);
            byte[] signedData = Encoding.UTF8.GetBytes(signedQueryString);

            if (!VerifySignature(key, signedData, signature, signatureAlgorithm))
            {
                throw new SamlException(SamlExceptionStatus.FailedToVerifyTheXmlSignature);
            }
            SamlTrace.Log(LogLevel.Verbose, "CheckSignature - HTTP redirect signature verified successfully.");
        }

        #region CreateQueryString

        /// <summary>
        /// Creates the query string parameters of a redirect URL. They can be used with a redirect response to send a SAML request or response to the other party over HTTP redirect binding.
        /// </summary>
        /// <param name="messageQueryName">The URL query parameter that contains the encoded message.</param>
        /// <param name="samlMessage">The SAML message to send.</param>
        /// <param name="relayState">The relay state to include.</param>
        /// <param name="key">The key to use to sign the message. The type of the key determines the signature algorithm.</param>
        /// <param name="signatureAlgorithm">The signature algorithm, if it is null, the signature algorithm is determined from the key type.</param>
        /// <returns>The query string parameters including the encoded message and, if a key is given, the signature.</returns>
        public static NameValueCollection CreateQueryString(string messageQueryName, XmlElement samlMessage, string relayState,
                                               AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            NameValueCollection queryStringParameters = new NameValueCollection();
            queryStringParameters.Add(messageQueryName, EncodeMessage(samlMessage));

            if (!string.IsNullOrEmpty(relayState))
            {
                queryStringParameters.Add("RelayState", relayState);
            }
            if (key != null)
            {
                if (string.IsNullOrEmpty(signatureAlgorithm))
                {
                    if (key is DSACryptoServiceProvider)
                    {
                        signatureAlgorithm = SignedXml.XmlDsigDSAUrl;
                    }
                    else if (key is RSACryptoServiceProvider)
                    {
                        signatureAlgorithm = SignedXml.XmlDsigRSASHA1Url;
                    }
                    else
                    {
                        throw new SamlException(SamlExceptionStatus.KeyTypeIsNotSupported, key.GetType().FullName);
                    }
                }
                queryStringParameters.Add("SigAlg", signatureAlgorithm);
                byte[] signature = GenerateSignature(key, signatureAlgorithm,
                                               Encoding.UTF8.GetBytes(SamlUtil.GenerateQueryString(queryStringParameters)));
                queryStringParameters.Add("Signature", Convert.ToBase64String(signature));
            }

            SamlTrace.Log(LogLevel.Verbose, "HTTP redirect query string: {0}", queryStringParameters);
            return queryStringParameters;
        }

        #endregion

        #region ParseQueryString

        public static XmlElement ParseQueryString(string redirectUrl, string messageQueryName, AsymmetricAlgorithm key, out string relayState, out string signatureAlgorithm, out string signature)
        {
            NameValueCollection queryStringParameters = SamlUtil.ParseQueryString(redirectUrl);
            String encodedMessage = queryStringParameters[messageQueryName];

            if (string.IsNullOrEmpty(encodedMessage))
            {
                throw new SamlException(SamlExceptionStatus.NoRedirectBindingMessage, messageQueryName);
            }
            XmlElement message = DecodeMessage(encodedMessage);
            relayState = queryStringParameters["RelayState"];
            SamlTrace.Log(LogLevel.Verbose, "ParseQueryString - Relay state: {0}", relayState);
            signatureAlgorithm = queryStringParameters["SigAlg"];
            SamlTrace.Log(LogLevel.Verbose, "Signature algorithm: {0}", signatureAlgorithm);
            signature = queryStringParameters["Signature"];
            SamlTrace.Log(LogLevel.Verbose, "ParseQueryString - Signature: {0}", signature);

            bool hasSignature = !string.IsNullOrEmpty(signature);

            if (hasSignature && key != null)
            {
                CheckSignatureAlgorithm(signatureAlgorithm, key);
                CheckSignature(messageQueryName, redirectUrl, signature, key, signatureAlgorithm);
            }
            return message;
        }
        #endregion

        #region ExtractFromRedirectUrl

        /// <summary>
        /// Extracts a SAML request from a redirect URL.
        /// </summary>
        /// <param name="redirectURL">The redirect URL which contains the SAML request.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="signed">Outputs true if the message is signed.</param>
        /// <param name="key">The key to use to verify the signature, if the message is signed. Specify null to skip the verification.</param>
        /// <returns>The SAML request decoded from the redirect URL.</returns>
        public static XmlElement ExtractRequestFromRedirectUrl(string redirectURL, out string relayState, out bool signed, AsymmetricAlgorithm key)
        {
            string signatureAlgorithm, signature;
            XmlElement samlMessage = ParseQueryString(redirectURL, "SAMLRequest", key, out relayState, out signatureAlgorithm, out signature);
            signed = !string.IsNullOrEmpty(signature);
            return samlMessage;
        }

        /// <summary>
        /// Extracts a SAML response from a redirect URL.
        /// </summary>
        /// <param name="redirectURL">The redirect URL which contains the SAML response.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="signed">Outputs true if the message is signed.</param>
        /// <param name="key">The key to use to verify the signature, if the message is signed. Specify null to skip the verification.</param>
        /// <returns>The SAML response decoded from the redirect URL.</returns>
        public static XmlElement ExtractResponseFromRedirectUrl(string redirectURL, out string relayState, out bool signed, AsymmetricAlgorithm key)
        {
            string signatureAlgorithm, signature;
            XmlElement samlMessage = ParseQueryString(redirectURL, "SAMLResponse", key, out relayState, out signatureAlgorithm, out signature);
            signed = !string.IsNullOrEmpty(signature);
            return samlMessage;
        }

        /// <summary>
        /// Extracts a SAML request or response from a redirect URL.
        /// </summary>
        /// <param name="redirectURL">The redirect URL which contains the SAML request or response.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="isRequest">Outputs whether the message is a SAML request or response.</param>
        /// <param name="signed">Outputs true if the message is signed.</param>
        /// <param name="key">The key to use to verify the signature, if the message is signed. Specify null to skip the verification.</param>
        /// <returns>The SAML message decoded from the redirect URL.</returns>
        public static XmlElement ExtractMessageFromRedirectUrl(string redirectURL, out string relayState, out bool isRequest, out bool signed, AsymmetricAlgorithm key)
        {
            NameValueCollection queryStringParameters = SamlUtil.ParseQueryString(redirectURL);
            string param = queryStringParameters["SAMLRequest"];
            if (!string.IsNullOrEmpty(param))
            {
                isRequest = true;
                return ExtractRequestFromRedirectUrl(redirectURL, out relayState, out signed, key);
            }
            param = queryStringParameters["SAMLResponse"];
            if (!string.IsNullOrEmpty(param))
            {
                isRequest = false;
                return ExtractResponseFromRedirectUrl(redirectURL, out relayState, out signed, key);
            }

            throw new SamlException(SamlExceptionStatus.NoSamlMessageQueryStringParameter);
        }

        #endregion
        
        #region SendRequest

        private static string CreateRequestRedirectURL(string baseURL, XmlElement samlMessage, string relayState,
                                               AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            var queryString = CreateQueryString("SAMLRequest", samlMessage, relayState, key, signatureAlgorithm);
            string redirectURL = SamlUtil.GenerateRedirectURL(baseURL, queryString);

            SamlTrace.Log(LogLevel.Verbose, "Redirect URL: {0}", redirectURL);

            return redirectURL;
        }

        private static string CreateRequestRedirectURL(string baseURL, XmlElement samlMessage, string relayState,
                                       AsymmetricAlgorithm key)
        {
            return CreateRequestRedirectURL(baseURL, samlMessage, relayState, key, null);
        }

        /// <summary>
        /// Sends a SAML request over HTTP redirect binding.
        /// </summary>
        /// <param name="httpResponse">The <see cref="HttpResponseBase"/> to be used to send the request.</param>
        /// <param name="baseURL">The base URL for the request to send. It is the destination URL for the request.</param>
        /// <param name="samlMessage">The SAML request to send.</param>
        /// <param name="relayState">The relay state to include.</param>
        /// <param name="key">The key to use to sign the message. The type of the key determines the signature algorithm.</param>
        /// <param name="signatureAlgorithm">The signature algorithm, if it is null, the signature algorithm is determined from the key type.</param>
        public static void SendRequest(HttpResponseBase httpResponse, string baseURL, XmlElement samlMessage, string relayState,
            AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            SamlTrace.Log(LogLevel.Verbose, "Sending request over HTTP Redirect, baseURL={0}, samlMessage={1}, relayState={2}",
                          baseURL, samlMessage.OuterXml, relayState);

            SamlUtil.Redirect(httpResponse, CreateRequestRedirectURL(baseURL, samlMessage, relayState, key, signatureAlgorithm));

            SamlTrace.Log(LogLevel.Verbose, "Request sent over HTTP Redirect");
        }

        /// <summary>
        /// Sends a SAML request over HTTP redirect binding.
        /// </summary>
        /// <param name="httpResponse">The <see cref="HttpResponse"/> to be used to send the request.</param>
        /// <param name="baseURL">The base URL for the request to send. It is the destination URL for the request.</param>
        /// <param name="samlMessage">The SAML request to send.</param>
        /// <param name="relayState">The relay state to include.</param>
        /// <param name="key">The key to use to sign the message. The type of the key determines the signature algorithm.</param>
        /// <param name="signatureAlgorithm">The signature algorithm, if it is null, the signature algorithm is determined from the key type.</param>
        public static void SendRequest(HttpResponse httpResponse, string baseURL, XmlElement samlMessage, string relayState,
            AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            SamlTrace.Log(LogLevel.Verbose, "Sending request over HTTP Redirect, baseURL={0}, samlMessage={1}, relayState={2}",
                          baseURL, samlMessage.OuterXml, relayState);

            SamlUtil.Redirect(httpResponse, CreateRequestRedirectURL(baseURL, samlMessage, relayState, key, signatureAlgorithm));

            SamlTrace.Log(LogLevel.Verbose, "Request sent over HTTP Redirect");
        }

        /// <summary>
        /// Sends a SAML request over HTTP redirect binding.
        /// </summary>
        /// <param name="httpResponse">The <see cref="HttpResponseBase"/> to be used to send the request.</param>
        /// <param name="baseURL">The base URL for the request to send. It is the destination URL for the request.</param>
        /// <param name="samlMessage">The SAML request to send.</param>
        /// <param name="relayState">The relay state to include.</param>
        /// <param name="key">The key to use to sign the message. The type of the key determines the signature algorithm.</param>
        public static void SendRequest(HttpResponseBase httpResponse, string baseURL, XmlElement samlMessage, string relayState, AsymmetricAlgorithm key)
        {
            SendRequest(httpResponse, baseURL, samlMessage, relayState, key, null);
        }

        /// <summary>
        /// Sends a SAML request over HTTP redirect binding.
        /// </summary>
        /// <param name="httpResponse">The <see cref="HttpResponse"/> to be used to send the request.</param>
        /// <param name="baseURL">The base URL for the request to send. It is the destination URL for the request.</param>
        /// <param name="samlMessage">The SAML request to send.</param>
        /// <param name="relayState">The relay state to include.</param>
        /// <param name="key">The key to use to sign the message. The type of the key determines the signature algorithm.</param>
        public static void SendRequest(HttpResponse httpResponse, string baseURL, XmlElement samlMessage, string relayState, AsymmetricAlgorithm key)
        {
            SendRequest(httpResponse, baseURL, samlMessage, relayState, key, null);
        }

        #endregion

        #region ReceiveRequest

        #region Signature algorithm unspecified

        /// <summary>
        /// Receives a SAML request from HTTP redirect binding. No signature verification is performed. Client code can perform signature verification by calling the <see cref="SamlUtil.VerifySignature"/> method.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequestBase"/> which contains the SAML request.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="signatureAlgorithm">Outputs the signature algorithm used to sign the message or null if the message was not signed.</param>
        /// <param name="signature">Outputs the signature included in the message or null if the message was not signed.</param>
        /// <returns>The SAML request decoded from the HTTP request.</returns>
        public static XmlElement ReceiveRequest(HttpRequestBase httpRequest, out string relayState, out string signatureAlgorithm, out string signature)
        {
            return ReceiveRequest(httpRequest.RawUrl, out relayState, out signatureAlgorithm, out signature);
        }

        /// <summary>
        /// Receives a SAML request from HTTP redirect binding. No signature verification is performed. Client code can perform signature verification by calling the <see cref="SamlUtil.VerifySignature"/> method.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequest"/> which contains the SAML request.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="signatureAlgorithm">Outputs the signature algorithm used to sign the message or null if the message was not signed.</param>
        /// <param name="signature">Outputs the signature included in the message or null if the message was not signed.</param>
        /// <returns>The SAML request decoded from the HTTP request.</returns>
        public static XmlElement ReceiveRequest(HttpRequest httpRequest, out string relayState, out string signatureAlgorithm, out string signature)
        {
            return ReceiveRequest(httpRequest.RawUrl, out relayState, out signatureAlgorithm, out signature);
        }

        /// <summary>
        /// Receives a SAML request from HTTP redirect binding.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequestBase"/> which contains the SAML request.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="key">The key to use to check that the message is signed. Specify null if you want to always accept the message.</param>
        /// <param name="signed">Outputs true if the message is signed. </param>
        /// <returns>The SAML request decoded from the HTTP request.</returns>
        public static XmlElement ReceiveRequest(HttpRequestBase httpRequest, out string relayState, out bool signed, AsymmetricAlgorithm key)
        {
            return ReceiveRequest(httpRequest.RawUrl, out relayState, out signed, key);
        }

        /// <summary>
        /// Receives a SAML request from HTTP redirect binding.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequest"/> which contains the SAML request.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="key">The key to use to check that the message is signed. Specify null if you want to always accept the message.</param>
        /// <param name="signed">Outputs true if the message is signed. </param>
        /// <returns>The SAML request decoded from the HTTP request.</returns>
        public static XmlElement ReceiveRequest(HttpRequest httpRequest, out string relayState, out bool signed, AsymmetricAlgorithm key)
        {
            return ReceiveRequest(httpRequest.RawUrl, out relayState, out signed, key);
        }

        /// <summary>
        /// Receives a SAML request from HTTP redirect binding. No signature verification is performed. Client code can perform signature verification by calling the <see cref="SamlUtil.VerifySignature"/> method.
        /// </summary>
        /// <param name="rawUrl">The raw url which contains the SAML request.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="signatureAlgorithm">Outputs the signature algorithm used to sign the message or null if the message was not signed.</param>
        /// <param name="signature">Outputs the signature included in the message or null if the message was not signed.</param>
        /// <returns>The SAML request decoded from the HTTP request.</returns>
        public static XmlElement ReceiveRequest(string rawUrl, out string relayState, out string signatureAlgorithm, out string signature)
        {
            return ReceiveRequest(rawUrl, "SAMLRequest", null, out relayState, out signatureAlgorithm, out signature);
        }

        /// <summary>
        /// Receives a SAML request from HTTP redirect binding. The signature is verified only if a key is specified.
        /// </summary>
        /// <param name="rawUrl">The raw url which contains the SAML request.</param>
        /// <param name="messageQueryName">the name of the query</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="signatureAlgorithm">Outputs the signature algorithm used to sign the message or null if the message was not signed.</param>
        /// <param name="signature">Outputs the signature included in the message or null if the message was not signed.</param>
        /// <param name="key">The key to use to verify the signature, if the message is signed. Specify null to skip the verification.</param>
        /// <returns>The SAML request decoded from the HTTP request.</returns>
        public static XmlElement ReceiveRequest(string rawUrl, string messageQueryName, AsymmetricAlgorithm key, out string relayState, out string signatureAlgorithm, out string signature)
        {
            SamlTrace.Log(LogLevel.Verbose, "Receiving request over HTTP Redirect.");
            SamlTrace.Log(LogLevel.Verbose, rawUrl);

            XmlElement samlMessage = ParseQueryString(rawUrl, messageQueryName, key, out relayState, out signatureAlgorithm, out signature);

            SamlTrace.Log(LogLevel.Verbose, "Received request over HTTP Redirect, samlMessage={0}, relayState={1}, signatureAlgorithm={2}, signature={3}",
                          samlMessage.OuterXml, relayState, signatureAlgorithm, signature);

            return samlMessage;
        }
        #endregion

        #region Check signature is false

        /// <summary>
        /// Receives a SAML request from HTTP redirect binding.
        /// </summary>
        /// <param name="rawUrl">The raw url which contains the SAML request.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="signed">Outputs true if the message is signed.</param>
        /// <param name="key">The key to use to check that the message is signed. Specify null if you want to always accept the message.</param>
        /// <returns>The SAML request decoded from the HTTP request.</returns>
        public static XmlElement ReceiveRequest(string rawUrl, out string relayState, out bool signed, AsymmetricAlgorithm key)
        {
            string signatureAlgorithm, signature;
            XmlElement samlMessage = ReceiveRequest(rawUrl, out relayState, out signatureAlgorithm, out signature);
            signed = !string.IsNullOrEmpty(signature);
            if (signed && key != null)
            {
                ValidateRequestSignature(rawUrl, signatureAlgorithm, signature, key);
            }
            return samlMessage;
        }

        /// <summary>
        /// Verifies the signature of a received SAML request received via HTTP redirect binding.
        /// </summary>
        /// <param name="redirectUrl">The redirect URL used for the signature calculation.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="key">The key to use for the signature verification.</param>
        public static void ValidateRequestSignature(string redirectUrl, string signatureAlgorithm,
                                                    string signature, AsymmetricAlgorithm key)
        {
            if (!string.IsNullOrEmpty(signature))
            {
                CheckSignatureAlgorithm(key, signatureAlgorithm);
                CheckSignature("SAMLRequest", redirectUrl, signature, key, signatureAlgorithm);
            }
        }

        /// <summary>
        /// Verifies the signature of a received SAML request received via HTTP redirect binding.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequestBase"/> used for the signature calculation.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="key">The key to use for the signature verification.</param>
        public static void ValidateRequestSignature(HttpRequestBase httpRequest, string signatureAlgorithm,
                                                    string signature, AsymmetricAlgorithm key)
        {
            ValidateRequestSignature(httpRequest.RawUrl, signatureAlgorithm, signature, key);
        }

        /// <summary>
        /// Verifies the signature of a received SAML request received via HTTP redirect binding.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequest"/> used for the signature calculation.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="key">The key to use for the signature verification.</param>
        public static void ValidateRequestSignature(HttpRequest httpRequest, string signatureAlgorithm,
                                                    string signature, AsymmetricAlgorithm key)
        {
            ValidateRequestSignature(httpRequest.RawUrl, signatureAlgorithm, signature, key);
        }
        #endregion
        #endregion

        #region SendResponse
        private static string CreateResponseRedirectURL(string baseUrl, XmlElement samlMessage, string relayState,
                                               AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            var queryString = CreateQueryString("SAMLResponse", samlMessage, relayState, key, signatureAlgorithm);
            string redirectURL = SamlUtil.GenerateRedirectURL(baseUrl, queryString);

            SamlTrace.Log(LogLevel.Verbose, "Redirect URL: {0}", redirectURL);

            return redirectURL;
        }

        private static string CreateResponseRedirectURL(string baseUrl, XmlElement samlMessage, string relayState,
                                       AsymmetricAlgorithm key)
        {
            return CreateResponseRedirectURL(baseUrl, samlMessage, relayState, key, null);
        }
        
        /// <summary>
        /// Sends a SAML response over HTTP redirect binding.
        /// </summary>
        /// <param name="httpResponse">The <see cref="HttpResponseBase"/> to be used to send the response.</param>
        /// <param name="baseUrl">The base URL for the response to send. It is the destination URL for the response.</param>
        /// <param name="samlMessage">The SAML response to send.</param>
        /// <param name="relayState">The relay state to include.</param>
        /// <param name="key">The key to use to sign the message. The type of the key determines the signature algorithm.</param>
        /// <param name="signatureAlgorithm">The signature algorithm, if it is null, the signature algorithm is determined from the key type.</param>
        public static void SendResponse(HttpResponseBase httpResponse, string baseUrl, XmlElement samlMessage, string relayState,
                                        AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            SamlTrace.Log(LogLevel.Verbose,
                          "Sending response over HTTP Redirect, baseURL={0}, samlMessage={1}, relayState={2}", baseUrl,
                          samlMessage.OuterXml, relayState);

            SamlUtil.Redirect(httpResponse, CreateResponseRedirectURL(baseUrl, samlMessage, relayState, key, signatureAlgorithm));

            SamlTrace.Log(LogLevel.Verbose, "Response sent over HTTP Redirect");
        }
        /// <summary>
        /// Sends a SAML response over HTTP redirect binding.
        /// </summary>
        /// <param name="httpResponse">The <see cref="HttpResponse"/> to be used to send the response.</param>
        /// <param name="baseUrl">The base URL for the response to send. It is the destination URL for the response.</param>
        /// <param name="samlMessage">The SAML response to send.</param>
        /// <param name="relayState">The relay state to include.</param>
        /// <param name="key">The key to use to sign the message. The type of the key determines the signature algorithm.</param>
        /// <param name="signatureAlgorithm">The signature algorithm, if it is null, the signature algorithm is determined from the key type.</param>
        public static void SendResponse(HttpResponse httpResponse, string baseUrl, XmlElement samlMessage,
                                        string relayState, AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            SamlTrace.Log(LogLevel.Verbose,
                          string.Format("Sending response over HTTP Redirect, baseURL={0}, samlMessage={1}, relayState={2}", baseUrl,
                          samlMessage.OuterXml, relayState));

            SamlUtil.Redirect(httpResponse, CreateResponseRedirectURL(baseUrl, samlMessage, relayState, key, signatureAlgorithm));

            SamlTrace.Log(LogLevel.Verbose, "Response sent over HTTP Redirect");
        }
        /// <summary>
        /// Sends a SAML response over HTTP redirect binding.
        /// </summary>
        /// <param name="httpResponse">The <see cref="HttpResponseBase"/> to be used to send the response.</param>
        /// <param name="baseUrl">The base URL for the response to send. It is the destination URL for the response.</param>
        /// <param name="samlMessage">The SAML response to send.</param>
        /// <param name="relayState">The relay state to include.</param>
        /// <param name="key">The key to use to sign the message. The type of the key determines the signature algorithm.</param>
        public static void SendResponse(HttpResponseBase httpResponse, string baseUrl, XmlElement samlMessage,
                                        string relayState, AsymmetricAlgorithm key)
        {
            SendResponse(httpResponse, baseUrl, samlMessage, relayState, key, null);
        }
        /// <summary>
        /// Sends a SAML response over HTTP redirect binding.
        /// </summary>
        /// <param name="httpResponse">The <see cref="HttpResponse"/> to be used to send the response.</param>
        /// <param name="baseUrl">The base URL for the response to send. It is the destination URL for the response.</param>
        /// <param name="samlMessage">The SAML response to send.</param>
        /// <param name="relayState">The relay state to include.</param>
        /// <param name="key">The key to use to sign the message. The type of the key determines the signature algorithm.</param>
        public static void SendResponse(HttpResponse httpResponse, string baseUrl, XmlElement samlMessage,
                                        string relayState, AsymmetricAlgorithm key)
        {
            SendResponse(httpResponse, baseUrl, samlMessage, relayState, key, null);
        }
        #endregion

        #region ReceiveResponse
        /// <summary>
        /// Receives a SAML response from HTTP redirect binding. No signature verification is performed. Client code can perform signature verification by calling the <see cref="SamlUtil.VerifySignature"/> method.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequestBase"/> which contains the SAML response.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="signatureAlgorithm">Outputs the signature algorithm used to sign the message or null if the message was not signed.</param>
        /// <param name="signature">Outputs the signature included in the message or null if the message was not signed.</param>
        /// <returns>The SAML response decoded from the HTTP request.</returns>
        public static XmlElement ReceiveResponse(HttpRequestBase httpRequest, out string relayState, out string signatureAlgorithm, out string signature)
        {
            SamlTrace.Log(LogLevel.Verbose, "Receiving response over HTTP Redirect.");
            SamlTrace.Log(LogLevel.Verbose, httpRequest);

            XmlElement samlMessage = ParseQueryString(httpRequest.RawUrl, "SAMLResponse", null, out relayState, out signatureAlgorithm, out signature);

            SamlTrace.Log(LogLevel.Verbose, "Received response over HTTP Redirect, samlMessage={0}, relayState={1}, signatureAlgorithm={2}, signature={3}",
                          samlMessage.OuterXml, relayState, signatureAlgorithm, signature);

            return samlMessage;
        }
        /// <summary>
        /// Receives a SAML response from HTTP redirect binding. No signature verification is performed. Client code can perform signature verification by calling the <see cref="SamlUtil.VerifySignature"/> method.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequest"/> which contains the SAML response.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="signatureAlgorithm">Outputs the signature algorithm used to sign the message or null if the message was not signed.</param>
        /// <param name="signature">Outputs the signature included in the message or null if the message was not signed.</param>
        /// <returns>The SAML response decoded from the HTTP request.</returns>
        public static XmlElement ReceiveResponse(HttpRequest httpRequest, out string relayState, out string signatureAlgorithm, out string signature)
        {
            SamlTrace.Log(LogLevel.Verbose, "Receiving response over HTTP Redirect.");
            SamlTrace.Log(LogLevel.Verbose, httpRequest);

            XmlElement samlMessage = ParseQueryString(httpRequest.RawUrl, "SAMLResponse", null, out relayState, out signatureAlgorithm, out signature);

            SamlTrace.Log(LogLevel.Verbose, "Received response over HTTP Redirect, samlMessage={0}, relayState={1}, signatureAlgorithm={2}, signature={3}",
                          samlMessage.OuterXml, relayState, signatureAlgorithm, signature);

            return samlMessage;
        }
        /// <summary>
        /// Receives a SAML response from HTTP redirect binding.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequestBase"/> which contains the SAML response.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="key">The key to use to check that the message is signed. Specify null if you want to always accept the message.</param>
        /// <param name="signed">Outputs true if the message is signed. </param>
        /// <returns>The SAML response decoded from the HTTP request.</returns>
        public static XmlElement ReceiveResponse(HttpRequestBase httpRequest, out string relayState, out bool signed, AsymmetricAlgorithm key)
        {
            string signatureAlgorithm, signature;
            XmlElement samlResponse = ReceiveResponse(httpRequest, out relayState, out signatureAlgorithm, out signature);
            signed = !string.IsNullOrEmpty(signature);
            if (signed && key != null)
            {
                ValidateResponseSignature(httpRequest, signatureAlgorithm, signature, key);
            }
            return samlResponse;
        }
        /// <summary>
        /// Receives a SAML response from HTTP redirect binding.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequest"/> which contains the SAML response.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="key">The key to use to check that the message is signed. Specify null if you want to always accept the message.</param>
        /// <param name="signed">Outputs true if the message is signed. </param>
        /// <returns>The SAML response decoded from the HTTP request.</returns>
        public static XmlElement ReceiveResponse(HttpRequest httpRequest, out string relayState, out bool signed, AsymmetricAlgorithm key)
        {
            string signatureAlgorithm, signature;
            XmlElement samlResponse = ReceiveResponse(httpRequest, out relayState, out signatureAlgorithm, out signature);
            signed = !string.IsNullOrEmpty(signature);
            if (signed && key != null)
            {
                ValidateResponseSignature(httpRequest, signatureAlgorithm, signature, key);
            }
            return samlResponse;
        }

        /// <summary>
        /// Verifies the signature of a received SAML response received via HTTP redirect binding.
        /// </summary>
        /// <param name="redirectUrl">The redirect URL used for the signature calculation.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="key">The key to use for the signature verification.</param>
        public static void ValidateResponseSignature(string redirectUrl, string signatureAlgorithm,
                                                     string signature, AsymmetricAlgorithm key)
        {
            if (!string.IsNullOrEmpty(signature))
            {
                CheckSignatureAlgorithm(key, signatureAlgorithm);
                CheckSignature("SAMLResponse", redirectUrl, signature, key, signatureAlgorithm);
            }
        }

        /// <summary>
        /// Verifies the signature of a received SAML response received via HTTP redirect binding.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequestBase"/> used for the signature calculation.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="key">The key to use for the signature verification.</param>
        public static void ValidateResponseSignature(HttpRequestBase httpRequest, string signatureAlgorithm,
                                                     string signature, AsymmetricAlgorithm key)
        {
            if (!string.IsNullOrEmpty(signature))
            {
                CheckSignatureAlgorithm(key, signatureAlgorithm);
                CheckSignature("SAMLResponse", httpRequest.RawUrl, signature, key, signatureAlgorithm);
            }
        }

        /// <summary>
        /// Verifies the signature of a received SAML response received via HTTP redirect binding.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequest"/> used for the signature calculation.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="key">The key to use for the signature verification.</param>
        public static void ValidateResponseSignature(HttpRequest httpRequest, string signatureAlgorithm,
                                                     string signature, AsymmetricAlgorithm key)
        {
            if (!string.IsNullOrEmpty(signature))
            {
                CheckSignatureAlgorithm(key, signatureAlgorithm);
                CheckSignature("SAMLResponse", httpRequest.RawUrl, signature, key, signatureAlgorithm);
            }
        }
        #endregion

        #region ReceiveMessage
        #region Signature Algorithm Specified

        /// <summary>
        /// Receives a SAML request or response from HTTP redirect binding. No signature verification is performed. Client code can perform signature verification by calling the <see cref="SamlUtil.VerifySignature"/> method.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequestBase"/> which contains the SAML request or response.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="signatureAlgorithm">Outputs the signature algorithm used to sign the message or null if the message was not signed.</param>
        /// <param name="signature">Outputs the signature included in the message or null if the message was not signed.</param>
        /// <param name="isRequest">Outputs whether the message is a SAML request or response.</param>
        /// <returns>The SAML request decoded from the HTTP request.</returns>
        public static XmlElement ReceiveMessage(HttpRequestBase httpRequest, out string relayState, out string signatureAlgorithm,
                                                out string signature, out bool isRequest)
        {
            SamlTrace.Log(LogLevel.Verbose, "Determining HTTP Redirect message type");

            string param = SamlUtil.GetHttpRequestParameterValue(httpRequest, "SAMLRequest");
            if (!string.IsNullOrEmpty(param))
            {
                isRequest = true;
                return ReceiveRequest(httpRequest, out relayState, out signatureAlgorithm, out signature);
            }
            param = SamlUtil.GetHttpRequestParameterValue(httpRequest, "SAMLResponse");
            if (!string.IsNullOrEmpty(param))
            {
                isRequest = false;
                return ReceiveResponse(httpRequest, out relayState, out signatureAlgorithm, out signature);
            }

            SamlTrace.Log(LogLevel.Verbose, httpRequest);
            throw new SamlException(SamlExceptionStatus.NoSamlMessageQueryStringParameter);
        }

        /// <summary>
        /// Receives a SAML request or response from HTTP redirect binding. No signature verification is performed. Client code can perform signature verification by calling the <see cref="SamlUtil.VerifySignature"/> method.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequest"/> which contains the SAML request or response.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="signatureAlgorithm">Outputs the signature algorithm used to sign the message or null if the message was not signed.</param>
        /// <param name="signature">Outputs the signature included in the message or null if the message was not signed.</param>
        /// <param name="isRequest">Outputs whether the message is a SAML request or response.</param>
        /// <returns>The SAML request decoded from the HTTP request.</returns>
        public static XmlElement ReceiveMessage(HttpRequest httpRequest, out string relayState, out string signatureAlgorithm,
                                                out string signature, out bool isRequest)
        {
            SamlTrace.Log(LogLevel.Verbose, "Determining HTTP Redirect message type");

            string param = SamlUtil.GetHttpRequestParameterValue(httpRequest, "SAMLRequest");
            if (!string.IsNullOrEmpty(param))
            {
                isRequest = true;
                return ReceiveRequest(httpRequest, out relayState, out signatureAlgorithm, out signature);
            }
            param = SamlUtil.GetHttpRequestParameterValue(httpRequest, "SAMLResponse");
            if (!string.IsNullOrEmpty(param))
            {
                isRequest = false;
                return ReceiveResponse(httpRequest, out relayState, out signatureAlgorithm, out signature);
            }

            SamlTrace.Log(LogLevel.Verbose, httpRequest);
            throw new SamlException(SamlExceptionStatus.NoSamlMessageQueryStringParameter);
        }
        #endregion

        #region Check Signature is used
        /// <summary>
        /// Receives a SAML request or response from HTTP redirect binding.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequestBase"/> which contains the SAML request or response.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="isRequest">Outputs whether the message is a SAML request or response.</param>
        /// <param name="signed">Outputs true if the message is signed.</param>
        /// <param name="key">The key to use to check that the message is signed. Specify null if you want to always accept the message.</param>
        /// <returns>The SAML request decoded from the HTTP request.</returns>
        public static XmlElement ReceiveMessage(HttpRequestBase httpRequest, out string relayState, out bool isRequest, out bool signed, AsymmetricAlgorithm key)
        {
            string signatureAlgorithm, signature;
            XmlElement samlMessage = ReceiveMessage(httpRequest, out relayState, out signatureAlgorithm, out signature, out isRequest);
            signed = !string.IsNullOrEmpty(signature);
            if (signed && key != null)
            {
                if (isRequest)
                {
                    ValidateRequestSignature(httpRequest, signatureAlgorithm, signature, key);
                }
                else
                {
                    ValidateResponseSignature(httpRequest, signatureAlgorithm, signature, key);
                }
            }
            return samlMessage;
        }

        /// <summary>
        /// Receives a SAML request or response from HTTP redirect binding.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequest"/> which contains the SAML request or response.</param>
        /// <param name="relayState">Outputs the relay state included in the message.</param>
        /// <param name="isRequest">Outputs whether the message is a SAML request or response.</param>
        /// <param name="signed">Outputs true if the message is signed.</param>
        /// <param name="key">The key to use to check that the message is signed. Specify null if you want to always accept the message.</param>
        /// <returns>The SAML request decoded from the HTTP request.</returns>
        public static XmlElement ReceiveMessage(HttpRequest httpRequest, out string relayState, out bool isRequest, out bool signed, AsymmetricAlgorithm key)
        {
            string signatureAlgorithm, signature;
            XmlElement samlMessage = ReceiveMessage(httpRequest, out relayState, out signatureAlgorithm, out signature, out isRequest);
            signed = !string.IsNullOrEmpty(signature);
            if (signed && key != null)
            {
                if (isRequest)
                {
                    ValidateRequestSignature(httpRequest, signatureAlgorithm, signature, key);
                }
                else
                {
                    ValidateResponseSignature(httpRequest, signatureAlgorithm, signature, key);
                }
            }
            return samlMessage;
        }
        #endregion
        #endregion
    }
}
