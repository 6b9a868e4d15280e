/*
 * Carries the arbitrary child nodes of samlp:Extensions, read from an existing element or supplied
 * by the caller, and copies them into a new element on output.
 */
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	public class Extensions : SamlObject
	{
		private XmlNodeList data;

		public XmlNodeList Data
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
			}
		}

		public Extensions()
			: base(null)
		{
		}

		public Extensions(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnExtensions);
			}
			// ChildNodes keeps every node kind, including whitespace text and comments, and is a
			// live view of the source element.
			data = xmlElement.ChildNodes;
		}

		public Extensions(XmlNodeList data)
			: base(null)
		{
			this.data = data;
		}

		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("Extensions") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
		}

		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("samlp", "Extensions", "urn:oasis:names:tc:SAML:2.0:protocol");
			if (data != null)
			{
				foreach (XmlNode datum in data)
				{
					// A deep import lets nodes from any document be appended.
					xmlElement.AppendChild(xmlElement.OwnerDocument.ImportNode(datum, deep: true));
				}
			}
			return xmlElement;
		}
	}
}
