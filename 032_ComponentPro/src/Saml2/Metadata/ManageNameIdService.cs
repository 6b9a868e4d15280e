using System.Xml;
using ComponentPro.Saml;


namespace ComponentPro.Saml2.Metadata
{
	/// <summary>
	/// Represents a SAML 2.0 ManageNameIdService type.	
	/// </summary>
	public class ManageNameIdService : Endpoint
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public ManageNameIdService()
		{
		}


		/// <summary>
		/// Creates a new object from an XML element
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <exception cref="T:ComponentPro.Saml.SamlException">The XML element is not a ManageNameIdService type.</exception>
		public ManageNameIdService(XmlElement xmlElement)
			: base(xmlElement)
		{
			// Base parsing runs before the name check, so an element of the wrong kind may fail
			// inside the base constructor first.
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAManageNameIdService);
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="T:ComponentPro.Saml2.Metadata.ManageNameIdService"/> class.
		/// </summary>
		/// <param name="binding">The binding.</param>
		/// <param name="location">The location.</param>
		/// <param name="responseLocation">The response location.</param>
		public ManageNameIdService(string binding, string location, string responseLocation)
			: base(binding, location, responseLocation)
		{
		}


		/// <summary>
		/// Checks whether the XML element is a ManageNameIdService element type
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>Whether the XML element is a ManageNameIdService element type.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("ManageNameIDService")
			&& xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
		}


		/// <summary>
		/// Gets the XML representation.
		/// </summary>
		/// <param name="xmlDocument">XML document to which the XML representation is to belong</param>
		/// <returns>XML element that represents the XML representation</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			// The element name uses "ID" in capitals, matching IsValid, even though the class name
			// is ManageNameIdService.
			XmlElement xmlElement = xmlDocument.CreateElement("md", "ManageNameIDService", "urn:oasis:names:tc:SAML:2.0:metadata");
			UpdateXml(xmlElement);

			return xmlElement;
		}
	}
}
