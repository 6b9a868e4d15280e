using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// Encrypted form of a <see cref="NameId" />.
    /// </summary>
    public class NewEncryptedId : EncryptedElementType
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NewEncryptedId" /> class.
        /// </summary>
        public NewEncryptedId()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NewEncryptedId" /> class from XML representation.
        /// </summary>
        /// <param name="xmlElement"><see cref="XmlElement" /> that contains an XML representation of the instance.</param>
        public NewEncryptedId(XmlElement xmlElement)
            : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotANewEncryptedId);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NewEncryptedId" /> class from <see cref="XmlElement" /> that contains
        /// an encrypted copy of a <see cref="NameId" /> and <see cref="XmlNodeList" /> that contains the encrypted keys.
        /// </summary>
        /// <param name="encryptedData"><see cref="XmlElement" /> that contains an encrypted copy of a <see cref="NameId" />.</param>
        /// <param name="encryptedKeys"><see cref="XmlNodeList" /> that contains the encrypted keys.</param>
        public NewEncryptedId(XmlElement encryptedData, XmlNodeList encryptedKeys)
            : base(encryptedData, encryptedKeys)
        {

        }

        /// <summary>
        /// Initializes a new instace of the <see cref="NewEncryptedId" /> class from a <see cref="NameId"/> to be encrypted
        /// using the default values for <see cref="EncryptionMethod" /> and specified <see cref="AsymmetricAlgorithm"/> as the 
        /// <paramref name="keyEncryptingKey"/>.
        /// </summary>
        /// <param name="nameId"><see cref="NameId" /> to be encrypted in the constructed instance.</param>
        /// <param name="keyEncryptingKey"><see cref="AsymmetricAlgorithm" /> used to encrypt the symmetric key used for encryption.</param>
        /// <param name="dataEncryptionMethod"><see cref="EncryptionMethod" /> used to encrypt and decrypt data.</param>
        /// <param name="keyInfo"><see cref="KeyInfo" /> to be included with the key encrypting key the the encrypted data.</param>
        public NewEncryptedId(NameId nameId, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
            : this(nameId, keyEncryptingKey, new EncryptionMethod("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p"), dataEncryptionMethod, keyInfo)
        {

        }

        /// <summary>
        /// Initializes a new instace of the <see cref="NewEncryptedId" /> class from a <see cref="NameId"/> to be encrypted using
        /// specified <see cref="EncryptionMethod" /> for key encryption and the specified <see cref="AsymmetricAlgorithm"/> as the
        /// <paramref name="keyEncryptingKey"/>.
        /// </summary>
        /// <param name="nameId"><see cref="NameId" /> to be encrypted in the constructed instance.</param>
        /// <param name="keyEncryptingKey"><see cref="AsymmetricAlgorithm" /> used to encrypt the symmetric key used for encryption.</param>
        /// <param name="keyEncryptionMethod"><see cref="EncryptionMethod" /> used to encypt the symmetric key used for encryption.</param>
        /// <param name="dataEncryptionMethod"><see cref="EncryptionMethod" /> used to encrypt and decrypt data.</param>
        /// <param name="keyInfo"><see cref="KeyInfo" /> to be included with the key encrypting key the the encrypted data.</param>
        public NewEncryptedId(NameId nameId, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
        {
            try
            {
                var xmlDocument = new XmlDocument() { PreserveWhitespace = true };
                var nameIdXmlElement = nameId.GetXml(xmlDocument);

                EncryptedData = SamlUtil.Encrypt(nameIdXmlElement, keyEncryptingKey, keyEncryptionMethod, dataEncryptionMethod, keyInfo);
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToEncryptId);
            }

        }

        /// <summary>
        /// Initializes a new instace of the <see cref="NewEncryptedId" /> class from a <see cref="NameId"/> to be encrypted
        /// using the default value for the key encryption method and the specified 
        /// <see cref="EncryptionMethod" /> for data encryption and the specified <see cref="X509Certificate2" /> for encryption
        /// of the symmetric key used for data encryption.
        /// </summary>
        /// <param name="nameId"><see cref="NameId" /> to be encrypted in the constructed instance.</param>
        /// <param name="x509Certificate"><see cref="X509Certificate2" /> used to encrypt the symmetric key used for data encryption.</param>
        /// <param name="dataEncryptionMethod"><see cref="EncryptionMethod" /> used to encrypt and decrypt data.</param>
        public NewEncryptedId(NameId nameId, X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
            : this(nameId, x509Certificate, new EncryptionMethod("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p"), dataEncryptionMethod)
        {

        }

        /// <summary>
        /// Initializes a new instace of the <see cref="NewEncryptedId" /> class from a <see cref="NameId"/> to be encrypted using
        /// the specified <see cref="EncryptionMethod" /> for key encryption, the specified <see cref="EncryptionMethod" /> for data encryption and
        /// the specified <see cref="X509Certificate2" /> for encryption of the symmetric key used for data encryption.
        /// </summary>
        /// <param name="nameId"><see cref="NameId" /> to be encrypted in the constructed instance.</param>
        /// <param name="x509Certificate"><see cref="X509Certificate2" /> used to encrypt the symmetric key used for data encryption.</param>
        /// <param name="keyEncryptionMethod"><see cref="EncryptionMethod" /> used to encrypt the symmetric key used for data encryption.</param>
        /// <param name="dataEncryptionMethod"><see cref="EncryptionMethod" /> used to encrypt and decrypt data.</param>
        public NewEncryptedId(NameId nameId, X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            try
            {
                var xmlDocument = new XmlDocument() { PreserveWhitespace = true };
                var nameIdXmlElement = nameId.GetXml(xmlDocument);

                EncryptedData = SamlUtil.Encrypt(nameIdXmlElement, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToEncryptId);
            }
        }

        /// <summary>
        /// Decrypts the encrypted <see cref="NameId" /> from this instance using specified <see cref="AsymmetricAlgorithm" />
        /// as the key decrypting key and the specified <see cref="EncryptionMethod" /> as data decryption method.
        /// </summary>
        /// <param name="keyDecryptingKey"><see cref="AsymmetricAlgorithm" /> to be used to decrypt the symmetric key used in encryption.</param>
        /// <param name="dataEncryptionMethod"><see cref="EncryptionMethod" /> to be used to decrypt the data.</param>
        /// <returns>Unencrypted <see cref="NameId" /> instance.</returns>
        public NameId Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod dataEncryptionMethod)
        {
            return Decrypt(keyDecryptingKey, null, dataEncryptionMethod);
        }

        /// <summary>
        /// Decrypts the encrypted <see cref="NameId" /> from this instance using specified <see cref="AsymmetricAlgorithm" />
        /// as the key decrypting key, the specified <see cref="EncryptionMethod" /> for key decryption and the specified 
        /// <see cref="EncryptionMethod" /> as data decryption method.
        /// </summary>
        /// <param name="keyDecryptingKey"><see cref="AsymmetricAlgorithm" /> to be used to decrypt the symmetric key used in encryption.</param>
        /// <param name="keyEncryptionMethod"><see cref="EncryptionMethod" /> used for decrypting the encryption key.</param>
        /// <param name="dataEncryptionMethod"><see cref="EncryptionMethod" /> to be used to decrypt the data.</param>
        /// <returns>Unencrypted <see cref="NameId" /> instance.</returns>
        public NameId Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            try
            {
                var xmlElement = SamlUtil.Decrypt(EncryptedData, EncryptedKeys, keyDecryptingKey, keyEncryptionMethod, dataEncryptionMethod);
                return new NameId(xmlElement);
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToDecryptId);
            }
        }

        /// <summary>
        /// Decrypts the encrypted <see cref="NameId" /> from this instance using specified <see cref="X509Certificate2" />
        /// and the specified <see cref="EncryptionMethod" /> as data decryption method.
        /// </summary>
        /// <param name="x509Certificate"><see cref="X509Certificate2" /> to be used to decrypt the symmetric key used in encryption.</param>
        /// <param name="dataEncryptionMethod"><see cref="EncryptionMethod" /> to be used to decrypt the data.</param>
        /// <returns>Unencrypted <see cref="NameId" /> instance.</returns>
        public NameId Decrypt(X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
        {
            return Decrypt(x509Certificate, null, dataEncryptionMethod);
        }

        /// <summary>
        /// Decrypts the encrypted <see cref="NameId" /> from this instance using specified <see cref="X509Certificate2" />,
        /// the specified <see cref="EncryptionMethod" /> for key decryption and the specified 
        /// <see cref="EncryptionMethod" /> as data decryption method.
        /// </summary>
        /// <param name="x509Certificate"><see cref="X509Certificate2" /> to be used to decrypt the symmetric key used in encryption.</param>
        /// <param name="keyEncryptionMethod"><see cref="EncryptionMethod" /> used for decrypting the encryption key.</param>
        /// <param name="dataEncryptionMethod"><see cref="EncryptionMethod" /> to be used to decrypt the data.</param>
        /// <returns>Unencrypted <see cref="NameId" /> instance.</returns>
        public NameId Decrypt(X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            try
            {
                var xmlElement = SamlUtil.Decrypt(EncryptedData, EncryptedKeys, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
                return new NameId(xmlElement);
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToDecryptId);
            }
        }

        /// <summary>
        /// Checks whether the specified <see cref="XmlElement" /> contains a valid SAML <see cref="NewEncryptedId" /> instance.
        /// </summary>
        /// <param name="xmlElement"><see cref="XmlElement" /> to be checked for SAML compliance.</param>
        /// <returns>True if the XmlElement contains a valid instance; False otherwise.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return (
                xmlElement.LocalName.Equals("NewEncryptedID") &&
                xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol")
                );
        }

        /// <summary>
        /// Gets the <see cref="XmlElement" /> representation of this instance.
        /// </summary>
        /// <param name="xmlDocument"><see cref="XmlDocument" /> to be used to create the XmlElement instance.</param>
        /// <returns><see cref="XmlElement"/> that contains the XML representation of this instance.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            var xmlElement = xmlDocument.CreateElement("samlp",
                                                       "NewEncryptedID",
                                                       "urn:oasis:names:tc:SAML:2.0:protocol");

            UpdateXml(xmlElement);
            return xmlElement;
        }
    }
}
