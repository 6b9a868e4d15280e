/*
 * Encrypts a SAML 2.0 NameId into an EncryptedId and decrypts it back. Encrypting constructors
 * serialize the NameId into a new empty document and hand it to SamlUtil.Encrypt with an
 * asymmetric key and KeyInfo or an X.509 certificate. The key method defaults to RSA-OAEP, and the
 * result is stored in the inherited EncryptedData. Decrypt overloads pass EncryptedData and
 * EncryptedKeys to SamlUtil.Decrypt and parse the clear-text element as a NameId.
 */
using System;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Saml;

namespace ComponentPro.Saml2 
{
	public class EncryptedId : EncryptedElementType
	{
		public EncryptedId()
			: base() { }

		/// <summary>
		/// The base parses the element first; a wrong name or namespace is then rejected with
		/// XmlIsNotAnEncryptedId.
		/// </summary>
		public EncryptedId(XmlElement xmlElement)
			: base(xmlElement) 
		{
			if (!EncryptedId.IsValid(xmlElement))
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnEncryptedId);
		}


		public EncryptedId(System.Xml.XmlElement encryptedData, System.Xml.XmlNodeList encryptedKeys)
			: base(encryptedData, encryptedKeys) { }


        public EncryptedId(NameId nameId, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
			: this(nameId, keyEncryptingKey, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), dataEncryptionMethod, keyInfo) { }

        /// <summary>
        /// Exceptions from serializing the NameId or from encrypting it are wrapped with
        /// FailedToEncryptId.
        /// </summary>
        public EncryptedId(NameId nameId, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
		{
			try
			{
				// A new empty document owns the serialized NameId, so the caller's documents are
				// not touched.
				XmlDocument xmlDocument = Saml2Object.CreateEmptyXmlDocument();

                XmlElement nameIdXmlElement = nameId.GetXml(xmlDocument);

                this.EncryptedData = SamlUtil.Encrypt(nameIdXmlElement, keyEncryptingKey, keyEncryptionMethod, dataEncryptionMethod, keyInfo);
			}
			catch (Exception ex)
			{
				throw new SamlException(ex, SamlExceptionStatus.FailedToEncryptId);
			}
		}



        public EncryptedId(NameId nameId, X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
			: this(nameId, x509Certificate, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), dataEncryptionMethod) { }

        public EncryptedId(NameId nameId, X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				XmlDocument xmlDocument = Saml2Object.CreateEmptyXmlDocument();

                XmlElement nameIdXmlElement = nameId.GetXml(xmlDocument);

                this.EncryptedData = SamlUtil.Encrypt(nameIdXmlElement, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
			}
			catch (Exception ex)
			{
				throw new SamlException(ex, SamlExceptionStatus.FailedToEncryptId);
			}
		}


        public NameId Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod dataEncryptionMethod)
		{
			// Passes a null key method, leaving its handling to SamlUtil.Decrypt. No cast is
			// needed because this class has no EncryptedKey overload.
			return this.Decrypt(keyDecryptingKey, null, dataEncryptionMethod);
		}

        /// <summary>
        /// Any failure, NameId parsing included, is wrapped in a SamlException built from a message
        /// string rather than a status value.
        /// </summary>
        public NameId Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
            NameId clearTextObject;
			try
			{
				XmlElement xmlElement = SamlUtil.Decrypt(this.EncryptedData, this.EncryptedKeys, keyDecryptingKey, keyEncryptionMethod, dataEncryptionMethod);
                clearTextObject = new NameId(xmlElement);
			}
			catch (Exception ex)
			{
                throw new SamlException("Failed to decrypt identifier.", ex);
			}
			return clearTextObject;
		}

        public NameId Decrypt(X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
		{
			return this.Decrypt(x509Certificate, null, dataEncryptionMethod);
		}

        /// <summary>
        /// Mirrors the asymmetric-key overload, taking the key material from the certificate.
        /// </summary>
        public NameId Decrypt(X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
            NameId clearTextObject;
			try
			{
				XmlElement xmlElement = SamlUtil.Decrypt(this.EncryptedData, this.EncryptedKeys, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
                clearTextObject = new NameId(xmlElement);
			}
			catch (Exception ex)
			{
                throw new SamlException("Failed to decrypt identifier.", ex);
			}
			return clearTextObject;
		}


		/// <summary>
		/// Compares the local name and the SAML 2.0 assertion namespace ordinally and does not
		/// check the prefix. A null element throws NullReferenceException.
		/// </summary>
		public static Boolean IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("EncryptedId") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
		}

		/// <summary>
		/// Returns a new saml-prefixed element filled by UpdateXml and not yet appended to the
		/// document.
		/// </summary>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement encryptedIdXmlElement = xmlDocument.CreateElement("saml", "EncryptedId", "urn:oasis:names:tc:SAML:2.0:assertion");

			this.UpdateXml(encryptedIdXmlElement);

			return encryptedIdXmlElement;
		}
	}
}
