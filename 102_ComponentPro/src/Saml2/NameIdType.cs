using System;
using ComponentPro.Saml;
using System.Xml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// Implements the NameIdType defined in SAML 2.0.
    /// </summary>
    public abstract class NameIdType : SamlObject
    {
        /// <summary>
        /// Constructs an instance with all of its properties set to null.
        /// </summary>
        protected NameIdType() : base( null )
        {}

        /// <summary>
        /// Constructs an instance with name field set to "<paramref name="nameId"/>" while leaving other fields null.
        /// </summary>
        protected NameIdType( String nameId ) : base( null )
        {
            this.nameIdentifier = nameId;
        }

        /// <summary>
        /// Constructs an instance from a XML element.
        /// </summary>
        /// <param name="xmlElement">The supplied XML element</param>
        protected NameIdType( XmlElement xmlElement ) : base( xmlElement )
        {
            // Trimming means that leading or trailing whitespace in the identifier is not
            // preserved.
            this.nameIdentifier = xmlElement.InnerText.Trim();

            this.nameQualifier = SamlUtil.GetOptionalAttributeString(xmlElement, "NameQualifier");
            this.spNameQualifier = SamlUtil.GetOptionalAttributeString(xmlElement, "SPNameQualifier");
            this.format = SamlUtil.GetOptionalAttributeString(xmlElement, "Format");
            this.spProvidedId = SamlUtil.GetOptionalAttributeString(xmlElement, "SPProvidedID");
        }

        /// <summary>
        /// Constructs an instance with the supplied properties.
        /// </summary>
        /// <param name="nameId">The supplied name identifier.</param>
        /// <param name="nameQualifier">The supplied name security domain.</param>
        /// <param name="spNameQualifier">The supplied service provider's domain.</param>
        /// <param name="nameIdFormat">The supplied format of the identifier.</param>
        /// <param name="spProvidedId">The supplied service provider's identifier of the subject.</param>
        protected NameIdType( String nameId, String nameQualifier, String spNameQualifier, String nameIdFormat, String spProvidedId ) : base( null )
        {
            this.nameIdentifier = nameId;
            this.nameQualifier = nameQualifier;
            this.spNameQualifier = spNameQualifier;
            this.format = nameIdFormat;
            this.spProvidedId = spProvidedId;
        }

        /// <summary>
        /// A helper function to update XML element of the class.<see cref="Issuer"/>
        /// </summary>
        protected void UpdateXml( XmlElement xmlElement )
        {
            // Setting InnerText replaces any existing child content of the element.
            xmlElement.InnerText = this.nameIdentifier;

            // Empty or null qualifiers and format values are left out rather than written as empty
            // attributes.
            if ( !String.IsNullOrEmpty( nameQualifier ) )
            {
                xmlElement.SetAttribute( "NameQualifier", nameQualifier );
            }

            if ( !String.IsNullOrEmpty( spNameQualifier ) )
            {
                xmlElement.SetAttribute( "SPNameQualifier", spNameQualifier );
            }

            if ( !String.IsNullOrEmpty( format ) )
            {
                xmlElement.SetAttribute( "Format", format );
            }

            if ( !String.IsNullOrEmpty( spProvidedId ) )
            {
                xmlElement.SetAttribute( "SPProvidedID", spProvidedId );
            }
        }

        /// <summary>
        /// Specifies the SAML defined identifier format to which the content of this element conforms.
        /// Two widely used format values are: urn:oasis:names:tc:SAML:1.1:nameid-format:emailAddress and
        /// urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified
        /// see more formats: urn:oasis:names:tc:SAML:2.0:nameid-format:persistent,
        ///  urn:oasis:names:tc:SAML:2.0:nameid-format:transient, urn:oasis:names:tc:SAML:2.0:nameid-format:encrypted
        /// Unspecified means the format is unknown or application specific
        /// </summary>
        private String format;
        public String Format
        {
            get { return format; }
            set { format = value; }
        }

        /// <summary>
        /// qualifier name of the name specified by the arg identifier.
        /// </summary>
        private String nameIdentifier;
        public String NameIdentifier
        {
            get { return nameIdentifier; }
            set { nameIdentifier = value; }
        }

        /// <summary>
        /// Specifies a security or administrative domain that qualifies the name of this subject <e:Subject> .
        /// Typically, this is the identity provider host name which is used as NameQualifier in
        /// AuthenticationStatement used on local single sign in. Service provider may query the value with this property.
        /// </summary>
        private String nameQualifier;
        public String NameQualifier
        {
            get { return nameQualifier; }
            set { nameQualifier = value; }
        }

        /// <summary>
        /// Specifies a security or administrative domain that qualifies the name of this subject, but
        /// only with respect to the SAML <e:ProviderID>
        /// </summary>
        private String spNameQualifier;
        public String SpNameQualifier
        {
            get { return spNameQualifier; }
            set { spNameQualifier = value; }
        }

        /// <summary>
        /// Specifies a name identifier established by the service provider for the principal which is
        /// federated with the name identifier established by the identity provider. It's used as a
        /// locally significant reference to the subject.
        /// </summary>
        private String spProvidedId;
        public String SpProvidedId
        {
            get { return spProvidedId; }
            set { spProvidedId = value; }
        }
    }
}
