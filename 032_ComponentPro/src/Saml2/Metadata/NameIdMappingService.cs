using System.Xml;
using ComponentPro.Saml;


namespace ComponentPro.Saml2.Metadata
{
	/// <summary>
	/// Represents a SAML 2.0 NameIdMappingService type.	
	/// </summary>
	public class NameIdMappingService : Endpoint
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public NameIdMappingService()
		{
		}


		/// <summary>
		/// Creates a new object from an XML element
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <exception cref="T:ComponentPro.Saml.SamlException">The XML element is not a NameIdMappingService type.</exception>
		public NameIdMappingService(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnNameIdMappingService);
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="T:ComponentPro.Saml2.Metadata.NameIdMappingService"/> class.
		/// </summary>
		/// <param name="binding">The binding.</param>
		/// <param name="location">The location.</param>
		/// <param name="responseLocation">The response location.</param>
		public NameIdMappingService(string binding, string location, string responseLocation)
			: base(binding, location, responseLocation)
		{
		}


		/// <summary>
		/// Checks whether the XML element is a NameIdMappingService element type
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>Whether the XML element is a NameIdMappingService element type.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("NameIDMappingService")
			&& xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
		}


		/// <summary>
		/// Gets the XML representation.
		/// </summary>
		/// <param name="xmlDocument">XML document to which the XML representation is to belong</param>
		/// <returns>XML element that represents the XML representation</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("md", "NameIDMappingService", "urn:oasis:names:tc:SAML:2.0:metadata");
			UpdateXml(xmlElement);

			return xmlElement;
		}
	}
}
