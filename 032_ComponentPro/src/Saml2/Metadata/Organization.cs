using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;


namespace ComponentPro.Saml2.Metadata
{
	/// <summary>
	/// Represents the Organization element type.
	/// </summary>
	public class Organization : SamlObject
	{
		private Extensions extensions;
		private IList<OrganizationDisplayName> organizationDisplayNames = new List<OrganizationDisplayName>();
		private IList<OrganizationName> organizationNames = new List<OrganizationName>();
		private IList<OrganizationUrl> organizationUrls = new List<OrganizationUrl>();


		/// <summary>
		/// Default constructor.
		/// </summary>
		public Organization()
			: base(null)
		{
		}


		/// <summary>
		/// Creates a new object from an XML element
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <exception cref="T:ComponentPro.Saml.SamlException">The XML element is not an Organization.</exception>
		public Organization(XmlElement xmlElement)
			: base(null)
		{
			// Unlike the sibling classes, null is passed to the base here, so the base never sees
			// this element.
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnOrganization);
			}

			foreach (XmlNode node in xmlElement.ChildNodes)
			{
				if (node is XmlElement)
				{
					XmlElement childXmlElement = (XmlElement)node;
					// Extensions is checked first, and if it appears more than once the last one
					// replaces the earlier ones.
					if (Extensions.IsValid(childXmlElement))
					{
						this.extensions = new Extensions(childXmlElement);
					}
					else if (OrganizationName.IsValid(childXmlElement))
					{
						this.organizationNames.Add(new OrganizationName(childXmlElement));
					}
					else if (OrganizationDisplayName.IsValid(childXmlElement))
					{
						this.organizationDisplayNames.Add(new OrganizationDisplayName(childXmlElement));
					}
					else if (OrganizationUrl.IsValid(childXmlElement))
					{
						this.organizationUrls.Add(new OrganizationUrl(childXmlElement));
					}
				}
			}
		}


		/// <summary>
		/// Checks whether the XML element is an Organization element type
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>Whether the XML element is an Organization element type.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return (xmlElement.LocalName.Equals("Organization")
			&& xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"));
		}


		/// <summary>
		/// Gets the XML representation.
		/// </summary>
		/// <param name="xmlDocument">XML document to which the XML representation is to belong</param>
		/// <returns>XML element that represents the XML representation</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("md", "Organization", "urn:oasis:names:tc:SAML:2.0:metadata");

			// Extensions is written first, followed by the names, display names and URLs as groups
			// in that order.
			if (this.extensions != null)
			{
				xmlElement.AppendChild(this.extensions.GetXml(xmlDocument));
			}

			foreach (OrganizationName organizationName in organizationNames)
			{
				xmlElement.AppendChild(organizationName.GetXml(xmlDocument));
			}

			foreach (OrganizationDisplayName organizationDisplayName in organizationDisplayNames)
			{
				xmlElement.AppendChild(organizationDisplayName.GetXml(xmlDocument));
			}

			foreach (OrganizationUrl organizationUrl in organizationUrls)
			{
				xmlElement.AppendChild(organizationUrl.GetXml(xmlDocument));
			}

			return xmlElement;
		}


		/// <summary>
		/// Gets or sets the Extensions element.
		/// </summary>
		public Extensions Extensions
		{
			get { return extensions; }
			set { extensions = value; }
		}


		/// <summary>
		/// Gets the Organization Display Names.
		/// </summary>
		public IList<OrganizationDisplayName> OrganizationDisplayNames
		{
			get { return organizationDisplayNames; }
			set { organizationDisplayNames = value; }
		}


		/// <summary>
		/// Gets the Organization Names.
		/// </summary>
		public IList<OrganizationName> OrganizationNames
		{
			get { return organizationNames; }
			set { organizationNames = value; }
		}


		/// <summary>
		/// Gets the Organization URLs.
		/// </summary>
		public IList<OrganizationUrl> OrganizationUrls
		{
			get { return organizationUrls; }
			set { organizationUrls = value; }
		}
	}
}
