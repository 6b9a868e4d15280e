/*
 * Represents a SAML 2.0 saml:EncryptedAssertion on top of EncryptedElementType, which holds the
 * EncryptedData element and any EncryptedKeys. Constructors can parse an existing element or take
 * EncryptedData and key nodes that are already separated. Others encrypt an assertion, given as an
 * XmlElement or an Assertion object, with SamlUtil.Encrypt, using either an asymmetric key with
 * KeyInfo or an X.509 certificate. Shorter overloads fill in default methods and chain to the full
 * forms. The DecryptToXmlElement overloads call SamlUtil.Decrypt and prepare signed results for
 * signature checking, and the Decrypt overloads wrap that element in a new Assertion.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;
using System.Security.Cryptography.X509Certificates;

namespace ComponentPro.Saml2
{
    public class EncryptedAssertion : EncryptedElementType, IAssertion
    {
        public EncryptedAssertion()
        {
        }

        public EncryptedAssertion(XmlElement xmlElement)
            : base(xmlElement)
        {
            // Validity is judged by the element name and namespace only; nothing is decrypted at
            // construction.
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnEncryptedAssertion);
        }
        
        /// <summary>
        /// Takes EncryptedData and key nodes already pulled out of a message. There is no wrapper
        /// element here, so no name check is made.
        /// </summary>
        public EncryptedAssertion(XmlElement encryptedData, XmlNodeList encryptedKeys) : base(encryptedData, encryptedKeys)
        {   
        }
                
        /// <summary>
        /// Shorter overloads default to RSA-OAEP key transport and AES-256 content encryption.
        /// </summary>
        public EncryptedAssertion(XmlElement samlAssertion, AsymmetricAlgorithm keyEncryptingKey, KeyInfo keyInfo)
            :
            this(samlAssertion, keyEncryptingKey, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), new EncryptionMethod(EncryptedXml.XmlEncAES256Url), keyInfo)
        {
        }
        /// <summary>
        /// Chains with RSA-OAEP as the key transport method and the caller's content encryption
        /// method.
        /// </summary>
        public EncryptedAssertion(XmlElement samlAssertion, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
            :
            this(samlAssertion, keyEncryptingKey, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), dataEncryptionMethod, keyInfo)
        {
        }
        public EncryptedAssertion(XmlElement samlAssertion, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
        {
            try
            {
                // Any exception from SamlUtil.Encrypt, a SamlException included, is rethrown as a
                // SamlException with FailedToEncryptSamlAssertion. Only EncryptedData is assigned
                // by this constructor.
                EncryptedData = SamlUtil.Encrypt(samlAssertion, keyEncryptingKey, keyEncryptionMethod, dataEncryptionMethod, keyInfo);
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToEncryptSamlAssertion);
            }
        }
        /// <summary>
        /// Chains with RSA-OAEP key transport and AES-256 content encryption, the same defaults the
        /// KeyInfo-based overloads use.
        /// </summary>
        public EncryptedAssertion(XmlElement samlAssertion, X509Certificate2 x509Certificate)
            :
            this(samlAssertion, x509Certificate, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), new EncryptionMethod(EncryptedXml.XmlEncAES256Url))
        {
        }
        /// <summary>
        /// Every failure in SamlUtil.Encrypt is rethrown as FailedToEncryptSamlAssertion, with the
        /// original exception passed along.
        /// </summary>
        public EncryptedAssertion(XmlElement samlAssertion, X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            try
            {
                EncryptedData = SamlUtil.Encrypt(samlAssertion, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToEncryptSamlAssertion);
            }
        }
        public EncryptedAssertion(XmlElement samlAssertion, X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
            :
            this(samlAssertion, x509Certificate, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), dataEncryptionMethod)
        {
        }
        public EncryptedAssertion(Assertion samlAssertion, AsymmetricAlgorithm keyEncryptingKey, KeyInfo keyInfo)
            :
            this(samlAssertion, keyEncryptingKey, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), new EncryptionMethod(EncryptedXml.XmlEncAES256Url), keyInfo)
        {
        }
        public EncryptedAssertion(Assertion samlAssertion, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
            :
            this(samlAssertion, keyEncryptingKey, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), dataEncryptionMethod, keyInfo)
        {
        }
        public EncryptedAssertion(Assertion samlAssertion, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
        {
            // A SamlException raised by GetXml or SamlUtil.Encrypt passes through with its own
            // status. Any other exception becomes FailedToEncryptSamlAssertion.
            try
            {
                // The Assertion object is serialized before encryption, so the ciphertext captures
                // its state at this moment. Later changes to samlAssertion do not reach
                // EncryptedData.
                XmlElement assertionElement = samlAssertion.GetXml();
                EncryptedData = SamlUtil.Encrypt(assertionElement, keyEncryptingKey, keyEncryptionMethod, dataEncryptionMethod, keyInfo);
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SamlException(SamlExceptionStatus.FailedToEncryptSamlAssertion, e);
            }
        }
        public EncryptedAssertion(Assertion samlAssertion, X509Certificate2 x509Certificate)
            :
            this(samlAssertion, x509Certificate, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), new EncryptionMethod(EncryptedXml.XmlEncAES256Url))
        {
        }
        public EncryptedAssertion(Assertion samlAssertion, X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
            :
            this(samlAssertion, x509Certificate, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), dataEncryptionMethod)
        {
        }
        public EncryptedAssertion(Assertion samlAssertion, X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            // Unlike the KeyInfo-based Assertion overload, this catch wraps every exception, a
            // SamlException from GetXml included, as FailedToEncryptSamlAssertion.
            try
            {
                XmlElement assertionElement = samlAssertion.GetXml();
                EncryptedData = SamlUtil.Encrypt(assertionElement, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToEncryptSamlAssertion);
            }
        }

        public Assertion Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            // SamlExceptions propagate unchanged. Because the called DecryptToXmlElement overload
            // wraps all of its own failures as FailedToDecryptSamlAssertion, a different status
            // can only come from the Assertion constructor.
            try
            {
                return new Assertion(DecryptToXmlElement(keyDecryptingKey, keyEncryptionMethod, dataEncryptionMethod));
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SamlException(SamlExceptionStatus.FailedToDecryptSamlAssertion, e);
            }
        }

        public Assertion Decrypt(X509Certificate2 x509Certificate)
        {
            // The shorter certificate overloads of Decrypt and DecryptToXmlElement all end in the
            // three-argument form, passing null for each method not supplied.
            return Decrypt(x509Certificate, null, null);
        }
        public Assertion Decrypt(X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
        {
            return Decrypt(x509Certificate, null, dataEncryptionMethod);
        }
        public Assertion Decrypt(X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            try
            {
                // A SamlException from DecryptToXmlElement or from building the Assertion keeps
                // its own status. Anything else is reported as FailedToDecryptSamlAssertion.
                return new Assertion(DecryptToXmlElement(x509Certificate, keyEncryptionMethod, dataEncryptionMethod));
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SamlException(SamlExceptionStatus.FailedToDecryptSamlAssertion, e);
            }
        }
        public Assertion Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod dataEncryptionMethod)
        {
            try
            {
                // This overload wraps every exception, a SamlException from the Assertion
                // constructor included, as FailedToDecryptSamlAssertion.
                return new Assertion(DecryptToXmlElement(keyDecryptingKey, dataEncryptionMethod));
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToDecryptSamlAssertion);
            }
        }

        public XmlElement DecryptToXmlElement(X509Certificate2 x509Certificate)
        {
            return DecryptToXmlElement(x509Certificate, null, null);
        }
        public XmlElement DecryptToXmlElement(X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
        {
            return DecryptToXmlElement(x509Certificate, null, dataEncryptionMethod);
        }
        public XmlElement DecryptToXmlElement(X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            try
            {
                XmlElement xmlElement = SamlUtil.Decrypt(EncryptedData, EncryptedKeys, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
                // A signed plaintext assertion is passed through
                // SamlUtil.PrepareForSignatureValidation, and the element it returns replaces the
                // decrypted one. An unsigned result is returned as decrypted.
                if (SamlUtil.IsSigned(xmlElement))
                    xmlElement = SamlUtil.PrepareForSignatureValidation(xmlElement);

                return xmlElement;
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SamlException(SamlExceptionStatus.FailedToDecryptSamlAssertion, e);
            }
        }
        public XmlElement DecryptToXmlElement(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod dataEncryptionMethod)
        {
            // Passes null as the key encryption method, like the certificate shortcuts.
            return DecryptToXmlElement(keyDecryptingKey, null, dataEncryptionMethod);
        }
        public XmlElement DecryptToXmlElement(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            try
            {
                XmlElement xmlElement = SamlUtil.Decrypt(EncryptedData, EncryptedKeys, keyDecryptingKey, keyEncryptionMethod, dataEncryptionMethod);
                // Same signed-result handling as the certificate overload. Here, though, every
                // exception, a SamlException included, is rewrapped as
                // FailedToDecryptSamlAssertion.
                if (SamlUtil.IsSigned(xmlElement))
                    xmlElement = SamlUtil.PrepareForSignatureValidation(xmlElement);

                return xmlElement;
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToDecryptSamlAssertion);
            }
        }

        public static bool IsValid(XmlElement xmlElement)
        {
            // Matches on local name and namespace only, so any prefix is accepted.
            return xmlElement.LocalName.Equals("EncryptedAssertion") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
        }

        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            // The saml:EncryptedAssertion wrapper is created here and handed to the inherited
            // UpdateXml before it is returned.
            var element = xmlDocument.CreateElement("saml", "EncryptedAssertion", "urn:oasis:names:tc:SAML:2.0:assertion");
            UpdateXml(element);
            return element;
        }
    }
}
