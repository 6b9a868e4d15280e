using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// Provides a mechanism by which a system entity may indicate as unknown to another system entity that
    /// provides endpoints for use in the <see cref="IdpList"/> element. The URI reference provided in the 
    /// GetComplete element is a locator that MAY be used to retrieve the complete list of endpoints. This URI
    /// MUST NOT have been dereferenced previously by the requester in the same interaction, and MUST have
    /// the same scope as the enclosing <see cref="IdpList"/>.
    /// </summary>
    public class GetComplete : SamlObject
    {
        /// <summary>
        /// Creats a default instance of the <c>GetComplete</c> element.
        /// </summary>
        public GetComplete() : base( null )
        {}

        /// <summary>
        /// Creates an instance of the <c>GetComplete</c> element with the supplied URI.
        /// </summary>
        /// <param name="uri">The URI</param>
        public GetComplete( String uri ) : base( null )
        {
            this.uri = uri;
        }

        /// <summary>
        /// Constructs an instance of the <c>GetComplete</c> element from a supplied XML element.
        /// </summary>
        /// <param name="xmlElement">The supplied XML element</param>
        public GetComplete( XmlElement xmlElement ) : base( xmlElement )
        {
            if ( !IsValid( xmlElement ) )
            {
                throw new SamlException( SamlExceptionStatus.XmlIsNotAGetComplete );
            }

            // Surrounding whitespace in the element text is dropped, so the URI is stored trimmed.
            this.uri = xmlElement.InnerText.Trim();
        }

        /// <summary>
        /// Determines if the supplied XML element is a valid <c>GetComplete</c> element.
        /// </summary>
        /// <param name="xmlElement">The supplied XML element</param>
        /// <returns>true, if it is valid, otherwise, false.</returns>
        public static bool IsValid( XmlElement xmlElement )
        {
            // The name and namespace are compared ordinally. The element's prefix is ignored, so
            // any prefix bound to the protocol namespace matches.
            return xmlElement.LocalName.Equals( "GetComplete" ) &&
                xmlElement.NamespaceURI.Equals( "urn:oasis:names:tc:SAML:2.0:protocol" );
        }

        /// <summary>
        /// Gets the URI of this element.
        /// </summary>
        /// <returns>The element URI</returns>
        public override string ToString()
        {
            return uri;
        }

        /// <summary>
        /// Returns the XML representation of the SAML messages.
        /// </summary>
        /// <param name="xmlDocument">The owner XML document for the returned XML element.</param>
        /// <returns>The XML representation of the SAML message.</returns>
        public override XmlElement GetXml( XmlDocument xmlDocument )
        {
            XmlElement xmlElement =
                xmlDocument.CreateElement( "samlp", "GetComplete", "urn:oasis:names:tc:SAML:2.0:protocol" );
            // When uri is null, the CreateTextNode call yields an empty GetComplete element.
            xmlElement.AppendChild( xmlDocument.CreateTextNode( uri ) );

            return xmlElement;
        }

        private String uri;

        public String Uri
        {
            get { return uri; }
            set { uri = value; }
        }
    }
}
