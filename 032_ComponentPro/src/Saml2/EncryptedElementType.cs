/*
 * Holds the two parts of an XML-encrypted SAML element: one xenc EncryptedData element and any
 * xenc EncryptedKey elements beside it. Parsing picks them from a wrapper's direct children, and
 * subclasses write them into their own wrapper through UpdateXml. GetEncryptedKeyObjects turns the
 * raw key elements into EncryptedKey objects.
 */
using System.Collections.Generic;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	public abstract class EncryptedElementType : SamlObject
	{
		private XmlElement encryptedData;

		private XmlNodeList encryptedKeys;

		public XmlElement EncryptedData
		{
			get
			{
				return encryptedData;
			}
			set
			{
				encryptedData = value;
			}
		}

		public XmlNodeList EncryptedKeys
		{
			get
			{
				return encryptedKeys;
			}
			set
			{
				encryptedKeys = value;
			}
		}

		protected EncryptedElementType()
			: base(null)
		{
		}

		protected EncryptedElementType(XmlElement xmlElement)
			: base(xmlElement)
		{
			// When no EncryptedData child exists this yields null, so EncryptedData may be null
			// after parsing.
			encryptedData = (XmlElement)xmlElement.SelectSingleNode("*[local-name(.) = 'EncryptedData' and namespace-uri(.) = 'http://www.w3.org/2001/04/xmlenc#']");
			// Only direct child keys are taken; keys nested inside EncryptedData stay within it
			// and are written out with it by UpdateXml.
			encryptedKeys = xmlElement.SelectNodes("*[local-name(.) = 'EncryptedKey' and namespace-uri(.) = 'http://www.w3.org/2001/04/xmlenc#']");
		}

		public EncryptedElementType(XmlElement encryptedData, XmlNodeList encryptedKeys)
			: base(encryptedData)
		{
			this.encryptedData = encryptedData;
			this.encryptedKeys = encryptedKeys;
		}

		/// <summary>
		/// Null parts are skipped, and the foreach casts each key node to XmlElement, so a list
		/// assigned through EncryptedKeys must hold elements only.
		/// </summary>
		protected void UpdateXml(XmlElement xmlElement)
		{
			if (encryptedData != null)
			{
				xmlElement.AppendChild(xmlElement.OwnerDocument.ImportNode(encryptedData, deep: true));
			}
			if (encryptedKeys != null)
			{
				foreach (XmlElement encryptedKey in encryptedKeys)
				{
					xmlElement.AppendChild(xmlElement.OwnerDocument.ImportNode(encryptedKey, deep: true));
				}
			}
		}

		/// <summary>
		/// A null list yields an empty array; if EncryptedKey.LoadXml rejects an element, its
		/// exception propagates.
		/// </summary>
		public EncryptedKey[] GetEncryptedKeyObjects()
		{
			List<EncryptedKey> list = new List<EncryptedKey>();
			if (encryptedKeys == null)
			{
				return list.ToArray();
			}
			foreach (XmlElement encryptedKey in encryptedKeys)
			{
				EncryptedKey encryptedKey2 = new EncryptedKey();
				encryptedKey2.LoadXml(encryptedKey);
				list.Add(encryptedKey2);
			}
			return list.ToArray();
		}
	}
}
