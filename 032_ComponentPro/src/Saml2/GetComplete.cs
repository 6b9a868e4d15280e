/*
 * Holds the URI text of a samlp:GetComplete element, parsed from its inner text and written back
 * as a single text node.
 */
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	public class GetComplete : SamlObject
	{
		private string uri;

		public string Uri
		{
			get
			{
				return uri;
			}
			set
			{
				uri = value;
			}
		}

		public GetComplete()
			: base(null)
		{
		}

		public GetComplete(string uri)
			: base(null)
		{
			this.uri = uri;
		}

		public GetComplete(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAGetComplete);
			}
			// InnerText joins all descendant text, and trimming drops the surrounding whitespace,
			// so a pretty-printed element still yields a bare URI.
			uri = xmlElement.InnerText.Trim();
		}

		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("GetComplete") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
		}

		public override string ToString()
		{
			// May return null when no URI was set.
			return uri;
		}

		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("samlp", "GetComplete", "urn:oasis:names:tc:SAML:2.0:protocol");
			xmlElement.AppendChild(xmlDocument.CreateTextNode(uri));
			return xmlElement;
		}
	}
}
