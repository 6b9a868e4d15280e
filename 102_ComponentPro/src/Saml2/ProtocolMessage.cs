/*
 * Base for SAML 2.0 protocol messages: reads the ID and any enveloped signature from XML and
 * supplies the signed-XML object that signing and checking use.
 */
using System;
using System.Xml;
using System.Security.Cryptography.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	public class ProtocolMessage : SignableSaml2Object
	{
		private String id;

		protected override PrefixSignedXml CreateSignedXml()
		{
			// With no owner document yet, the message is serialized once and that element's
			// document is adopted, so the signed-XML object works on the same document.
			if (this.OwnerDocument == null)
			{
				XmlElement xmlElement = this.GetXml();
				this.OwnerDocument = xmlElement.OwnerDocument;
			}
			SignedXmlWithoutRefWorkAroundResolver signedXml = new SignedXmlWithoutRefWorkAroundResolver(this.OwnerDocument);
			return signedXml;
		}

		public ProtocolMessage(XmlElement xmlElement)
			: base(xmlElement)
		{
			// A missing ID attribute leaves id null; a present one has its surrounding whitespace
			// trimmed.
			if (xmlElement.HasAttribute("ID"))
			{
				this.id = xmlElement.GetAttribute("ID").Trim();
			}

			XmlElement signatureXmlElement;
			// Every Signature child element is assigned in turn, so with several the last one is
			// kept; with none, SignatureXmlElement is left unchanged.
			foreach (XmlNode childNode in xmlElement.ChildNodes)
			{
				if (childNode is XmlElement)
				{
					signatureXmlElement = (XmlElement)childNode;
					if (SignableSamlObject.IsSignatureElement(signatureXmlElement))
					{
						SignatureXmlElement = signatureXmlElement;
					}
				}
			}
		}

		public override String Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
