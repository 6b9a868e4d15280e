using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <summary>
    /// A common class for the <see cref="AssertionConsumerService"/> and <see cref="ArtifactResolutionService"/>
    /// </summary>
    public abstract class Endpoint : SamlObject
    {
        /// <summary>
        /// Creates an instance with all its properties set to null.
        /// </summary>
        protected Endpoint() : base( null )
        {}

        /// <summary>
        /// Creates an instance from an XML element.
        /// </summary>
        protected Endpoint( XmlElement xmlElement ) : base( xmlElement )
        {
            // All three attributes are optional. A missing attribute is left unset.
            binding = SamlUtil.GetOptionalAttributeString( xmlElement, "Binding");
            location = SamlUtil.GetOptionalAttributeString(xmlElement, "Location");
            responseLocation = SamlUtil.GetOptionalAttributeString(xmlElement, "ResponseLocation");
        }

        /// <summary>
        /// Creates an instance with the supplied properties.
        /// </summary>
        /// <param name="binding">The supplied binding URI</param>
        /// <param name="location">The supplied location URI</param>
        /// <param name="responseLocation">The supplied response URI</param>
        protected Endpoint( String binding, String location, String responseLocation ) : base( null )
        {
            this.binding = binding;
            this.location = location;
            this.responseLocation = responseLocation;
        }

        /// <summary>
        /// Derived classes call this method after creating their own element, so attributes are
        /// added to an element they already named.
        /// </summary>
        protected virtual void UpdateXml( XmlElement xmlElement )
        {
            if ( !String.IsNullOrEmpty( binding ) )
            {
                xmlElement.SetAttribute( @"Binding", binding );
            }

            if ( !String.IsNullOrEmpty( location ) )
            {
                xmlElement.SetAttribute( @"Location", location );
            }

            if ( !String.IsNullOrEmpty( responseLocation ) )
            {
                xmlElement.SetAttribute( @"ResponseLocation", responseLocation );
            }
        }

        private string binding;

        public string Binding
        {
            get { return binding; }
            set { binding = value; }
        }

        private string location;

        public string Location
        {
            get { return location; }
            set { location = value; }
        }

        private string responseLocation;

        public string ResponseLocation
        {
            get { return responseLocation; }
            set { responseLocation = value; }
        }
    }
}
