/*
 * Models the metadata AssertionIDRequestService endpoint, which carries only the Binding, Location
 * and ResponseLocation attributes from Endpoint and has no index or isDefault. This class checks
 * the element name when parsing and picks the md-prefixed name when writing.
 */
using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    public class AssertionIdRequestService : Endpoint
    {
        public AssertionIdRequestService() : base()
        {
        }

        public AssertionIdRequestService( XmlElement xmlElement ) : base( xmlElement )
        {
            if ( !IsValid( xmlElement ) )
            {
                throw new SamlException( SamlExceptionStatus.XmlIsNotAnAssertionIdRequestService );
            }
        }

        public AssertionIdRequestService( string binding, string location, string responseLocation )
            : base( binding, location, responseLocation ) {
        }

        /// <summary>
        /// The match is exact and case sensitive on the spelling AssertionIDRequestService, so an
        /// element named AssertionIdRequestService fails.
        /// </summary>
        public static bool IsValid( XmlElement xmlElement ) {
            return xmlElement.LocalName.Equals( @"AssertionIDRequestService" ) &&
                xmlElement.NamespaceURI.Equals( "urn:oasis:names:tc:SAML:2.0:metadata" );
        }

        /// <summary>
        /// Endpoint writes each of the three attributes only when it is non-empty.
        /// </summary>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "AssertionIDRequestService", "urn:oasis:names:tc:SAML:2.0:metadata");

            base.UpdateXml(xmlElement);

            return xmlElement;
        }
    }
}
