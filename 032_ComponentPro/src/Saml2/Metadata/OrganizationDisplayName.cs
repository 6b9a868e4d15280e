using System.Xml;
using ComponentPro.Saml;


namespace ComponentPro.Saml2.Metadata
{
	/// <summary>
	/// Represents a SAML 2.0 OrganizationDisplayName element type.	
	/// </summary>
	/// <remarks>
	/// Specifies a localized name of the organization responsible for the SAML entity
	/// (such as a SAML authority or service provider).
	/// </remarks>
	public class OrganizationDisplayName : SamlObject
	{
		private LocalizedString name;


		/// <summary>
		/// Default constructor
		/// </summary>
		public OrganizationDisplayName()
			: base(null)
		{
		}


		/// <summary>
		/// Creates a new object from an XML element
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <exception cref="T:ComponentPro.Saml.SamlException">The XML element is not an OrganizationDisplayName element type.</exception>
		public OrganizationDisplayName(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnOrganizationDisplayName);
			}

			// Language and text come from LocalizedString, so the text is trimmed.
			this.name = new LocalizedString(xmlElement);
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="T:OrganizationDisplayName"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="language">The language.</param>
		public OrganizationDisplayName(string name, string language)
			: base(null)
		{
			this.name = new LocalizedString(name, language);
		}


		/// <summary>
		/// Checks whether the XML element is an OrganizationDisplayName element type
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>Whether the XML element is an OrganizationDisplayName element type.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return (xmlElement.LocalName.Equals("OrganizationDisplayName")
			&& xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"));
		}


		/// <summary>
		/// Gets the XML representation.
		/// </summary>
		/// <param name="xmlDocument">XML document to which the XML representation is to belong</param>
		/// <returns>XML element that represents the XML representation</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("md", "OrganizationDisplayName", "urn:oasis:names:tc:SAML:2.0:metadata");

			// GetXml throws if Name is null, which is the case after the default constructor.
			this.name.WriteXmlTo(xmlElement);

			return xmlElement;
		}


		/// <summary>
		/// Gets or sets the Name attribute.
		/// </summary>
		public LocalizedString Name
		{
			get { return name; }
			set { name = value; }
		}
	}
}
