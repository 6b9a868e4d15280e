/*
 * Models the metadata AuthzService endpoint. Endpoint handles the Binding, Location and
 * ResponseLocation attributes, and this class adds the element name and namespace check when
 * parsing and the md-prefixed name when writing.
 */
using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    public class AuthzService : Endpoint
    {
        public AuthzService() : base()
        {
        }

        /// <summary>
        /// Endpoint reads the attributes before this check, so a mismatched element throws
        /// XmlIsNotAnAuthzService only after being parsed.
        /// </summary>
        public AuthzService( XmlElement xmlElement ) : base( xmlElement )
        {
            if ( !IsValid( xmlElement ) )
            {
                throw new SamlException( SamlExceptionStatus.XmlIsNotAnAuthzService );
            }
        }

        public AuthzService( string binding, string location, string responseLocation ) : base( binding, location, responseLocation )
        {
        }

        public static bool IsValid( XmlElement xmlElement )
        {
            return xmlElement.LocalName.Equals( @"AuthzService" ) &&
                xmlElement.NamespaceURI.Equals( "urn:oasis:names:tc:SAML:2.0:metadata" );
        }

        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "AuthzService", "urn:oasis:names:tc:SAML:2.0:metadata");

            base.UpdateXml(xmlElement);

            return xmlElement;
        }
    }
}
