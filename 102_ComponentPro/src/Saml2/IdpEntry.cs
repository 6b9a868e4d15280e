using System;
using ComponentPro.Saml;
using System.Xml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// Describes a system entity that provides Web SSO Service. Endpoints that can be used by other entities to communicate
    /// with this entity would have been obtained ahead of time through some estalished mechanism described in the Binding and Profiles specifications.
    /// See the SAML 2.0 Web Browser SSO Profile Specification for non-normative discussion on how the structure is used
    /// with the SAML enchanced client or proxy profile.
    /// </summary>
    public class IdpEntry : SamlObject
    {
        /// <summary>
        /// Creates an instance of the <c>IDPEntry</c> element with its all attributes set to null.
        /// </summary>
        public IdpEntry() : base( null )
        {}

        /// <summary>
        /// Initializes a <c>IDPEntry</c> element from a XML element.
        /// </summary>
        /// <param name="xmlElement">the supplied XML element</param>
        public IdpEntry( XmlElement xmlElement ) : base( xmlElement )
        {
            if ( !IsValid( xmlElement ) )
            {
                throw new SamlException( SamlExceptionStatus.XmlIsNotAnIdpEntry );
            }

            // All three attributes are optional, so each may stay unset when the XML omits it.
            providerId = SamlUtil.GetOptionalAttributeString(xmlElement, @"ProviderID");
            name = SamlUtil.GetOptionalAttributeString(xmlElement, @"Name");
            location = SamlUtil.GetOptionalAttributeString(xmlElement, @"Loc");
        }

        /// <summary>
        /// Determines if the supplied XML element is a valid <c>IDPEntry</c> element.
        /// </summary>
        /// <param name="xmlElement">The supplied XML element</param>
        /// <returns>true, if it is valid, otherwise, false.</returns>
        public static bool IsValid( XmlElement xmlElement )
        {
            return xmlElement.LocalName.Equals( @"IDPEntry" ) &&
                xmlElement.NamespaceURI.Equals( "urn:oasis:names:tc:SAML:2.0:protocol" );
        }

        /// <summary>
        /// Returns the XML representation of the SAML messages.
        /// </summary>
        /// <param name="xmlDocument">The owner XML document for the returned XML element.</param>
        /// <returns>The XML representation of the SAML message.</returns>
        public override XmlElement GetXml( XmlDocument xmlDocument )
        {
            XmlElement xmlElement = xmlDocument.CreateElement( "samlp", "IDPEntry", "urn:oasis:names:tc:SAML:2.0:protocol" );

            // Null or empty values are left out rather than written as empty attributes, so an
            // empty string does not survive a round trip.
            if ( !String.IsNullOrEmpty( providerId ) )
            {
                xmlElement.SetAttribute( "ProviderID", providerId );
            }
            if ( !String.IsNullOrEmpty( name ) )
            {
                xmlElement.SetAttribute( "Name", name );
            }
            if ( !String.IsNullOrEmpty( location ) )
            {
                xmlElement.SetAttribute( "Loc", location );
            }

            return xmlElement;
        }

        private String location;

        /// <summary>
        /// (optional) A URI reference containing this information for additional use by the requester.
        /// </summary>
        public String Location
        {
            get { return location; }
            set { location = value; }
        }

        private String name;

        /// <summary>
        /// (optional) This human-readable name is for use by the identity provider, not the focal entity
        /// </summary>
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        private String providerId;

        /// <summary>
        /// Contains an identifier for identity provider, used by service provider to locate a idp endpoint
        /// automatically.
        /// </summary>
        public String ProviderId
        {
            get { return providerId; }
            set { providerId = value; }
        }
    }
}
