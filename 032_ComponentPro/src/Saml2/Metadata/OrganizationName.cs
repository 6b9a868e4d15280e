using System.Xml;
using ComponentPro.Saml;


namespace ComponentPro.Saml2.Metadata
{
	/// <summary>
	/// Represents a SAML 2.0 OrganizationName element type.	
	/// </summary>
	public class OrganizationName : SamlObject
	{
		private LocalizedString name;


		/// <summary>
		/// Default constructor.
		/// </summary>
		public OrganizationName()
			: base(null)
		{
		}


		/// <summary>
		/// Creates a new object from an XML element
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <exception cref="T:ComponentPro.Saml.SamlException">The XML element is not an OrganizationName element type.</exception>
		public OrganizationName(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnOrganizationName);
			}

			// The text is trimmed and the language comes from xml:lang.
			this.name = new LocalizedString(xmlElement);
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="T:OrganizationName"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="language">The language.</param>
		public OrganizationName(string name, string language)
			: base(null)
		{
			this.name = new LocalizedString(name, language);
		}


		/// <summary>
		/// Checks whether the XML element is an OrganizationName element type
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>Whether the XML element is an OrganizationName element type.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return (xmlElement.LocalName.Equals("OrganizationName")
			&& xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"));
		}


		/// <summary>
		/// Gets the XML representation.
		/// </summary>
		/// <param name="xmlDocument">XML document to which the XML representation is to belong</param>
		/// <returns>XML element that represents the XML representation</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("md", "OrganizationName", "urn:oasis:names:tc:SAML:2.0:metadata");

			// Name must be set first; the default constructor leaves it null.
			this.name.WriteXmlTo(xmlElement);

			return xmlElement;
		}


		/// <summary>
		/// Gets or sets the Name element.
		/// </summary>
		public LocalizedString Name
		{
			get { return name; }
			set { name = value; }
		}
	}
}
