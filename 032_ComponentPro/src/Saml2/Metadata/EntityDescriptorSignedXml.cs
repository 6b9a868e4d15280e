using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
	/// <summary>
	/// SignedXml that resolves Id attributes for Saml2 Metadata element.
	/// </summary>
	internal class EntityDescriptorSignedXml : PrefixSignedXml
	{
		public EntityDescriptorSignedXml()
		{
		}


		public EntityDescriptorSignedXml(XmlDocument document)
			: base(document)
		{
		}


		public EntityDescriptorSignedXml(XmlElement elem)
			: base(elem)
		{
		}


		public override XmlElement GetIdElement(XmlDocument doc, string id)
		{
			if (doc == null)
			{
				return null;
			}

			// default processing; an ID that occurs on more than one element is not resolved
			XmlElement elem = null;
			// Every element with an ID attribute in the whole document is scanned, whatever its
			// position.
			foreach (XmlNode node in doc.SelectNodes("//*[@ID]"))
			{
				XmlElement candidate = node as XmlElement;
				if (candidate == null
					|| candidate.NamespaceURI != "urn:oasis:names:tc:SAML:2.0:metadata"
					|| candidate.GetAttribute("ID") != id)
				{
					continue;
				}

				// A second match returns null, so an ID that appears twice resolves to nothing
				// instead of to the first match.
				if (elem != null)
				{
					return null;
				}

				elem = candidate;
			}
			return elem;
		}
	}
}
