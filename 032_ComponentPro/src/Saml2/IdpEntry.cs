/*
 * Maps a samlp:IDPEntry element to three string properties, one for each XML attribute:
 * ProviderID, Name and Loc.
 */
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	public class IdpEntry : SamlObject
	{
		private string location;

		private string nameToDisplay;

		private string providerId;

		public string Location
		{
			get
			{
				return location;
			}
			set
			{
				location = value;
			}
		}

		public string Name
		{
			get
			{
				return nameToDisplay;
			}
			set
			{
				nameToDisplay = value;
			}
		}

		public string ProviderId
		{
			get
			{
				return providerId;
			}
			set
			{
				providerId = value;
			}
		}

		public IdpEntry()
			: base(null)
		{
		}

		public IdpEntry(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnIdpEntry);
			}
			// The three attributes are read independently; what a missing one yields is decided by
			// SamlUtil.GetAttribute.
			providerId = SamlUtil.GetAttribute(xmlElement, "ProviderID");
			nameToDisplay = SamlUtil.GetAttribute(xmlElement, "Name");
			location = SamlUtil.GetAttribute(xmlElement, "Loc");
		}

		/// <summary>
		/// Compares the uppercase IDPEntry local name exactly, so IdpEntry or idpentry does not
		/// match.
		/// </summary>
		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("IDPEntry") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
		}

		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("samlp", "IDPEntry", "urn:oasis:names:tc:SAML:2.0:protocol");
			// Null or empty values are omitted rather than written as empty attributes. For
			// example, ProviderId "p" with an empty Name writes only ProviderID="p", so an empty
			// string does not round-trip.
			if (!string.IsNullOrEmpty(providerId))
			{
				xmlElement.SetAttribute("ProviderID", providerId);
			}
			if (!string.IsNullOrEmpty(nameToDisplay))
			{
				xmlElement.SetAttribute("Name", nameToDisplay);
			}
			if (!string.IsNullOrEmpty(location))
			{
				xmlElement.SetAttribute("Loc", location);
			}
			return xmlElement;
		}
	}
}
