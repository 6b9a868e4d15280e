/*
 * Wraps a SAML 2.0 attribute in XML encryption. The encrypting constructors serialize an Attribute
 * into a fresh XmlDocument and pass it, with an asymmetric key or a certificate, to
 * SamlUtil.Encrypt. They keep the result as EncryptedData. The Decrypt overloads send the stored
 * EncryptedData and keys back through SamlUtil.Decrypt and rebuild an Attribute. GetXml only
 * creates the wrapper element; its children come from the base class's UpdateXml.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	public class EncryptedAttribute : EncryptedElementType
	{
		public EncryptedAttribute()
		{
		}

		/// <summary>
		/// The base constructor runs first and extracts EncryptedData and EncryptedKeys, so the
		/// name check comes after extraction. A wrong name or namespace still ends in
		/// SamlException.
		/// </summary>
		public EncryptedAttribute(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnEncryptedAttribute);
			}
		}

		public EncryptedAttribute(XmlElement encryptedData, XmlNodeList encryptedKeys)
			: base(encryptedData, encryptedKeys)
		{
		}

		/// <summary>
		/// When no key transport method is given, the session key is wrapped with RSA-OAEP.
		/// </summary>
		public EncryptedAttribute(Attribute samlAttribute, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
			: this(samlAttribute, keyEncryptingKey, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), dataEncryptionMethod, keyInfo)
		{
		}

		/// <summary>
		/// Any failure, including a NullReferenceException from a null samlAttribute, is rethrown
		/// as SamlException with status FailedToEncryptSamlAttribute and the cause as inner
		/// exception.
		/// </summary>
		public EncryptedAttribute(Attribute samlAttribute, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
		{
			try
			{
				XmlDocument xmlDocument = new XmlDocument();
				XmlElement assertionElement = samlAttribute.GetXml(xmlDocument);
				base.EncryptedData = SamlUtil.Encrypt(assertionElement, keyEncryptingKey, keyEncryptionMethod, dataEncryptionMethod, keyInfo);
			}
			catch (Exception innerException)
			{
				throw new SamlException(innerException, SamlExceptionStatus.FailedToEncryptSamlAttribute);
			}
		}

		public EncryptedAttribute(Attribute samlAttribute, X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
			: this(samlAttribute, x509Certificate, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), dataEncryptionMethod)
		{
		}

		/// <summary>
		/// Same flow as the key-based constructor, except that the certificate supplies the key and
		/// no KeyInfo is passed.
		/// </summary>
		public EncryptedAttribute(Attribute samlAttribute, X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				XmlDocument xmlDocument = new XmlDocument();
				XmlElement assertionElement = samlAttribute.GetXml(xmlDocument);
				base.EncryptedData = SamlUtil.Encrypt(assertionElement, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
			}
			catch (Exception innerException)
			{
				throw new SamlException(innerException, SamlExceptionStatus.FailedToEncryptSamlAttribute);
			}
		}

		public Attribute Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod dataEncryptionMethod)
		{
			// The cast is required: a bare null would match both this EncryptionMethod overload
			// and the EncryptedKey overload, and the call would be ambiguous.
			return Decrypt(keyDecryptingKey, (EncryptionMethod)null, dataEncryptionMethod);
		}

		/// <summary>
		/// The decrypted element is parsed by the Attribute constructor, so output that is not a
		/// valid attribute also surfaces as SamlException with status FailedToDecryptSamlAttribute.
		/// </summary>
		public Attribute Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				XmlElement elem = SamlUtil.Decrypt(base.EncryptedData, base.EncryptedKeys, keyDecryptingKey, keyEncryptionMethod, dataEncryptionMethod);
				Attribute result = new Attribute(elem);
				return result;
			}
			catch (Exception innerException)
			{
				throw new SamlException(innerException, SamlExceptionStatus.FailedToDecryptSamlAttribute);
			}
		}

		public Attribute Decrypt(X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
		{
			return Decrypt(x509Certificate, null, dataEncryptionMethod);
		}

		public Attribute Decrypt(X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				XmlElement elem = SamlUtil.Decrypt(base.EncryptedData, base.EncryptedKeys, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
				Attribute result = new Attribute(elem);
				return result;
			}
			catch (Exception innerException)
			{
				throw new SamlException(innerException, SamlExceptionStatus.FailedToDecryptSamlAttribute);
			}
		}

		/// <summary>
		/// Uses the caller's EncryptedKey, such as one from GetEncryptedKeyObjects, instead of the
		/// stored EncryptedKeys list.
		/// </summary>
		public Attribute Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptedKey encryptedKey, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				Attribute result = new Attribute(SamlUtil.Decrypt(base.EncryptedData, encryptedKey, keyDecryptingKey, dataEncryptionMethod));
				return result;
			}
			catch (Exception innerException)
			{
				throw new SamlException(innerException, SamlExceptionStatus.FailedToDecryptSamlAttribute);
			}
		}

		/// <summary>
		/// Ordinal match on local name and namespace only, so any prefix is accepted; a null
		/// element throws NullReferenceException.
		/// </summary>
		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("EncryptedAttribute") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
		}

		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("saml", "EncryptedAttribute", "urn:oasis:names:tc:SAML:2.0:assertion");
			UpdateXml(xmlElement);
			return xmlElement;
		}
	}
}
