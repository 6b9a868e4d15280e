using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
	// Summary:
	//     Represents the SAML 2.0 metadata ContactPerson element.
	//
	// Remarks:
	//     The SAML 2.0 metadata ContactPerson element is defined in OASIS SAML 2.0 metadata
	//     specification.
	public class ContactPerson : ContactType
	{
		// Summary:
		//     Default constructor of ContactPerson class.
		public ContactPerson()
		{
		}

		// Summary:
		//     Constructor of ContactPerson class with an XML element.
		//
		// Parameters:
		//   xmlElement:
		//     The XML element that contains the SAML 2.0 metadata ContactPerson element.
		//
		// Exceptions:
		//   ComponentPro.Saml.SamlException:
		//     The XML element does not contain SAML 2.0 metadata ContactPerson element.
		//
		// Remarks:
		//     The SAML 2.0 metadata ContactPerson element is defined in OASIS SAML 2.0 metadata
		//     specification.
		public ContactPerson(XmlElement xmlElement)
			: base(xmlElement)
		{
			// The base constructor has already read the element before this check runs, so a wrong
			// element is rejected only after that work is done.
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAContactPerson);
			}
		}

		// Summary:
		//     Determines whether the specified XML element is valid to construct a SAML 2.0
		//     metadata ContactPerson element.
		//
		// Parameters:
		//   xmlElement:
		//     The XML element that contains the SAML 2.0 metadata ContactPerson element.
		//
		// Returns:
		//     True if the specified XML element is valid to construct a SAML 2.0 metadata
		//     ContactPerson element.
		//
		// Remarks:
		//     The SAML 2.0 metadata ContactPerson element is defined in OASIS SAML 2.0 metadata
		//     specification.
		public static bool IsValid(XmlElement xmlElement)
		{
			// Both the local name and the metadata namespace must match. The comparison is ordinal
			// and case-sensitive, and the prefix is ignored.
			return xmlElement.LocalName.Equals("ContactPerson") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
		}

		
		// Summary:
		//     XML representation of the ContactPerson.
		//
		// Parameters:
		//   xmlDocument:
		//     The XML document that will own the XML element returned.
		//
		// Returns:
		//     The XML presentation of the security token.
		//
		// See Also:
		//   ComponentPro.Saml.SamlObject.WriteXml(System.Xml.XmlDocument)
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			// The "md" prefix only affects how the element is written out. Consumers match on the
			// namespace URI.
			XmlElement xmlElement = xmlDocument.CreateElement("md", "ContactPerson", "urn:oasis:names:tc:SAML:2.0:metadata");
			// The base class appends the attribute and child elements in the order the metadata
			// schema expects.
			UpdateXml(xmlElement);
			return xmlElement;
		}
	}
}
