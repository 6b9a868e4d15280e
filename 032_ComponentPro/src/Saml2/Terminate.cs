/*
 * Models the SAML 2.0 protocol Terminate element, which has no attributes or content here. Parsing
 * only confirms the element's name and namespace and throws a SamlException on a mismatch, and
 * GetXml always returns an empty samlp:Terminate element.
 */
using System;
using System.Xml;
using ComponentPro.Saml;


namespace ComponentPro.Saml2
{
	public class Terminate : SamlObject
	{
		public Terminate() : base(null)
		{
		}

		public Terminate(XmlElement xmlElement) : base(xmlElement)
		{
			if (!Terminate.IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotATerminate);
			}
		}

		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("Terminate") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
		}

		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			return xmlDocument.CreateElement("samlp", "Terminate", "urn:oasis:names:tc:SAML:2.0:protocol");
		}
	}
}
