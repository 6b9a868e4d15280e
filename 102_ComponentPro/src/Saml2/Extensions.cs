/*
 * Carries the arbitrary child nodes of a SAML 2.0 protocol Extensions element and writes them back
 * under a samlp:Extensions element in any target document.
 */
using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	public class Extensions : SamlObject
	{
		XmlNodeList data;

		///<summary>
		///Initializes a new instance of the Extensions class.
		///</summary>
		public Extensions()
			: base(null) { }

		public Extensions(XmlElement xmlElement)
			: base(xmlElement) 
		{
			if (!Extensions.IsValid(xmlElement))
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnExtensions);

			// Keeps the live ChildNodes list of the source element, so later changes to that
			// element show through Data.
			this.data = xmlElement.ChildNodes;
		}

		public Extensions(XmlNodeList data)
			: this()
		{
			this.data = data;
		}

		public static Boolean IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("Extensions") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
		}

		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement extensionsXmlElement = xmlDocument.CreateElement("samlp", "Extensions", "urn:oasis:names:tc:SAML:2.0:protocol");

			if (this.data != null)
			{
				foreach (XmlNode dataXmlNode in this.data)
				{
					// ImportNode deep-copies each node into the target document and leaves the
					// source nodes in place. A null Data yields an empty Extensions element.
					extensionsXmlElement.AppendChild(extensionsXmlElement.OwnerDocument.ImportNode(dataXmlNode, true));
				}
			}

			return extensionsXmlElement;
		}

		public XmlNodeList Data
		{
			get { return this.data; }
			set { this.data = value; }
		}
	}
}
