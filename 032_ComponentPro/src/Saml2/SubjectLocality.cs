/*
 * Models the SAML 2.0 assertion SubjectLocality element, which carries a network address and a DNS
 * name. The XmlElement constructor checks the element's name and namespace, throwing a
 * SamlException on a mismatch, then copies both attributes into fields. GetXml builds a new
 * element in the target document and writes each attribute only when its field is non-empty, so an
 * empty string and a missing value serialize the same way.
 */
using System;
using System.Xml;
using ComponentPro.Saml;


namespace ComponentPro.Saml2
{
	public class SubjectLocality : SamlObject
	{
		public SubjectLocality() : base(null)
		{
		}

		public SubjectLocality(XmlElement xmlElement) : base(xmlElement)
		{
			if (!SubjectLocality.IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotASubjectLocality);
			}

			address = XmlUtil.GetAttributeAsString(xmlElement, "Address");
			dnsname = XmlUtil.GetAttributeAsString(xmlElement, "DNSName");
		}

		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("SubjectLocality") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
		}

		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement element = xmlDocument.CreateElement("saml", "SubjectLocality", "urn:oasis:names:tc:SAML:2.0:assertion");

			if (!string.IsNullOrEmpty(address))
			{
				element.SetAttribute("Address", address);
			}

			if (!string.IsNullOrEmpty(dnsname))
			{
				element.SetAttribute("DNSName", dnsname);
			}

			return element;
		}

		public string Address
		{
			get { return address; }
			set { address = value; }
		}

		public string DnsName
		{
			get { return dnsname; }
			set { dnsname = value; }
		}

		private string address;
		private string dnsname;
	}
}
