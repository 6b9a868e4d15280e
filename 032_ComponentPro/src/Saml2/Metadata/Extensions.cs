using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
	
	// Summary:
	//     Represents the SAML 2.0 metadata Extensions element.
	//
	// Remarks:
	//     The SAML 2.0 metadata Extensions element is defined in OASIS SAML 2.0 metadata
	//     specification.
	public class Extensions : SamlObject
	{
		private IList<XmlElement> _elements = new List<XmlElement>();

		// Summary:
		//     Default constructor of Extensions class.
		public Extensions()
			: base((XmlElement)null)
		{
		}

		// Summary:
		//     Constructor of Extensions class with an XML element.
		//
		// Parameters:
		//   xmlElement:
		//     The XML element that contains the SAML 2.0 metadata Extensions element.
		//
		// Remarks:
		//     The SAML 2.0 metadata Extensions element is defined in OASIS SAML 2.0 metadata
		//     specification.
		public Extensions(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnExtensions);
			}
			// Only element children are kept. Text, comments and whitespace inside Extensions are
			// dropped.
			foreach (XmlNode childNode in xmlElement.ChildNodes)
			{
				if (childNode is XmlElement)
				{
					// The elements still belong to the source document. GetXml copies them, so the
					// source document stays unchanged.
					_elements.Add((XmlElement)childNode);
				}
			}
		}

		
		// Summary:
		//     Determines whether the specified XML element is valid to construct a SAML 2.0
		//     metadata Extensions element.
		//
		// Parameters:
		//   xmlElement:
		//     The XML element that contains the SAML 2.0 metadata Extensions element.
		//
		// Returns:
		//     True if the specified XML element is valid to construct a SAML 2.0 metadata
		//     Extensions element.
		//
		// Remarks:
		//     The SAML 2.0 metadata Extensions element is defined in OASIS SAML 2.0 metadata
		//     specification.
		public static bool IsValid(XmlElement xmlElement)
		{
			// Only the metadata-namespace Extensions element matches this test. The children
			// inside it may belong to any namespace.
			return xmlElement.LocalName.Equals("Extensions") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
		}

		
		// Summary:
		//     XML representation of the extensions.
		//
		// Parameters:
		//   xmlDocument:
		//     The XML document that will own the XML element returned.
		//
		// Returns:
		//     The XML presentation of the extension.
		//
		// See Also:
		//   ComponentPro.Saml.SamlObject.WriteXml(System.Xml.XmlDocument)
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("md", "Extensions", "urn:oasis:names:tc:SAML:2.0:metadata");
			foreach (XmlElement element in _elements)
			{
				// Each stored element is deep-copied into the target document, so the same
				// Extensions object can be written to several documents.
				xmlElement.AppendChild(xmlDocument.ImportNode(element, true));
			}
			return xmlElement;
		}

		// Summary:
		//     Gets or sets the XML elements.
		//
		// Remarks:
		//     This maps to all the XML elements contained in Extensions element as defined
		//     in SAML 2.0 metadata specification.
		public IList<XmlElement> Elements
		{
			get
			{
				return _elements;
			}
			set
			{
				_elements = value;
			}
		}
	}
}
