/*
 * Encrypts and decrypts a SAML 2.0 NameId in its saml:EncryptedId form. Encryption serializes the
 * NameId into a fresh document and stores SamlUtil.Encrypt's output as EncryptedData. Decryption
 * passes the stored EncryptedData and EncryptedKeys to SamlUtil.Decrypt and rebuilds a NameId. Key
 * material comes from either an AsymmetricAlgorithm or an X509Certificate2.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	public class EncryptedId : EncryptedElementType
	{
		public EncryptedId()
		{
		}

		/// <summary>
		/// Children are extracted by the base constructor before this name check runs.
		/// </summary>
		public EncryptedId(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnEncryptedId);
			}
		}

		public EncryptedId(XmlElement encryptedData, XmlNodeList encryptedKeys)
			: base(encryptedData, encryptedKeys)
		{
		}

		/// <summary>
		/// Defaults key transport to RSA-OAEP when no key method is given.
		/// </summary>
		public EncryptedId(NameId nameId, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
			: this(nameId, keyEncryptingKey, new EncryptionMethod("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p"), dataEncryptionMethod, keyInfo)
		{
		}

		/// <summary>
		/// Every exception inside, including one from a null nameId, becomes SamlException with
		/// status FailedToEncryptId and the original as inner exception.
		/// </summary>
		public EncryptedId(NameId nameId, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
		{
			try
			{
				XmlDocument xmlDocument = new XmlDocument();
				XmlElement assertionElement = nameId.GetXml(xmlDocument);
				base.EncryptedData = SamlUtil.Encrypt(assertionElement, keyEncryptingKey, keyEncryptionMethod, dataEncryptionMethod, keyInfo);
			}
			catch (Exception innerException)
			{
				throw new SamlException(innerException, SamlExceptionStatus.FailedToEncryptId);
			}
		}

		/// <summary>
		/// Like the shorter key-based constructor, this defaults the key transport to the RSA-OAEP
		/// method URI.
		/// </summary>
		public EncryptedId(NameId nameId, X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
			: this(nameId, x509Certificate, new EncryptionMethod("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p"), dataEncryptionMethod)
		{
		}

		public EncryptedId(NameId nameId, X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				XmlDocument xmlDocument = new XmlDocument();
				XmlElement assertionElement = nameId.GetXml(xmlDocument);
				base.EncryptedData = SamlUtil.Encrypt(assertionElement, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
			}
			catch (Exception innerException)
			{
				throw new SamlException(innerException, SamlExceptionStatus.FailedToEncryptId);
			}
		}

		public NameId Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod dataEncryptionMethod)
		{
			return Decrypt(keyDecryptingKey, (EncryptionMethod)null, dataEncryptionMethod);
		}

		/// <summary>
		/// Failures, including a decrypted element the NameId constructor rejects, are rethrown as
		/// SamlException carrying a message text and the inner exception, not a status value.
		/// </summary>
		public NameId Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				XmlElement elem = SamlUtil.Decrypt(base.EncryptedData, base.EncryptedKeys, keyDecryptingKey, keyEncryptionMethod, dataEncryptionMethod);
				NameId result = new NameId(elem);
				return result;
			}
			catch (Exception innerException)
			{
				throw new SamlException("Failed to decrypt identifier.", innerException);
			}
		}

		public NameId Decrypt(X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
		{
			return Decrypt(x509Certificate, null, dataEncryptionMethod);
		}

		/// <summary>
		/// Same path as the key-based overload, with the certificate supplying the decryption key.
		/// </summary>
		public NameId Decrypt(X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				XmlElement elem = SamlUtil.Decrypt(base.EncryptedData, base.EncryptedKeys, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
				NameId result = new NameId(elem);
				return result;
			}
			catch (Exception innerException)
			{
				throw new SamlException("Failed to decrypt identifier.", innerException);
			}
		}

		/// <summary>
		/// Ordinal match on local name and assertion namespace; the prefix plays no part.
		/// </summary>
		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("EncryptedId") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
		}

		/// <summary>
		/// The saml prefix is fixed. UpdateXml appends deep copies with EncryptedData before the
		/// keys, so the source nodes may come from another document.
		/// </summary>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("saml", "EncryptedId", "urn:oasis:names:tc:SAML:2.0:assertion");
			UpdateXml(xmlElement);
			return xmlElement;
		}
	}
}
