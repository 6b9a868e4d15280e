using System.Xml;
using ComponentPro.Saml;


namespace ComponentPro.Saml2.Metadata
{
	/// <summary>
	/// Represents a SAML 2.0 OrganizationURL element type.	
	/// </summary>
	public class OrganizationUrl : SamlObject
	{
		private LocalizedString url;


		/// <summary>
		/// Default constructor.
		/// </summary>
		public OrganizationUrl()
			: base(null)
		{
		}


		/// <summary>
		/// Creates a new object from an XML element
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <exception cref="T:ComponentPro.Saml.SamlException">The XML element is not an OrganizationURL element type.</exception>
		public OrganizationUrl(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnOrganizationUrl);
			}

			// The URL is kept as a trimmed string and is not checked for form.
			this.url = new LocalizedString(xmlElement);
		}


		public OrganizationUrl(string uri, string language)
			: base(null)
		{
			this.url = new LocalizedString(uri, language);
		}


		/// <summary>
		/// Checks whether the XML element is an OrganizationURL element type
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>Whether the XML element is an OrganizationURL element type.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return (xmlElement.LocalName.Equals("OrganizationURL")
			&& xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"));
		}


		/// <summary>
		/// Gets the XML representation.
		/// </summary>
		/// <param name="xmlDocument">XML document to which the XML representation is to belong</param>
		/// <returns>XML element that represents the XML representation</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("md", "OrganizationURL", "urn:oasis:names:tc:SAML:2.0:metadata");

			// Url must be set first; the default constructor leaves it null.
			this.url.WriteXmlTo(xmlElement);

			return xmlElement;
		}


		/// <summary>
		/// Gets or sets the URL element.
		/// </summary>
		public LocalizedString Url
		{
			get { return url; }
			set { url = value; }
		}
	}
}
