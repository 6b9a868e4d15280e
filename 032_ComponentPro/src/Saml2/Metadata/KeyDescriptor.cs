using System;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using ComponentPro.Saml;


namespace ComponentPro.Saml2.Metadata
{
	/// <summary>
	/// Represents a SAML 2.0 KeyDescriptor element type.	
	/// </summary>
	public class KeyDescriptor : SamlObject
	{
		private XmlElement keyInfo;
		private IList<XmlElement> encryptionMethods = new List<XmlElement>();
		private string use;


		/// <summary>
		/// Default constructor
		/// </summary>
		public KeyDescriptor()
			: base(null)
		{
		}


		/// <summary>
		/// Creates a new object from an XML element
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <exception cref="T:ComponentPro.Saml.SamlException">The XML element is not an KeyDescriptor element type.</exception>
		public KeyDescriptor(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAKeyDescriptor);
			}

			// The use attribute may be absent, and GetXml then omits it.
			this.use = xmlElement.GetAttrVal("use");

			foreach (XmlNode node in xmlElement.ChildNodes)
			{
				XmlElement childElement = node as XmlElement;
				if (childElement != null)
				{
					if (IsKeyInfo(childElement))
					{
						// If several KeyInfo children exist, the last one wins.
						keyInfo = childElement;
					}
					else if (IsEncryptionMethod(childElement))
					{
						encryptionMethods.Add(childElement);
					}
				}
			}
		}


		/// <summary>
		/// Gets the encrytion mehtod's algorithm from an XML element.
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>The value of the Algorithm attribute.</returns>
		public static string GetEncryptionMethodAlgorithm(XmlElement xmlElement)
		{
			return xmlElement.GetAttrVal("Algorithm");
		}


		/// <summary>
		/// Adds an encryption method to this key descriptor.
		/// </summary>
		/// <param name="encryptionMethodAlgorithm">The encryption method algorithm.</param>
		public void AddEncryptionMethod(string encryptionMethodAlgorithm)
		{
			// Each method element is created in its own throwaway document; GetXml imports it into
			// the target document, so ownership does not matter here.
			XmlDocument xmlOwner = SamlUtil.CreateNewXmlDocument();
			XmlElement xmlElement = xmlOwner.CreateElement("md", "EncryptionMethod", "urn:oasis:names:tc:SAML:2.0:metadata");
			xmlElement.SetAttribute("Algorithm", encryptionMethodAlgorithm);
			this.encryptionMethods.Add(xmlElement);
		}


		/// <summary>
		/// Checks whether the XML element is an EncryptionMethod element under the metadata namespace.
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>Whether the XML element is an EncryptionMethod element.</returns>
		private static bool IsEncryptionMethod(XmlElement xmlElement)
		{
			return (xmlElement.LocalName.Equals("EncryptionMethod")
			&& xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"));
		}


		/// <summary>
		/// Checks whether the XML element is a KeyInfo element under the XML signature namespace.
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>Whether the XML element is a KeyInfo element.</returns>
		private static bool IsKeyInfo(XmlElement xmlElement)
		{
			return (xmlElement.LocalName.Equals("KeyInfo")
			&& xmlElement.NamespaceURI.Equals("http://www.w3.org/2000/09/xmldsig#"));
		}


		/// <summary>
		/// Checks whether the XML element is a KeyDescriptor element type
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>Whether the XML element is a KeyDescriptor element type.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return (xmlElement.LocalName.Equals("KeyDescriptor")
			&& xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"));
		}


		/// <summary>
		/// Gets the XML representation.
		/// </summary>
		/// <param name="xmlDocument">XML document to which the XML representation is to belong</param>
		/// <returns>XML element that represents the XML representation</returns>
		/// <exception cref="T:ComponentPro.Saml.SamlException">
		/// An encryption method is not an EncryptionMethod element under the metadata namespace.
		/// </exception>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("md", "KeyDescriptor", "urn:oasis:names:tc:SAML:2.0:metadata");

			// A null or empty use is treated as absent, so an empty attribute is never written.
			if (!String.IsNullOrEmpty(use))
			{
				xmlElement.SetAttribute("use", use);
			}

			if (keyInfo != null)
			{
				// ImportNode copies the stored element, so the returned element shares no nodes
				// with this object's state.
				xmlElement.AppendChild(xmlDocument.ImportNode(keyInfo, true));
			}

			foreach (XmlElement encryptionMethod in encryptionMethods)
			{
				// The list is public and settable, so any element may have been added; anything
				// other than md:EncryptionMethod stops serialization.
				if (!IsEncryptionMethod(encryptionMethod))
				{
					throw new SamlException("The XML is not an encryption method under the metadata namespace.");
				}
				xmlElement.AppendChild(xmlDocument.ImportNode(encryptionMethod, true));
			}

			return xmlElement;

		}


		/// <summary>
		/// Represents EncryptionMethod element types containing information about key-dependent algorithms, 
		/// their parameters, or determine their presence. 
		/// </summary>
		public IList<XmlElement> EncryptionMethods
		{
			get { return encryptionMethods; }
			set { encryptionMethods = value; }
		}


		/// <summary>
		/// Gets or sets the KeyInfo element.
		/// </summary>
		public XmlElement KeyInfo
		{
			get { return keyInfo; }
			set { keyInfo = value; }
		}


		/// <summary>
		/// Gets the KeyInfo object from the XML attribute KeyInfo.
		/// </summary>
		public KeyInfo KeyInfoObject
		{
			get
			{
				// A new KeyInfo is built on every read, so changes made to the returned object are
				// not kept.
				KeyInfo keyInfo = new KeyInfo();
				keyInfo.LoadXml(this.keyInfo);

				return keyInfo;
			}
		}


		/// <summary>
		/// Gets or sets whether this key is used for signing, encryption, or both. 
		/// </summary>
		public string Use
		{
			get { return use; }
			set { use = value; }
		}
	}
}
