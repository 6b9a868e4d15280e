/*
 * Models the metadata AttributeProfile element, whose only content is a URI held as element text
 * rather than in attributes. Parsing validates the name and namespace and keeps the trimmed text;
 * GetXml writes that text back as a single text node.
 */
using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    public class AttributeProfile : SamlObject
    {
        public AttributeProfile() : base( null )
        {
        }

        public AttributeProfile( XmlElement xmlElement ) : base( xmlElement )
        {
            if ( !IsValid( xmlElement ) )
            {
                throw new SamlException( SamlExceptionStatus.XmlIsNotAnAttributeProfile );
            }

            // Trimming means surrounding whitespace is lost on a round trip, so " urn:x " is read
            // and rewritten as "urn:x".
            profileUri = xmlElement.InnerText.Trim();
        }

        public static bool IsValid( XmlElement xmlElement )
        {
            return xmlElement.LocalName.Equals( @"AttributeProfile" ) &&
                xmlElement.NamespaceURI.Equals( "urn:oasis:names:tc:SAML:2.0:metadata" );
        }

        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "AttributeProfile", "urn:oasis:names:tc:SAML:2.0:metadata");

            xmlElement.AppendChild(xmlDocument.CreateTextNode(profileUri));

            return xmlElement;
        }

        private string profileUri;

        public string ProfileUri
        {
            get { return profileUri; }
            set { profileUri = value; }
        }
    }
}
