/*
 * Encrypts a SAML 2.0 Attribute and recovers it. Encrypting constructors serialize the attribute
 * into a new empty document from Saml2Object.CreateEmptyXmlDocument. They pass that element to
 * SamlUtil.Encrypt with either an asymmetric key and KeyInfo or an X.509 certificate, and store
 * the result in the inherited EncryptedData. Decrypt overloads call SamlUtil.Decrypt on
 * EncryptedData, using the stored EncryptedKeys or a caller-supplied EncryptedKey, then parse the
 * element into an Attribute. Failures inside encryption and decryption are rethrown as
 * SamlException.
 */
using System;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	public class EncryptedAttribute : EncryptedElementType
	{
		public EncryptedAttribute()
			: base() { }

		/// <summary>
		/// The base parses the element first; an element with the wrong name or namespace is then
		/// rejected with XmlIsNotAnEncryptedAttribute.
		/// </summary>
		public EncryptedAttribute(XmlElement xmlElement)
			: base(xmlElement) 
		{
			if (!EncryptedAttribute.IsValid(xmlElement))
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnEncryptedAttribute);
		}


		public EncryptedAttribute(System.Xml.XmlElement encryptedData, System.Xml.XmlNodeList encryptedKeys)
			: base(encryptedData, encryptedKeys) { }


		/// <summary>
		/// Only the key method defaults here, to RSA-OAEP; the caller must supply the data method.
		/// </summary>
		public EncryptedAttribute(Attribute samlAttribute, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
			: this(samlAttribute, keyEncryptingKey, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), dataEncryptionMethod, keyInfo) { }

		public EncryptedAttribute(Attribute samlAttribute, AsymmetricAlgorithm keyEncryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod, KeyInfo keyInfo)
		{
			try
			{
				// A new empty document gives GetXml an owner for the attribute's element,
				// independent of any document the caller holds.
				XmlDocument xmlDocument = Saml2Object.CreateEmptyXmlDocument();

				XmlElement attributeXmlElement = samlAttribute.GetXml(xmlDocument);

				this.EncryptedData = SamlUtil.Encrypt(attributeXmlElement, keyEncryptingKey, keyEncryptionMethod, dataEncryptionMethod, keyInfo);
			}
			catch (Exception ex)
			{
				throw new SamlException(ex, SamlExceptionStatus.FailedToEncryptSamlAttribute);
			}
		}


		public EncryptedAttribute(Attribute samlAttribute, X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
			: this(samlAttribute, x509Certificate, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), dataEncryptionMethod) { }

		public EncryptedAttribute(Attribute samlAttribute, X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				XmlDocument xmlDocument = Saml2Object.CreateEmptyXmlDocument();

				XmlElement attributeXmlElement = samlAttribute.GetXml(xmlDocument);

				this.EncryptedData = SamlUtil.Encrypt(attributeXmlElement, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
			}
			catch (Exception ex)
			{
				throw new SamlException(ex, SamlExceptionStatus.FailedToEncryptSamlAttribute);
			}
		}


		public Attribute Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod dataEncryptionMethod)
		{
			// The cast selects the EncryptionMethod overload. A bare null would be ambiguous with
			// the EncryptedKey overload below.
			return this.Decrypt(keyDecryptingKey, (EncryptionMethod)null, dataEncryptionMethod);
		}

		/// <summary>
		/// Any exception, including one thrown while parsing the Attribute, is wrapped with
		/// FailedToDecryptSamlAttribute.
		/// </summary>
		public Attribute Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			Attribute clearTextAttribute;
			try
			{
				XmlElement xmlElement = SamlUtil.Decrypt(this.EncryptedData, this.EncryptedKeys, keyDecryptingKey, keyEncryptionMethod, dataEncryptionMethod);
				clearTextAttribute = new Attribute(xmlElement);
			}
			catch (Exception ex)
			{
				throw new SamlException(ex, SamlExceptionStatus.FailedToDecryptSamlAttribute);
			}
			return clearTextAttribute;
		}

		public Attribute Decrypt(X509Certificate2 x509Certificate, EncryptionMethod dataEncryptionMethod)
		{
			return this.Decrypt(x509Certificate, null, dataEncryptionMethod);
		}

		public Attribute Decrypt(X509Certificate2 x509Certificate, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
		{
			Attribute clearTextAttribute;
			try
			{
				XmlElement xmlElement = SamlUtil.Decrypt(this.EncryptedData, this.EncryptedKeys, x509Certificate, keyEncryptionMethod, dataEncryptionMethod);
				clearTextAttribute = new Attribute(xmlElement);
			}
			catch (Exception ex)
			{
				throw new SamlException(ex, SamlExceptionStatus.FailedToDecryptSamlAttribute);
			}
			return clearTextAttribute;
		}


		/// <summary>
		/// Decrypts with the supplied EncryptedKey instead of the stored EncryptedKeys, and takes
		/// no key method.
		/// </summary>
		public Attribute Decrypt(AsymmetricAlgorithm keyDecryptingKey, EncryptedKey encryptedKey, EncryptionMethod dataEncryptionMethod)
		{
			try
			{
				XmlElement xmlElement = SamlUtil.Decrypt(this.EncryptedData, encryptedKey, keyDecryptingKey, dataEncryptionMethod);
				return new Attribute(xmlElement);
			}
			catch (Exception ex)
			{
				throw new SamlException(ex, SamlExceptionStatus.FailedToDecryptSamlAttribute);
			}
		}


		/// <summary>
		/// Compares the local name and the SAML 2.0 assertion namespace ordinally and does not
		/// check the prefix. A null element throws NullReferenceException.
		/// </summary>
		public static Boolean IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("EncryptedAttribute") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
		}

		/// <summary>
		/// Returns a new saml-prefixed element filled by UpdateXml; it is not yet attached to the
		/// document.
		/// </summary>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement encryptedAttributeXmlElement = xmlDocument.CreateElement("saml", "EncryptedAttribute", "urn:oasis:names:tc:SAML:2.0:assertion");

			this.UpdateXml(encryptedAttributeXmlElement);

			return encryptedAttributeXmlElement;
		}
	}
}
