/*
 * Turns a SAML XML element into query-string parameters and back. On encode, the element is
 * deflated and base64 encoded, and RelayState is added when given. With a key, the parameters are
 * also signed, and SigAlg and Signature are appended. Decode reverses this by inflating the named
 * parameter into an XML element. When both a Signature parameter and a verification key are
 * present, it checks the algorithm against the key type and verifies the signature over the
 * rebuilt parameter string. Signing and verifying share GetSignatureHash, so both sides map an
 * algorithm URI to the same hash.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Xml.XPath;
using System.Web;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Collections.Specialized;
using System.Security;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
    using KeyInfo = System.Security.Cryptography.Xml.KeyInfo;
    using KeyInfoX509Data = System.Security.Cryptography.Xml.KeyInfoX509Data;
    using KeyInfoName = System.Security.Cryptography.Xml.KeyInfoName;

    /// <summary>
    /// Defines SAML HTTP binding methods.
    /// </summary>
    internal static class HttpPostBinding
    {
        #region Private methods

        /// <summary>
        /// Deflates and base64 encodes the XML element.
        /// </summary>
        /// <param name="element">The XML element to encode.</param>
        /// <returns>The encoded element.</returns>
        private static string EncodeElement(XmlElement element)
        {
            // The UTF-8 bytes of the full outer XML, start tag included, are raw-deflated with no
            // zlib header before base64.
            string xml = element.OuterXml;
            if (Util.Debug) Util.Write("SAML message to encode: " + xml);
            byte[] data = System.Text.Encoding.UTF8.GetBytes(xml);

            using (MemoryStream output = new MemoryStream())
            {
                // The DeflateStream must be disposed before output.ToArray, because disposing
                // writes the final compressed block. Reading any earlier would give truncated
                // data.
                using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress))
                {
                    deflate.Write(data, 0, data.Length);
                }

                string encoded = Convert.ToBase64String(output.ToArray());
                if (Util.Debug) Util.Write("Encoded message: " + encoded);
                return encoded;
            }
        }

        /// <summary>
        /// Gets signature hash.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <returns>Signature hash.</returns>
        private static HashAlgorithm GetSignatureHash(AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            // Without an explicit algorithm, the key type picks a SHA-1 URI. Any other key type
            // throws before the switch.
            if (string.IsNullOrEmpty(signatureAlgorithm))
            {
                if (key is DSACryptoServiceProvider) signatureAlgorithm = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
                else if (key is RSACryptoServiceProvider) signatureAlgorithm = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                else
                {
                    throw new SamlException(
                        "The key type is not supported: " + key.GetType().FullName);

                }
            }
            if (Util.Debug) Util.Write(string.Format("Signature algorithm: {0}", signatureAlgorithm));
            HashAlgorithm hash = null;

            switch (signatureAlgorithm)
            {
                // DSA yields a null hash. DSA signing and verifying never ask for a hash, since
                // DSACryptoServiceProvider applies SHA-1 itself, and on decode
                // CheckSignatureAlgorithm keeps RSA keys away from this case.
                case "http://www.w3.org/2000/09/xmldsig#dsa-sha1":
                    break;
                case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                    hash = new SHA1CryptoServiceProvider();
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":
                    hash = new SHA256Managed();
                    break;
                // Example: rsa-sha256 yields SHA256Managed, while an unlisted URI throws a
                // SamlException naming it.
                default:
                    throw new SamlException("The signature algorithm is not supported: " + signatureAlgorithm);
            }
            return hash;
        }


        /// <summary>
        /// Signs the data.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="buffer">The data to sign.</param>
        /// <returns>The signature.</returns>
        private static byte[] Sign(AsymmetricAlgorithm key, string signatureAlgorithm, byte[] buffer)
        {
            byte[] signature;

            try
            {
                if (Util.Debug) Util.Write("Data to generate signature: ", buffer);
                // DSA keys sign with their built-in SHA-1 and ignore signatureAlgorithm. RSA keys
                // hash the buffer with the algorithm chosen by GetSignatureHash.
                if (key is DSACryptoServiceProvider) signature = ((DSACryptoServiceProvider)key).SignData(buffer);
                else if (key is RSACryptoServiceProvider)
                    signature = ((RSACryptoServiceProvider)key).SignData(buffer, GetSignatureHash(key, signatureAlgorithm));
                else
                {
                    throw new SamlException(
                        SamlExceptionStatus.KeyTypeIsNotSupported, key.GetType().FullName);
                }

            }
            catch (Exception exc)
            {
                // Every failure, including the unsupported-key SamlException just thrown, is
                // wrapped as FailedToGenerateXmlSignature with the cause as the inner exception.
                throw new SamlException(exc,
                    SamlExceptionStatus.FailedToGenerateXmlSignature);
            }

            return signature;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Encodes the specified parameter for HTTP redirect binding.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="element">The XML element to encode.</param>
        /// <param name="relayState">State of the relay.</param>
        /// <param name="signingKey">The signing key.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <returns>The query string parameters.</returns>
        public static NameValueCollection Encode(string parameterName, XmlElement element, string relayState, AsymmetricAlgorithm signingKey, string signatureAlgorithm)
        {
            // Example: with a relay state, an RSA key and no algorithm, the result holds the
            // parameter, RelayState, SigAlg set to the rsa-sha1 URI, and Signature.
            NameValueCollection result = new NameValueCollection();
            // The encoded element is added first. CheckSignature rebuilds the parameters in the
            // same order (parameter, RelayState, SigAlg), so both sides sign identical text.
            result.Add(parameterName, EncodeElement(element));

            // An empty relay state is treated as absent and is not sent.
            if (!string.IsNullOrEmpty(relayState))
            {
                result.Add("RelayState", relayState);
            }
            if (signingKey != null)
            {
                // This is the same default as in GetSignatureHash, resolved here so the chosen URI
                // can be sent as SigAlg before signing.
                if (string.IsNullOrEmpty(signatureAlgorithm))
                {
                    if (signingKey is DSACryptoServiceProvider) signatureAlgorithm = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
                    else if (signingKey is RSACryptoServiceProvider) signatureAlgorithm = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                    else
                    {
                        throw new SamlException(
                            SamlExceptionStatus.KeyTypeIsNotSupported, signingKey.GetType().FullName);

                    }
                }
                result.Add("SigAlg", signatureAlgorithm);
                // The signature covers the parameters added so far, serialized by Util.ToString.
                // Signature is added afterwards, so it is not part of the signed text.
                byte[] signature = Sign(signingKey, signatureAlgorithm, System.Text.Encoding.UTF8.GetBytes(Util.ToString(result)));
                result.Add("Signature", Convert.ToBase64String(signature));
            }
            // Without a key, the collection holds only the message and the optional RelayState,
            // unsigned.
            if (Util.Debug) Util.Write("HTTP redirect query string: " + result);

            return result;
        }

        /// <summary>
        /// Decode the received XML element.
        /// </summary>
        /// <param name="encodedElement">The encoded element.</param>
        /// <returns>Decoded XML element.</returns>
        private static XmlElement DecodeElement(string encodedElement)
        {
            if (Util.Debug) Util.Write("SAML message to decode: " + encodedElement);
            byte[] decodedBytes;

            try
            {
                // Bad base64 is reported as FailedToConvertHttpRedirectEncodedMessage, with the
                // format error as the inner exception.
                decodedBytes = Convert.FromBase64String(encodedElement);
            }
            catch (Exception exc)
            {
                throw new SamlException(exc, SamlExceptionStatus.FailedToConvertHttpRedirectEncodedMessage);
            }

            // Inflates in 1024-byte chunks until Read returns 0, because the inflated size is not
            // known in advance.
            byte[] buffer = new byte[1024];
            using (MemoryStream output = new MemoryStream())
            {
                using (MemoryStream input = new MemoryStream(decodedBytes))
                {
                    using (DeflateStream inflate = new DeflateStream(input, CompressionMode.Decompress))
                    {
                        int read;
                        while ((read = inflate.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            output.Write(buffer, 0, read);
                        }
                    }
                }

                // The inflated bytes are read as UTF-8, matching how EncodeElement produced them.
                string xml = System.Text.Encoding.UTF8.GetString(output.ToArray());
                if (Util.Debug) Util.Write("Decoded SAML message: " + xml);

                XmlDocument doc = new XmlDocument();
                // Whitespace is kept as received, and with no XmlResolver, external resources are
                // not fetched while loading.
                doc.PreserveWhitespace = true;
                doc.XmlResolver = null;
                doc.LoadXml(xml);
                // Returns the root element of the newly loaded XmlDocument.
                return doc.DocumentElement;
            }
        }



        /// <summary>
        /// Checks the signing algorithm for support.
        /// </summary>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="cryptoKey">The crypto key.</param>
        private static void CheckSignatureAlgorithm(string signatureAlgorithm, AsymmetricAlgorithm cryptoKey)
        {
            if (Util.Debug) Util.Write("CheckSignatureAlgorithm - Signature algorithm: " + signatureAlgorithm);

            // A signed message without SigAlg fails here, before any verification.
            if (string.IsNullOrEmpty(signatureAlgorithm))
            {
                throw new SamlException(SamlExceptionStatus.MissingSignatureAlgorithm);

            }
            // find out which provider to use
            switch (signatureAlgorithm)
            {
                case "http://www.w3.org/2000/09/xmldsig#dsa-sha1":
                    if (!(cryptoKey is DSACryptoServiceProvider)) throw new SamlException(
                    SamlExceptionStatus.KeyTypeDoesNotMatchTheSignatureAlgorithm);
                    break;
                case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                // Both RSA URIs need an RSA key. Example: rsa-sha256 with a DSA key throws the
                // mismatch error.
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":

                    if (!(cryptoKey is RSACryptoServiceProvider)) throw new SamlException("The key type does not match the signature algorithm");
                    break;
                default:

                    throw new SamlException(
                        SamlExceptionStatus.SignatureAlgorithmIsNotSupported);
            }
        }

        /// <summary>
        /// Verifies the signature.
        /// </summary>
        /// <param name="key">The asymmetric key.</param>
        /// <param name="signedData">The signed data.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <returns><b>True</b> if the signature is verified, <b>false</b> otherwise.</returns>
        private static bool VerifySignature(AsymmetricAlgorithm key, byte[] signedData, byte[] signature, string signatureAlgorithm)
        {
            bool verified;
            try
            {
                if (Util.Debug)
                {
                    Util.Write("RedirectBindingVerifySignature - Verifying signature");
                    Util.Write("Signed data:", signedData);
                    Util.Write("Signature:", signature);
                }
                // find out which provider to use
                if (key is DSACryptoServiceProvider)
                {
                    // The key's runtime type, not signatureAlgorithm, picks the provider. When
                    // called from Decode, CheckSignatureAlgorithm has already matched the two.
                    verified = ((DSACryptoServiceProvider)key).VerifyData(signedData, signature);
                }
                else if (key is RSACryptoServiceProvider)
                {
                    // Example: rsa-sha1 verifies with SHA1CryptoServiceProvider, the same hash
                    // that Sign used.
                    verified = ((RSACryptoServiceProvider)key).VerifyData(signedData, GetSignatureHash(key, signatureAlgorithm), signature);

                }
                else
                {
                    throw new SamlException( SamlExceptionStatus.KeyTypeIsNotSupported);
                }
                if (Util.Debug) Util.Write("RedirectBindingVerifySignature - Signature verification result: " + verified);
            }
            catch (SamlException)
            {
                // SamlException passes through unchanged so its status is kept. Other failures
                // become FailedToVerifyTheXmlSignature.
                throw;
            }
            catch (Exception exc)
            {

                throw new SamlException(exc, SamlExceptionStatus.FailedToVerifyTheXmlSignature);
            }

            return verified;
        }
        /// <summary>
        /// Checks the redirect signature.
        /// </summary>
        /// <param name="queryString">The query string.</param>
        /// <param name="encodedSignature">The encoded signature.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="verificationKey">The verification key.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        private static void CheckSignature(string queryString, string encodedSignature, string parameterName, AsymmetricAlgorithm verificationKey, string signatureAlgorithm)
        {
            byte[] signature;
            try
            {
                // Base64 errors in the signature become FailedToConvertHttpRedirectSignature.
                signature = Convert.FromBase64String(encodedSignature);
            }
            catch (Exception exc)
            {
                throw new SamlException(exc, SamlExceptionStatus.FailedToConvertHttpRedirectSignature);
            }

            // The signed text is rebuilt from the raw query string, not from the decoded element.
            // It keeps only the message parameter, RelayState when present, and SigAlg, in the
            // order Encode signs them. Other parameters, including Signature, are left out.
            NameValueCollection nvc = Util.ParseQueryString(queryString, false);
            NameValueCollection newqs = new NameValueCollection();
            newqs.Add(parameterName, nvc[parameterName]);
            if (nvc["RelayState"] != null) newqs.Add("RelayState", nvc["RelayState"]);
            // SigAlg is always added, since CheckSignatureAlgorithm has already rejected a missing
            // one.
            newqs.Add("SigAlg", nvc["SigAlg"]);

            // Example: a query with SAMLRequest, RelayState, SigAlg and Signature yields the
            // string of the first three parameters, and their UTF-8 bytes are what gets verified.
            string signedData = Util.ToString(newqs, false);
            if (Util.Debug) Util.Write("CheckSignature - Signed data: " + signedData);
            byte[] signedDataBytes = System.Text.Encoding.UTF8.GetBytes(signedData);
            // A false result and a thrown non-SAML failure both reach the caller as a
            // SamlException with FailedToVerifyTheXmlSignature.
            if (!VerifySignature(verificationKey, signedDataBytes, signature, signatureAlgorithm))
            {
                throw new SamlException(SamlExceptionStatus.FailedToVerifyTheXmlSignature);
            }
            Util.Write("CheckSignature - HTTP redirect signature verified successfully.");
        }

        /// <summary>
        /// Parses the query string.
        /// </summary>
        /// <param name="queryString">The query string.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="verificationKey">The verification key.</param>
        /// <param name="relayState">State of the relay.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signature">The signature.</param>
        public static XmlElement Decode(string queryString, string parameterName, AsymmetricAlgorithm verificationKey,  out string relayState, out string signatureAlgorithm, out string signature)
        {
            // Uses the one-argument parse, unlike CheckSignature, which parses the same string
            // again with false before rebuilding the signed text.
            NameValueCollection nvc = Util.ParseQueryString(queryString);

            string encodedElement = nvc[parameterName];
            // A missing or empty message parameter throws, naming the parameter.
            if (string.IsNullOrEmpty(encodedElement))
            {
                throw new SamlException(SamlExceptionStatus.QueryStringDoesNotContainParameter, parameterName);

            }
            // The element is decoded before any signature check, so a malformed message fails
            // first even when it is signed.
            XmlElement element = DecodeElement(encodedElement);
            string rs = nvc["RelayState"];
            if (Util.Debug) Util.Write("ParseQueryString - Relay state: " + rs);

            signatureAlgorithm = nvc["SigAlg"];
            if (Util.Debug) Util.Write(string.Format("Signature algorithm: {0}", signatureAlgorithm));

            string sig = nvc["Signature"];
            if (Util.Debug) Util.Write("ParseQueryString - Signature: " + sig);

            // The signature is checked only when Signature is non-empty and a key is supplied.
            // Otherwise the element is returned with the raw SigAlg and Signature values for the
            // caller to handle.
            bool hasSignature = !string.IsNullOrEmpty(sig);
            if (hasSignature && verificationKey != null)
            {
                CheckSignatureAlgorithm(signatureAlgorithm, verificationKey);
                CheckSignature(queryString, sig, parameterName, verificationKey, signatureAlgorithm);
            }
            relayState = rs;

            signature = sig;
            return element;

        }

        #endregion

    }
}
