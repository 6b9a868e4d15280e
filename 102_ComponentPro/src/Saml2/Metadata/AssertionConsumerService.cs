/*
 * Models the metadata AssertionConsumerService endpoint. IndexedEndpointType and Endpoint read and
 * write all of its attributes. This class only checks the element name and namespace when parsing,
 * and picks the md-prefixed element name when writing.
 */
using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    public class AssertionConsumerService : IndexedEndpointType
    {
        public AssertionConsumerService() : base()
        {
        }

        /// <summary>
        /// The base constructors read the attributes before this name check runs. A wrong element
        /// can therefore fail index conversion first; otherwise it throws
        /// XmlIsNotAnAssertionConsumerService.
        /// </summary>
        public AssertionConsumerService( XmlElement xmlElement ) : base( xmlElement )
        {
            if ( !IsValid( xmlElement ) )
            {
                throw new SamlException( SamlExceptionStatus.XmlIsNotAnAssertionConsumerService );
            }
        }

        public AssertionConsumerService( int index, bool isDefault ) : base( index, isDefault )
        {
        }

        public AssertionConsumerService( string binding, string location, string responseLocation, int index, bool isDefault )
            : base( binding, location, responseLocation, index, isDefault )
        {
        }

        public static bool IsValid( XmlElement xmlElement )
        {
            return xmlElement.LocalName.Equals( @"AssertionConsumerService" ) &&
                xmlElement.NamespaceURI.Equals( "urn:oasis:names:tc:SAML:2.0:metadata" );
        }

        /// <summary>
        /// UpdateXml always adds index and isDefault, so an endpoint with neither set is written
        /// with index 0 and isDefault false.
        /// </summary>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "AssertionConsumerService", "urn:oasis:names:tc:SAML:2.0:metadata");

            base.UpdateXml(xmlElement);

            return xmlElement;
        }
    }
}
