using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace ComponentPro.Saml
{
    /// <summary>
    /// Provides various utility methods.
    /// </summary>
    internal static class Util
    {
        /// <summary>
        /// Gets whether to display diagnostic output.
        /// </summary>
        internal static bool Debug
        {
            get { return false; }
        }

        /// <summary>
        /// Writes a debugging message to trace.
        /// </summary>
        /// <param name="message">Debugging message.</param>
        internal static void Write(string message)
        {
        }

        /// <summary>
        /// Writes a request to trace.
        /// </summary>
        /// <param name="httpRequest">Request.</param>
        internal static void Write(HttpRequest httpRequest)
        {
            Write(Stringify(httpRequest));
        }

        /// <summary>
        /// Converts a request to a string.
        /// </summary>
        /// <param name="httpRequest">Request.</param>
        /// <returns>Request string.</returns>
        internal static string Stringify(HttpRequest httpRequest)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("HTTP request:");
            sb.AppendFormat("{0} {1}{2} {3}",
                httpRequest.HttpMethod,
                httpRequest.Path,
                httpRequest.Url.Query,
                httpRequest.ServerVariables["SERVER_PROTOCOL"]);
            sb.AppendLine();
            sb.Append(httpRequest.ServerVariables["ALL_RAW"]);

            if (httpRequest.ContentLength > 0)
            {
                StreamReader readStream = new StreamReader(httpRequest.InputStream, Encoding.UTF8);
                sb.AppendLine();
                sb.Append(readStream.ReadToEnd());
                // The body is rewound so later readers of the request see it from the start. The
                // reader is left undisposed so the input stream stays open.
                httpRequest.InputStream.Seek(0, SeekOrigin.Begin);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Converts a request to a string.
        /// </summary>
        /// <param name="httpRequestBase">Request.</param>
        /// <returns>Request string.</returns>
        internal static string Stringify(HttpRequestBase httpRequestBase)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("HTTP request:");
            sb.AppendFormat("{0} {1}{2} {3}",
                httpRequestBase.HttpMethod,
                httpRequestBase.Path,
                httpRequestBase.Url.Query,
                httpRequestBase.ServerVariables["SERVER_PROTOCOL"]);
            sb.AppendLine();
            sb.Append(httpRequestBase.ServerVariables["ALL_RAW"]);

            if (httpRequestBase.ContentLength > 0)
            {
                StreamReader readStream = new StreamReader(httpRequestBase.InputStream, Encoding.UTF8);
                sb.AppendLine();
                sb.Append(readStream.ReadToEnd());
                // The body is rewound so later readers of the request see it from the start. The
                // reader is left undisposed so the input stream stays open.
                httpRequestBase.InputStream.Seek(0, SeekOrigin.Begin);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes a request to trace.
        /// </summary>
        /// <param name="httpRequestBase">HTTP request.</param>
        internal static void Write(HttpRequestBase httpRequestBase)
        {
            if (Debug)
            {
                Write(Stringify(httpRequestBase));
            }
        }

        /// <summary>
        /// Writes a debugging message with data to trace.
        /// </summary>
        /// <param name="message">Begin of debugging message.</param>
        /// <param name="data">Data.</param>
        internal static void Write(string message, byte[] data)
        {
            Write(message, data, data.Length);
        }

        /// <summary>
        /// Writes a debugging message with data to trace.
        /// </summary>
        /// <param name="message">Begin of debugging message.</param>
        /// <param name="data">Data.</param>
        /// <param name="length">Length of data to include.</param>
        internal static void Write(string message, byte[] data, int length)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(message);
            // Only the first length bytes are written. A length larger than the data throws
            // IndexOutOfRangeException.
            for (int i = 0; i < length; i++)
            {
                sb.AppendFormat(" {0:x2}", data[i]);
            }
            Write(sb.ToString());
        }

        /// <summary>
        /// Writes a debugging message with data to trace.
        /// </summary>
        /// <param name="format">Format string of debugging message.</param>
        /// <param name="args">Array of arguments.</param>
        internal static void Write(string format, params string[] args)
        {
            Write(string.Format(format, args));
        }

        /// <summary>
        /// Creates a symmetric key given an encryption method and a symmetric key.
        /// </summary>
        /// <param name="encryptionMethod">Encryption method.</param>
        /// <param name="key">Symmetric key.  May be null.</param>
        /// <returns>Symmetric key</returns>
        private static SymmetricAlgorithm CreateSymmetricKey(EncryptionMethod encryptionMethod, byte[] key)
        {
            if (encryptionMethod == null)
            {
                throw new SamlException(SamlExceptionStatus.NoDataEncryptionMethodHasBeenSpecified);
            }
            if (Debug)
            {
                Write("Creating symmetric key of type: " + encryptionMethod.KeyAlgorithm);
                if (key != null)
                {
                    Write("Number of symmetric key bytes: " + key.Length);
                }
            }

            SymmetricAlgorithm rijndael;
            int keySize;

            // The plain and key-wrap URIs of each cipher map to the same algorithm and key size.
            switch (encryptionMethod.KeyAlgorithm)
            {
                case EncryptedXml.XmlEncTripleDESUrl:
                case EncryptedXml.XmlEncTripleDESKeyWrapUrl:
                    rijndael = TripleDES.Create();
                    // A 192-bit key means TripleDES needs 24 key bytes.
                    rijndael.KeySize = 192;
                    break;
                case EncryptedXml.XmlEncAES128Url:
                case EncryptedXml.XmlEncAES128KeyWrapUrl:
                    rijndael = Rijndael.Create();
                    rijndael.KeySize = 128;
                    break;
                case EncryptedXml.XmlEncAES192Url:
                case EncryptedXml.XmlEncAES192KeyWrapUrl:
                    rijndael = Rijndael.Create();
                    rijndael.KeySize = 192;
                    break;
                case EncryptedXml.XmlEncAES256Url:
                case EncryptedXml.XmlEncAES256KeyWrapUrl:
                    rijndael = Rijndael.Create();
                    rijndael.KeySize = 256;
                    break;
                default:
                    throw new SamlException(SamlExceptionStatus.UnsupportedEncryptionAlgorithm, encryptionMethod.KeyAlgorithm);
            }

            if (key != null)
            {
                // The key length is checked in bits. For example, a 32-byte key gives 256 bits and
                // only passes for AES-256.
                keySize = key.Length * 8;
                if (keySize != rijndael.KeySize)
                {
                    throw new SamlException(SamlExceptionStatus.KeySizeDoesntMatchEncryptionMethod, keySize, encryptionMethod.KeyAlgorithm);
                }
                rijndael.Key = key;
            }

            return rijndael;
        }

        /// <summary>
        /// Determins whether the specified Xml element has a Signature child element.
        /// </summary>
        /// <param name="xmlElement">XML element.</param>
        /// <returns>True if XML element has a Signature child element, false otherwise.</returns>
        internal static bool HasXmlSignature(XmlElement xmlElement)
        {
            return GetXmlSignature(xmlElement) != null;
        }

        /// <summary>
        /// Creates an independent copy of the specified XML element.
        /// </summary>
        /// <remarks>
        /// Any referenced namespaces from the containing XML document
        /// are included in the copy.
        /// </remarks>
        /// <param name="xmlElement">XML element.</param>
        /// <returns>Copy of XML element.</returns>
        internal static XmlElement CreateCopyOfXmlElement(XmlElement xmlElement)
        {
            XmlDocument xmlDocument;
            XmlElement xmlElementCopy;

            // Copy all namespaces in scope as explicit namespace attributes of the
            // XML element so that the copy remains self-contained.
            XPathNavigator nav = xmlElement.CreateNavigator();
            // Every namespace in scope is written onto the source element itself as an explicit
            // xmlns attribute, so the source element is changed as well as copied. Without this
            // step, prefixes declared on ancestors would be unbound in the new document.
            IDictionary<string, string> namespaceScopes = nav.GetNamespacesInScope(System.Xml.XmlNamespaceScope.ExcludeXml);
            foreach (string prefix in namespaceScopes.Keys)
            {
                if (string.IsNullOrEmpty(prefix))
                {
                    xmlElement.SetAttribute("xmlns", namespaceScopes[prefix]);
                }
                else
                {
                    xmlElement.SetAttribute(string.Format("xmlns:{0}", prefix), namespaceScopes[prefix]);
                }
            }

            // Create an independent copy of the authentication assertion or response.
            xmlDocument = Util.CreateXmlDocument();
            // ImportNode with deep=true copies the whole subtree into the new document. The copy
            // becomes that document's root, so it no longer depends on the original owner
            // document.
            xmlDocument.AppendChild(xmlDocument.ImportNode(xmlElement, true));
            xmlElementCopy = xmlDocument.DocumentElement;

            return xmlElementCopy;
        }

        /// <summary>
        /// Encrypts the specified XML element using an asymmetric key with the specified
        /// public key (in a key info object).
        /// </summary>
        /// <param name="xmlElement">XML element.</param>
        /// <param name="privateKey">Private key whose public key is used to encrypt the key.</param>
        /// <param name="keyEncryptionMethod">Key encryption method.</param>
        /// <param name="dataEncryptionMethod">Data encryption method.</param>
        /// <param name="encryptionKeyInfo">Encryption key info (should contain the public key).</param>
        /// <returns>Encrypted XML element.</returns>
        internal static XmlElement EncryptXml(XmlElement xmlElement, AsymmetricAlgorithm privateKey,
            EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod, KeyInfo encryptionKeyInfo)
        {
            XmlElement xmlElementEncrypted;

            try
            {
                if (Debug)
                {
                    Write("Encrypting XML: " + xmlElement.OuterXml);
                }

                // Create an encrypted data object and set the type of encrypted data to an element.
                EncryptedData encryptedData = new EncryptedData();
                encryptedData.Type = EncryptedXml.XmlEncElementUrl;
                encryptedData.EncryptionMethod = dataEncryptionMethod;

                // Create a new encrypted key object.
                EncryptedKey encryptedKey = new EncryptedKey();
                encryptedKey.EncryptionMethod = keyEncryptionMethod;
                encryptedKey.KeyInfo = encryptionKeyInfo;

                // Create a symmetric key and use the asymmetric key to encrypt it.
                SymmetricAlgorithm symmetricKey = CreateSymmetricKey(dataEncryptionMethod, null);
                // The OAEP flag is true only when the key encryption method is RSA-OAEP. Any other
                // key method falls back to PKCS#1 v1.5 padding. The key must be an RSA instance,
                // otherwise the cast throws and the catch below wraps the error.
                encryptedKey.CipherData.CipherValue = EncryptedXml.EncryptKey(symmetricKey.Key, (RSA)privateKey,
                    keyEncryptionMethod.KeyAlgorithm == EncryptedXml.XmlEncRSAOAEPUrl);

                // Create a key info containing the encrypted key.
                KeyInfoEncryptedKey keyInfo = new KeyInfoEncryptedKey(encryptedKey);
                encryptedData.KeyInfo.AddClause(keyInfo);

                // Encrypt the XML element, embedding the encrypted key details.
                EncryptedXml encryptedXml = new EncryptedXml();
                // Passing false encrypts the whole element, tags included, not just its content.
                // This matches the Element type set on the encrypted data above.
                encryptedData.CipherData.CipherValue = encryptedXml.EncryptData(xmlElement, symmetricKey, false);
                xmlElementEncrypted = encryptedData.GetXml();

                if (Debug)
                {
                    Write("Encrypted XML: " + xmlElementEncrypted.OuterXml);
                }
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a SamlException, including a non-RSA key or an
                // unsupported data encryption method.
                throw new SamlException("Failed to encrypt XML using X.509 certificate.", e);
            }

            return xmlElementEncrypted;
        }

        /// <summary>
        /// Encrypts the specified XML element using an asymmetric key with the specified
        /// public key (in an X.509 certificate).
        /// </summary>
        /// <param name="xmlElement">XML element.</param>
        /// <param name="x509Certificate">X.509 certificate.</param>
        /// <param name="keyEncryptionMethod">Key encryption method.</param>
        /// <param name="dataEncryptionMethod">Data encryption method.</param>
        /// <returns>Encrypted XML element.</returns>
        internal static XmlElement EncryptXml(XmlElement xmlElement, X509Certificate2 x509Certificate,
            EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            KeyInfo keyInfo;

            try
            {
                // Fill a key info object with a certificate.  This key info object will be
                // embedded inside the encrypted data.
                keyInfo = new KeyInfo();
                KeyInfoX509Data keyInfoX509Data = new KeyInfoX509Data();
                keyInfoX509Data.AddCertificate(x509Certificate);
                keyInfo.AddClause(keyInfoX509Data);
            }
            catch (Exception e)
            {
                throw new SamlException("Failed to create key info using X.509 certificate.", e);
            }

            // Only the certificate's public key is needed here. The certificate itself travels in
            // the key info so the receiver can pick the matching private key.
            return EncryptXml(xmlElement, x509Certificate.PublicKey.Key, keyEncryptionMethod,
                dataEncryptionMethod, keyInfo);
        }

        /// <summary>
        /// Decrypts the specified XML element.
        /// </summary>
        /// <param name="xmlElement">Encrypted XML element.</param>
        /// <param name="encryptedKeys">List of encrypted keys to use.  May be null.</param>
        /// <param name="privateKey">Private key.</param>
        /// <param name="keyEncryptionMethod">Key encryption method.  May be null.</param>
        /// <param name="dataEncryptionMethod">Data encryption method.  May be null.</param>
        /// <returns>Decrypted XML element.</returns>
        internal static XmlElement DecryptXml(XmlElement xmlElement, XmlNodeList encryptedKeys,
            AsymmetricAlgorithm privateKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            try
            {
                if (Debug)
                {
                    Write("Decrypting XML: " + xmlElement.OuterXml);
                }

                EncryptedData encryptedData = new EncryptedData();
                encryptedData.LoadXml(xmlElement);

                // The encrypted key is resolved first because its own EncryptionMethod, when
                // present, decides how it is unwrapped.
                EncryptedKey encryptedKey = GetEncryptedKey(encryptedData, encryptedKeys);

                // For security reasons, the encryption method ought be included with the encrypted data.
                // To support previous releases that didn't included the encryption method, the
                // encryption method supplied by the caller is used if the encrypted data doesn't
                // specify an encryption method.
                if (encryptedKey.EncryptionMethod != null)
                {
                    if (encryptedKey.EncryptionMethod.KeyAlgorithm == null)
                    {
                        throw new SamlException("No algorithm has been specified in the key encryption method.");
                    }
                    keyEncryptionMethod = encryptedKey.EncryptionMethod;
                }
                if (keyEncryptionMethod == null)
                {
                    throw new SamlException("No key encryption method has been specified.");
                }
                if (Debug)
                {
                    Write("Key encryption method: " + keyEncryptionMethod.KeyAlgorithm);
                }

                byte[] decryptedKey;
                // Only RSA PKCS#1 v1.5 and RSA-OAEP key transport are accepted. Any other
                // algorithm URI throws, and that exception is wrapped below.
                switch (keyEncryptionMethod.KeyAlgorithm)
                {
                    case EncryptedXml.XmlEncRSA15Url:
                    {
                        RSAPKCS1KeyExchangeDeformatter keyDeformatter = new RSAPKCS1KeyExchangeDeformatter(privateKey);
                        decryptedKey = keyDeformatter.DecryptKeyExchange(encryptedKey.CipherData.CipherValue);
                        break;
                    }
                    case EncryptedXml.XmlEncRSAOAEPUrl:
                    {
                        RSAOAEPKeyExchangeDeformatter keyDeformatter = new RSAOAEPKeyExchangeDeformatter(privateKey);
                        decryptedKey = keyDeformatter.DecryptKeyExchange(encryptedKey.CipherData.CipherValue);
                        break;
                    }
                    default:
                        throw new SamlException("Unsupported key encryption method " + keyEncryptionMethod.KeyAlgorithm);
                }

                // For security reasons, the encryption method ought be included with the encrypted data.
                // To support previous releases that didn't included the encryption method, the
                // encryption method supplied by the caller is used if the encrypted data doesn't
                // specify an encryption method.
                if (encryptedData.EncryptionMethod != null)
                {
                    if (encryptedData.EncryptionMethod.KeyAlgorithm == null)
                    {
                        throw new SamlException("No algorithm has been specified in the data encryption method.");
                    }
                    dataEncryptionMethod = encryptedData.EncryptionMethod;
                }

                // The unwrapped key length must match the data algorithm's key size. For example,
                // 16 bytes gives 128 bits for AES-128, and a mismatch throws.
                SymmetricAlgorithm symmetricKey = CreateSymmetricKey(dataEncryptionMethod, decryptedKey);
                EncryptedXml encryptedXml = new EncryptedXml();
                byte[] decryptedData = encryptedXml.DecryptData(encryptedData, symmetricKey);
                // The decrypted bytes are always read as UTF-8, whatever the original document
                // declared.
                string decryptedXml = Encoding.UTF8.GetString(decryptedData);
                if (Debug)
                {
                    Write("Decrypted XML: " + decryptedXml);
                }

                // Parsing goes through ToXmlDocument, so a DTD in the decrypted content causes a
                // failure instead of being processed.
                XmlDocument xmlDocument = ToXmlDocument(decryptedXml);
                XmlElement xmlElementDecrypted = xmlDocument.DocumentElement;

                return xmlElementDecrypted;
            }
            catch (Exception e)
            {
                // Every exception, including the SamlExceptions thrown above, is rewrapped here
                // with the InternalError status.
                throw new SamlException(SamlExceptionStatus.InternalError, e);
            }
        }

        /// <summary>
        /// Decrypts the specified XML element.
        /// </summary>
        /// <param name="xmlElement">Encrypted XML element.</param>
        /// <param name="encryptedKeys">List of encrypted keys to use.  May be null.</param>
        /// <param name="x509Certificate">X.509 certificate containing the private key.</param>
        /// <param name="keyEncryptionMethod">Key encryption method.  May be null.</param>
        /// <param name="dataEncryptionMethod">Data encryption method.  May be null.</param>
        /// <returns>Decrypted XML element.</returns>
        internal static XmlElement DecryptXml(XmlElement xmlElement, XmlNodeList encryptedKeys,
            X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            // The private key is checked here so that a missing key gives a clear message instead
            // of a failure deep inside key unwrapping.
            if (x509Certificate.PrivateKey == null)
            {
                throw new SamlException("The X.509 certificate doesn't contain a private key.");
            }

            return DecryptXml(xmlElement, encryptedKeys, x509Certificate.PrivateKey,
                keyEncryptionMethod, dataEncryptionMethod);
        }

        /// <summary>
        /// Gets the encrypted key to use within the specified encrypted data.
        /// </summary>
        /// <param name="encryptedData">Encrypted data.</param>
        /// <param name="encryptedKeys">List of encrypted keys to use.  May be null.</param>
        /// <returns>Encrypted key to use within encrypted data.</returns>
        private static EncryptedKey GetEncryptedKey(EncryptedData encryptedData, XmlNodeList encryptedKeys)
        {
            EncryptedKey encryptedKey = null;

            // When the encrypted data carries no key info at all, the first supplied encrypted key
            // is used and any others are ignored.
            if (encryptedData.KeyInfo == null || encryptedData.KeyInfo.Count == 0)
            {
                if (encryptedKeys == null || encryptedKeys.Count == 0)
                {
                    throw new SamlException("There are no encrypted keys included with the encrypted data.");
                }

                // Just use the first one.
                encryptedKey = new EncryptedKey();
                encryptedKey.LoadXml((XmlElement)encryptedKeys[0]);
            }
            else
            {
                // If the encrypted data contains encrypted key info, use that encrypted key.
                // Otherwise, use the first encrypted key.
                IEnumerator keyInfoEnum = encryptedData.KeyInfo.GetEnumerator();
                // The first clause that is an embedded encrypted key or a retrieval method decides
                // the key. Other clause types are logged and skipped.
                while (keyInfoEnum.MoveNext())
                {
                    KeyInfoClause clause = (KeyInfoClause)keyInfoEnum.Current;
                    if (clause is KeyInfoEncryptedKey)
                    {
                        encryptedKey = ((KeyInfoEncryptedKey)clause).EncryptedKey;
                        break;
                    }
                    else if (clause is KeyInfoRetrievalMethod)
                    {
                        KeyInfoRetrievalMethod retrievalMethod = (KeyInfoRetrievalMethod)clause;
                        if (encryptedKeys == null || encryptedKeys.Count == 0)
                        {
                            throw new SamlException("There are no encrypted keys to reference from the key info retrieval method.");
                        }
                        int encryptedKeyIndex = -1;
                        if (!string.IsNullOrEmpty(retrievalMethod.Uri))
                        {
                            // Find the referenced encrypted key.
                            string encryptedKeyId = retrievalMethod.Uri;
                            // A same-document reference such as "#key1" is compared as "key1"
                            // against the Id attributes.
                            if (encryptedKeyId.StartsWith("#"))
                            {
                                encryptedKeyId = encryptedKeyId.Substring(1);
                            }
                            for (int i = 0; i < encryptedKeys.Count; i++)
                            {
                                // Only an attribute named exactly "Id" is compared, and the
                                // comparison is case-sensitive.
                                XmlAttribute IdAttribute = encryptedKeys[i].Attributes["Id"];
                                if (IdAttribute != null && IdAttribute.Value == encryptedKeyId)
                                {
                                    encryptedKeyIndex = i;
                                    break;
                                }
                            }
                            if (encryptedKeyIndex == -1)
                            {
                                throw new SamlException(string.Format("An encrypted key with an ID of {0} couldn't be found.", encryptedKeyId));
                            }
                        }
                        else
                        {
                            // Assume that the first encrypted key is the one to use.
                            encryptedKeyIndex = 0;
                        }
                        encryptedKey = new EncryptedKey();
                        encryptedKey.LoadXml((XmlElement)encryptedKeys[encryptedKeyIndex]);
                        break;
                    }
                    else
                    {
                        Write(string.Format("The key info clause {0} isn't supported and is being ignored.", clause.GetType().Name));
                        continue;
                    }
                }
                // This is reached when every clause was unsupported, so no key could be chosen.
                if (encryptedKey == null)
                {
                    throw new SamlException("An encrypted key couldn't be found.");
                }
            }

            return encryptedKey;
        }

        /// <summary>
        /// Decrypts the specified XML element.
        /// </summary>
        /// <param name="xmlElement">Encrypted XML element.</param>
        /// <param name="encryptedKey">Encrypted key to use.  Pass null to include
        /// within encrypted XML element.</param>
        /// <param name="asymmetricKey">Asymmetric key.  Should match public key used
        /// to encrypt XML element.</param>
        /// <param name="dataEncryptionMethod">Data encryption method.  Pass null
        /// to automatically determine.</param>
        /// <returns>Decrypted XML element.</returns>
        internal static XmlElement DecryptXml(XmlElement xmlElement, EncryptedKey encryptedKey, AsymmetricAlgorithm asymmetricKey,
            EncryptionMethod dataEncryptionMethod)
        {
            try
            {
                if (Debug)
                {
                    Write("XML to decrypt: " + xmlElement.OuterXml);
                }
                EncryptedData encryptedData = new EncryptedData();
                encryptedData.LoadXml(xmlElement);

                // Decrypt the key.
                byte[] decryptedKey;
                // A null encrypted key means the key must be embedded in the encrypted data's own
                // key info.
                if (encryptedKey == null)
                {
                    #region Decrypt key within encrypted XML

                    // Only the first embedded encrypted-key clause is used. If there is none, the
                    // method throws.
                    IEnumerator keyInfoEnum = encryptedData.KeyInfo.GetEnumerator(typeof(KeyInfoEncryptedKey));
                    if (!keyInfoEnum.MoveNext())
                    {
                        throw new SamlException(SamlExceptionStatus.EncryptedDataDoesNotContainAnyEncryptedKeyInfo);
                    }
                    KeyInfoEncryptedKey keyInfoEncryptedKey = (KeyInfoEncryptedKey)keyInfoEnum.Current;
                    switch (keyInfoEncryptedKey.EncryptedKey.EncryptionMethod.KeyAlgorithm)
                    {
                        case EncryptedXml.XmlEncRSA15Url:
                        {
                            RSAPKCS1KeyExchangeDeformatter keyDeformatter = new RSAPKCS1KeyExchangeDeformatter(asymmetricKey);
                            decryptedKey = keyDeformatter.DecryptKeyExchange(keyInfoEncryptedKey.EncryptedKey.CipherData.CipherValue);
                            break;
                        }
                        case EncryptedXml.XmlEncRSAOAEPUrl:
                        {
                            RSAOAEPKeyExchangeDeformatter keyDeformatter = new RSAOAEPKeyExchangeDeformatter(asymmetricKey);
                            decryptedKey = keyDeformatter.DecryptKeyExchange(keyInfoEncryptedKey.EncryptedKey.CipherData.CipherValue);
                            break;
                        }
                        default:
                            throw new SamlException(SamlExceptionStatus.UnsupportedKeyEncryptionAlgorithm, keyInfoEncryptedKey.EncryptedKey.EncryptionMethod.KeyAlgorithm);
                    }

                    #endregion
                }
                else
                {
                    #region Decrypt separate encrypted key

                    // A separately supplied encrypted key is always unwrapped with PKCS#1 v1.5
                    // here, whatever method it declares.
                    RSAPKCS1KeyExchangeDeformatter keyDeformatter = new RSAPKCS1KeyExchangeDeformatter(asymmetricKey);
                    decryptedKey = keyDeformatter.DecryptKeyExchange(encryptedKey.CipherData.CipherValue);

                    #endregion
                }

                // Decrypt the element using the decrypted key.
                if (dataEncryptionMethod == null)
                {
                    // The caller's method takes precedence here, and the embedded one is used only
                    // when the caller passes null. This is the reverse of the order in the other
                    // DecryptXml overload.
                    dataEncryptionMethod = encryptedData.EncryptionMethod;
                }
                SymmetricAlgorithm symmetricKey = CreateSymmetricKey(dataEncryptionMethod, decryptedKey);
                EncryptedXml encryptedXml = new EncryptedXml();
                byte[] decryptedData = encryptedXml.DecryptData(encryptedData, symmetricKey);
                string decryptedXml = Encoding.UTF8.GetString(decryptedData);
                if (Debug)
                {
                    Write("Decrypted XML: " + decryptedXml);
                }

                // Whitespace is preserved and no resolver is set, so external entities are not
                // fetched when the decrypted XML is loaded.
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.PreserveWhitespace = true;
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(decryptedXml);
                XmlElement xmlElementDecrypted = xmlDocument.DocumentElement;

                return xmlElementDecrypted;

            }
            catch (Exception e)
            {
                // Any failure, including a wrong key, a bad padding or malformed XML, is reported
                // as FailedToDecryptXml.
                throw new SamlException(e, SamlExceptionStatus.FailedToDecryptXml);
            }
        }

        /// <summary>
        /// Gets the Signature element portion of an XML element.
        /// </summary>
        /// <param name="xmlElement">XML element that contains an XML signature
        /// as a child element.</param>
        /// <returns>XML signature.</returns>
        internal static XmlElement GetXmlSignature(XmlElement xmlElement)
        {
            // The relative path matches only direct children named Signature in the XML-DSig
            // namespace. A nested signature further down is not found.
            return (XmlElement)xmlElement.SelectSingleNode(
                "*[local-name(.) = 'Signature' and namespace-uri(.) = 'http://www.w3.org/2000/09/xmldsig#']");
        }

        /// <summary>
        /// Gets the KeyInfo element portion of an XML element.
        /// </summary>
        /// <param name="xmlElement">XML element with a Signature child element which
        /// in turn has an KeyInfo child element.</param>
        /// <returns>XML signature key info.</returns>
        internal static XmlElement GetXmlKeyInfo(XmlElement xmlElement)
        {
            XmlElement xmlSignature = GetXmlSignature(xmlElement);
            if (xmlSignature == null)
            {
                return null;
            }
            // The leading "//" evaluates from the owning document's root, so the search is not
            // limited to the Signature element's subtree.
            return (XmlElement)xmlSignature.SelectSingleNode(
                "//*[local-name(.) = 'KeyInfo' and namespace-uri(.) = 'http://www.w3.org/2000/09/xmldsig#']");
        }

        /// <summary>
        /// Gets the first encountered X.509 certificate element portion of the XML element.
        /// </summary>
        /// <param name="xmlElement">XML element.</param>
        /// <returns>X.509 certificate element.</returns>
        internal static XmlElement GetX509Certificate(XmlElement xmlElement)
        {
            // The leading "//" searches the whole owning document, and the match requires the
            // namespace given here, not just the local name.
            return (XmlElement)xmlElement.SelectSingleNode(
                "//*[local-name(.) = 'X509Certificate' and namespace-uri(.) = 'http://www.w3.org/2000/09/xmldsig#']");
        }

        /// <summary>
        /// Gets the first encountered XML signature key info portion of the XML element.
        /// </summary>
        /// <param name="xmlElement">XML element.</param>
        /// <returns>XML signature key info or null if not found.</returns>
        internal static KeyInfo GetXmlKeyInfoDeep(XmlElement xmlElement)
        {
            try
            {
                XmlElement xmlKeyInfo = GetXmlKeyInfo(xmlElement);
                if (xmlKeyInfo == null)
                {
                    return null;
                }

                KeyInfo keyInfo = new KeyInfo();
                // Clauses in the KeyInfo are loaded into a KeyInfo object. Any load error is
                // wrapped as a SamlException below.
                keyInfo.LoadXml(xmlKeyInfo);
                return keyInfo;
            }
            catch (Exception e)
            {
                throw new SamlException("Failed to extract key info from XML.", e);
            }
        }

        /// <summary>
        /// Gets the first encountered X.509 certificate portion of the XML element.
        /// </summary>
        /// <param name="xmlElement">XML element.</param>
        /// <returns>X.509 certificate or null.</returns>
        internal static X509Certificate2 GetX509CertificateDeep(XmlElement xmlElement)
        {
            X509Certificate2 x509Certificate;

            try
            {
                XmlElement xmlX509Certificate = GetX509Certificate(xmlElement);
                if (xmlX509Certificate == null)
                {
                    x509Certificate = null;
                }
                else
                {
                    // Surrounding whitespace is trimmed before decoding. Whitespace-only content
                    // yields null rather than a Base64 error.
                    string x509CertificateData = xmlX509Certificate.InnerText.Trim();
                    if (string.IsNullOrEmpty(x509CertificateData))
                    {
                        x509Certificate = null;
                    }
                    else
                    {
                        // An invalid Base64 string or certificate data throws, and the catch below
                        // wraps that error.
                        x509Certificate = new X509Certificate2(Convert.FromBase64String(x509CertificateData));
                    }
                }
            }
            catch (Exception e)
            {
                throw new SamlException("Failed to extract X.509 certificate from XML.", e);
            }

            return x509Certificate;
        }

        /// <summary>
        /// Converts a Base64 encoded string to UTF-8 XML.
        /// </summary>
        /// <param name="xmlBase64">Base64 encoded UTF-8 XML.</param>
        /// <returns>XML element.</returns>
        internal static XmlElement FromBase64String(string xmlBase64)
        {
            return FromBase64String(xmlBase64, Encoding.UTF8);
        }

        /// <summary>
        /// Converts a Base64 encoded string to XML.
        /// </summary>
        /// <param name="xmlBase64">Base64 encoded XML.</param>
        /// <param name="encoding">XML encoding format (UTF-8, ASCII, etc).</param>
        /// <returns>XML element.</returns>
        internal static XmlElement FromBase64String(string xmlBase64, Encoding encoding)
        {
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }

            XmlElement xmlElement;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // Whitespace is preserved, and the null resolver stops external entities from
                // being fetched.
                xmlDocument.PreserveWhitespace = true;
                xmlDocument.XmlResolver = null;
                // The bytes are decoded with the given encoding before parsing. A mismatched
                // encoding surfaces as an XML parse error, which is then wrapped.
                xmlDocument.LoadXml(encoding.GetString(Convert.FromBase64String(xmlBase64)));
                xmlElement = xmlDocument.DocumentElement;
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToConvertFromBase64String);
            }

            return xmlElement;
        }

        /// <summary>
        /// Converts UTF-8 XML to a Base64 encoded string.
        /// </summary>
        /// <param name="xml">Base64 encoded UTF-8 XML.</param>
        /// <returns>Base64 encoded string.</returns>
        internal static string ToBase64String(XmlElement xml)
        {
            return ToBase64String(xml, Encoding.UTF8);
        }

        /// <summary>
        /// Converts XML with the specified encoding to a Base64 encoded string.
        /// </summary>
        /// <param name="xmlElement">XML.</param>
        /// <param name="encoding">XML encoding format (UTF-8, ASCII, etc).</param>
        /// <returns>Base64 encoded string.</returns>
        internal static string ToBase64String(XmlElement xmlElement, Encoding encoding)
        {
            if (xmlElement == null)
            {
                throw new ArgumentNullException("xmlElement");
            }
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }

            try
            {
                // OuterXml is encoded as-is, without an XML declaration, so the receiver must
                // assume the same encoding.
                return Convert.ToBase64String(encoding.GetBytes(xmlElement.OuterXml));
            }
            catch (Exception e)
            {
                // A failure here reuses the from-Base64 status code.
                throw new SamlException(e, SamlExceptionStatus.FailedToConvertFromBase64String);
            }
        }

        /// <summary>
        /// Converts a string to a boolean value.
        /// </summary>
        /// <param name="s">String representation of a boolean value.</param>
        /// <returns>Boolean value.</returns>
        internal static bool ToBoolean(string s)
        {
            bool b;

            // TryParse accepts "true" and "false" in any letter case, with surrounding whitespace,
            // and returns false for null.
            if (Boolean.TryParse(s, out b))
            {
                return b;
            }

            // Boolean.TryParse doesn't accept the numeric representations "0" and "1".
            if (s == "0")
            {
                return false;
            }
            // Anything other than "1" throws at this point, including null and values such as "
            // 1".
            if (s != "1")
            {
                throw new SamlException(SamlExceptionStatus.CouldNotConvertValueToBoolean, s);
            }

            return true;
        }

        /// <summary>
        /// Converts a string to a date/time structure.
        /// </summary>
        /// <param name="dateTimeUtc">Date time string in Universal Time Coordinates (UTC).</param>
        /// <returns>Date/time value.</returns>
        internal static DateTime ToDateTime(string dateTimeUtc)
        {
            if (dateTimeUtc == null)
            {
                throw new ArgumentNullException("dateTime");
            }

            try
            {
                // In Utc mode, values with an offset are converted to UTC, and values without a
                // zone are taken as UTC.
                return XmlConvert.ToDateTime(dateTimeUtc, XmlDateTimeSerializationMode.Utc);
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToConvertToDateTime);
            }
        }

        /// <summary>
        /// Converts the current date/time to a string.
        /// </summary>
        /// <returns>Date/time string in Universal Time Coordinates (UTC).</returns>
        internal static string ToString()
        {
            return ToString(DateTime.UtcNow);
        }

        /// <summary>
        /// Converts a date/time structure to a string.
        /// </summary>
        /// <param name="dateTime">Date time value to convert.</param>
        /// <returns>Date time string in Universal Time Coordinates (UTC).</returns>
        internal static string ToString(DateTime dateTime)
        {
            // Although this date time is said to be in the Coordinated Universal Time (UTC)
            // format, we cannot so claim this Kind until we create a new date/time structure.
            // Then we convert it to the string representation.
            DateTime dateTimeUtc = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
                dateTime.Hour, dateTime.Minute, dateTime.Second, (SamlSettings.MillisecondPrecision ? dateTime.Millisecond : 0), DateTimeKind.Utc);
            // For example, 12:34:56.789 becomes "...T12:34:56.789Z" when millisecond precision is
            // on, and "...T12:34:56Z" when it is off.
            return XmlConvert.ToString(dateTimeUtc, XmlDateTimeSerializationMode.Utc);
        }

        /// <summary>
        /// Converts the specified XML string to an XML element.
        /// </summary>
        /// <param name="s">XML string.</param>
        /// <returns>XML element.</returns>
        internal static XmlElement ToX509Certificate(string s)
        {
            try
            {
                XmlDocument xmlDocument = ToXmlDocument(s);
                return xmlDocument.DocumentElement;
            }
            catch (Exception e)
            {
                throw new SamlException("Failed to load XML: " + s, e);
            }
        }

        /// <summary>
        /// Creates an XML document.
        /// </summary>
        /// <returns>Newly created XML document.</returns>
        internal static XmlDocument CreateXmlDocument()
        {
            XmlDocument xmlDocument = new XmlDocument();

            // Don't add any whitespace when saving the XML document.
            xmlDocument.PreserveWhitespace = true;

            // Disable the resolving of external XML entities, e.g. DOCTYPE (security risk).
            xmlDocument.XmlResolver = null;

            return xmlDocument;
        }

        /// <summary>
        /// Converts an XML string to an XML document.
        /// </summary>
        /// <param name="s">XML string.</param>
        /// <returns>XML document.</returns>
        internal static XmlDocument ToXmlDocument(string s)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // Any DOCTYPE in the input throws instead of being expanded.
            settings.ProhibitDtd = true;
            settings.XmlResolver = null;
            XmlDocument xmlDocument = CreateXmlDocument();
            // The reader is disposed once loading finishes. The document keeps no link to it.
            using (XmlReader reader = XmlReader.Create(new StringReader(s), settings))
            {
                xmlDocument.Load(reader);
            }
            return xmlDocument;
        }

        /// <summary>
        /// Converts a name value collection to a string with name/value pairs separated
        /// by ampersands (&).
        /// </summary>
        /// <param name="nameValueCollection">Name/value collection.</param>
        /// <returns>String representation of name/value collection.</returns>
        internal static string ToString(NameValueCollection nameValueCollection)
        {
            return ToString(nameValueCollection, true);
        }

        /// <summary>
        /// Converts a name value collection to a string with name/value pairs separated
        /// by ampersands (&).
        /// </summary>
        /// <remarks>
        /// This method URL encodes the values using uppercase hexadecimal digits.
        /// </remarks>
        /// <param name="nameValueCollection">Name/value collection.</param>
        /// <param name="urlEncode">Whether to URL encode the name/value pair values.</param>
        /// <returns>String representation of name/value collection.</returns>
        internal static string ToString(NameValueCollection nameValueCollection, bool urlEncode)
        {
            StringBuilder sb = new StringBuilder();

            string pairSeparator = null;
            // Names are written unencoded. A name with several values yields them comma-joined by
            // the indexer.
            foreach (string name in nameValueCollection.Keys)
            {
                if (!string.IsNullOrEmpty(pairSeparator))
                {
                    sb.Append(pairSeparator);
                }
                string value = nameValueCollection[name];
                if (urlEncode)
                {
                    // UrlEncode encodes spaces as "+" and uses uppercase percent digits.
                    value = UrlEncode(value);
                }
                sb.AppendFormat("{0}={1}", name, value);
                // The separator is set only after the first pair, so the string never begins with
                // "&".
                pairSeparator = "&";
            }

            string s = sb.ToString();
            if (Util.Debug)
            {
                Util.Write("SAML HTTP query string: " + s);
            }

            return s;
        }

        /// <summary>
        /// Appends the specified name/value collection as a query string after
        /// the specified URL.
        /// </summary>
        /// <param name="url">URL.</param>
        /// <param name="nameValueCollection">Name/value collection.</param>
        /// <returns>URL with name/value collection included.</returns>
        internal static string AppendQueryString(string url, NameValueCollection nameValueCollection)
        {
            // An empty or null collection leaves the URL unchanged, with no trailing "?".
            if (nameValueCollection == null || nameValueCollection.Count == 0)
            {
                return url;
            }

            // Insert a URL parameter seperator before the query string.
            string urlParameterSeparator = (url.Contains("?") ? "&" : "?");

            return string.Format("{0}{1}{2}", url, urlParameterSeparator, ToString(nameValueCollection));
        }

        /// <summary>
        /// Encodes an HTML string.
        /// </summary>
        /// <param name="s">HTML string to encode.</param>
        /// <returns>Encoded HTML string.</returns>
        internal static string HtmlEncode(string s)
        {
            return HttpUtility.HtmlEncode(s);
        }

        /// <summary>
        /// Decodes an URL string.
        /// </summary>
        /// <param name="s">URL string to decode.</param>
        /// <returns>Decoded URL string.</returns>
        internal static string UrlDecode(string s)
        {
            return HttpUtility.UrlDecode(s);
        }

        /// <summary>
        /// Encodes an HTML string.
        /// </summary>
        /// <param name="s">HTML string to encode.</param>
        /// <returns>Encoded HTML string.</returns>
        internal static string HtmlEncodeA(string s)
        {
            return HttpUtility.HtmlEncode(s);
        }

        /// <summary>
        /// Matches pattern with custom evaluation function.
        /// </summary>
        /// <param name="match">Regular expression match.</param>
        /// <returns>String to literally replace into the input string.</returns>
        private static string UpperCaseUrlEncodeMatchEvaluate(Match match)
        {
            return match.Value.ToUpper();
        }

        /// <summary>
        /// URL-encodes a string using UTF-8 encoded bytes.
        /// </summary>
        /// <param name="s">String to encode.</param>
        /// <returns>URL-encoded string.</returns>
        internal static string UrlEncode(string s)
        {
            string urlEncodedData = HttpUtility.UrlEncode(s);

            // .NET Framework uses lowercase hexadecimal digits in URL encoding whereas everyone
            // else uses uppercase letters.  We enumerate through all such
            // matches and replace the pattern with its uppercase equivalent.
            Regex regExpr = new Regex("%.{2}");
            MatchEvaluator matchEval = new MatchEvaluator(UpperCaseUrlEncodeMatchEvaluate);
            urlEncodedData = regExpr.Replace(urlEncodedData, matchEval);

            return urlEncodedData;
        }

        /// <summary>
        /// Gets a form value.
        /// </summary>
        /// <param name="httpRequest">HTTP request.</param>
        /// <param name="name">Name of value.</param>
        /// <returns>Value or null if not found.</returns>
        internal static string GetFormValue(HttpRequestBase httpRequest, string name)
        {
            string s = httpRequest.Form[name];
            // An empty value is treated the same as a missing one and returns null.
            if (string.IsNullOrEmpty(s))
            {
                if (Debug)
                {
                    Write(string.Format("Missing form variable {0}", name));
                }
                return null;
            }
            if (Debug)
            {
                Write(string.Format("Form variable {0}={1}", name, s));
            }
            return s;
        }

        /// <summary>
        /// Gets a query string value.
        /// </summary>
        /// <param name="httpRequest">HTTP request.</param>
        /// <param name="name">Name of value.</param>
        /// <returns>Value or null if not found.</returns>
        internal static string GetQueryStringValue(HttpRequestBase httpRequest, string name)
        {
            string s = httpRequest.QueryString[name];
            // An empty value is treated the same as a missing one and returns null.
            if (string.IsNullOrEmpty(s))
            {
                if (Debug)
                {
                    Write(string.Format("Missing query string value: {0}", name));
                }
                return null;
            }
            if (Debug)
            {
                Write(string.Format("Query string value: {0}={1}", name, s));
            }
            return s;
        }

        /// <summary>
        /// Gets a form value.
        /// </summary>
        /// <param name="httpRequest">HTTP request.</param>
        /// <param name="name">Name of value.</param>
        /// <returns>Value or null if not found.</returns>
        internal static string GetFormValue(HttpRequest httpRequest, string name)
        {
            string s = httpRequest.Form[name];
            // An empty value is treated the same as a missing one and returns null.
            if (string.IsNullOrEmpty(s))
            {
                if (Debug)
                {
                    Write(string.Format("Missing form variable {0}", name));
                }
                return null;
            }
            if (Debug)
            {
                Write(string.Format("Form variable {0}={1}", name, s));
            }
            return s;
        }

        /// <summary>
        /// Gets a query string value.
        /// </summary>
        /// <param name="httpRequest">HTTP request.</param>
        /// <param name="name">Name of value.</param>
        /// <returns>Value or null if not found.</returns>
        internal static string GetQueryStringValue(HttpRequest httpRequest, string name)
        {
            string s = httpRequest.QueryString[name];
            // An empty value is treated the same as a missing one and returns null.
            if (string.IsNullOrEmpty(s))
            {
                if (Debug)
                {
                    Write(string.Format("Missing query string value: {0}", name));
                }
                return null;
            }
            if (Debug)
            {
                Write(string.Format("Query string value: {0}={1}", name, s));
            }
            return s;
        }

        /// <summary>
        /// Parses an HTTP query string to produce a name/value collection.
        /// </summary>
        /// <param name="url">URL to parse.</param>
        /// <returns>Name/value collection.</returns>
        internal static NameValueCollection ParseQueryString(string url)
        {
            return ParseQueryString(url, true);
        }

        /// <summary>
        /// Parses an HTTP query string to produce a name/value collection.
        /// </summary>
        /// <param name="url">URL to parse.</param>
        /// <param name="urlDecode">Whether to URL decode the query string.</param>
        /// <returns>Name/value collection.</returns>
        internal static NameValueCollection ParseQueryString(string url, bool urlDecode)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            int index = url.IndexOf('?');
            // A URL without "?", or one that ends with "?", yields an empty collection.
            if (index >= 0 && index + 1 < url.Length)
            {
                string qs = url.Substring(index + 1);
                foreach (string nameValuePair in qs.Split(new char[] { '&' }))
                {
                    // Empty segments, such as those from "a=1&&b=2", are skipped.
                    if (nameValuePair.Length > 0)
                    {
                        string name, value;
                        index = nameValuePair.IndexOf('=');
                        if (index >= 0)
                        {
                            name = nameValuePair.Substring(0, index);
                            // The pair is split at the first "=", so "a=b=c" gives the name "a"
                            // and the value "b=c". Names are never URL-decoded.
                            value = nameValuePair.Substring(name.Length + 1);
                            if (urlDecode)
                            {
                                value = UrlDecode(value);
                            }
                        }
                        else
                        {
                            name = nameValuePair;
                            // A bare name such as "flag" is stored with an empty value.
                            value = string.Empty;
                        }
                        // Add keeps repeated names, so the indexer returns their values
                        // comma-joined.
                        nameValueCollection.Add(name, value);
                    }
                }
            }
            return nameValueCollection;
        }

        /// <summary>
        /// Sends a browser redirect to the URL, with the parameters URL-encoded into its query
        /// string.
        /// </summary>
        internal static void Redirect(HttpResponse httpResponse, string url, NameValueCollection parameters)
        {
            // Build up the redirect URL with the query string containing the request.
            string urlRedirect = Util.AppendQueryString(url, parameters);
            if (Util.Debug)
            {
                Util.Write("Redirect to: " + urlRedirect);
            }

            // Redirect to the response handler.
            httpResponse.Redirect(urlRedirect, false);
        }

        /// <summary>
        /// Writes an HTML form that posts the parameters as hidden fields to the URL. The
        /// parameters must not be null.
        /// </summary>
        internal static void Post(HttpResponse httpResponse, string url, NameValueCollection parameters)
        {
            ComponentPro.Saml2.BindingDocument postForm = new ComponentPro.Saml2.BindingDocument();
            postForm.ActionUrl = url;
            foreach (string key in parameters.Keys)
            {
                postForm.AddHiddenControl(key, parameters[key]);
            }
            // The form is written straight to the output stream, after any content already
            // buffered.
            postForm.Write(httpResponse.OutputStream);
        }

        /// <summary>
        /// Sends a browser redirect to the URL, with the parameters URL-encoded into its query
        /// string.
        /// </summary>
        internal static void Redirect(HttpResponseBase httpResponseBase, string url, NameValueCollection parameters)
        {
            // Build up the redirect URL with the query string containing the request.
            string urlRedirect = Util.AppendQueryString(url, parameters);
            if (Util.Debug)
            {
                Util.Write("Redirect to: " + urlRedirect);
            }

            // Redirect to the response handler.
            httpResponseBase.Redirect(urlRedirect, false);
        }

        /// <summary>
        /// Writes an HTML form that posts the parameters as hidden fields to the URL. The
        /// parameters must not be null.
        /// </summary>
        internal static void Post(HttpResponseBase httpResponseBase, string url, NameValueCollection parameters)
        {
            ComponentPro.Saml2.BindingDocument postForm = new ComponentPro.Saml2.BindingDocument();
            postForm.ActionUrl = url;
            foreach (string key in parameters.Keys)
            {
                postForm.AddHiddenControl(key, parameters[key]);
            }
            postForm.Write(httpResponseBase.OutputStream);
        }

    }
}
