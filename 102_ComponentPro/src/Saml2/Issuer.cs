using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// The <c>Issuer</c> element in SAML 2.0. It extends <see cref="NameIdType"/> class, and is ised for all
    /// @quot;Issuer@quot; elements of SAML request/response.
    /// </summary>
    public class Issuer : NameIdType
    {
        /// <summary>
        /// Acquires the <c>Issuer</c> element from the supplied SAML message, that is, finds the element below
        /// the top level XML element which represents the message.
        /// </summary>
        public static Issuer GetIssuer( XmlElement xmlElement )
        {
            Issuer issuer = null;
            // This relative XPath matches only a direct child of the message, so an Issuer inside
            // a nested assertion is not picked up.
            XmlNode issuerNode = xmlElement.SelectSingleNode(
                "*[local-name(.) = 'Issuer' and namespace-uri(.) = 'urn:oasis:names:tc:SAML:2.0:assertion']");

            if ( issuerNode != null )
            {
                issuer = new Issuer( (XmlElement)issuerNode );
            }

            return issuer;
        }

        /// <summary>
        /// Acquires the name/URI of the <c>Issuer</c> element in the supplied SAML message.
        /// </summary>
        /// <param name="xmlElement">The supplied SAML message XML element</param>
        /// <returns>The name/URI of the <c>Issuer</c> element</returns>
        public static String GetIssuerName( XmlElement xmlElement )
        {
            String issuerName = null;
            Issuer issuer = GetIssuer( xmlElement );

            if ( issuer != null )
            {
                issuerName = issuer.NameIdentifier;
            }

            return issuerName;
        }

        /// <summary>
        /// Acquires the any @quot;Issuer@quot; element in the supplied SAML message, that is, finds the
        /// first element named @quot;Issuer@quot;. Use this method with care.
        /// </summary>
        public static Issuer GetAnyIssuer( XmlElement xmlElement )
        {
            Issuer issuer = null;
            // The "//" at the start searches the whole owner document, not just this element. It
            // can therefore return an Issuer from a nested assertion or from elsewhere in the
            // document.
            XmlNode issuerNode = xmlElement.SelectSingleNode(
                "//*[local-name(.) = 'Issuer' and namespace-uri(.) = 'urn:oasis:names:tc:SAML:2.0:assertion']");

            if ( issuerNode != null )
            {
                issuer = new Issuer( (XmlElement)issuerNode );
            }

            return issuer;
        }

        /// <summary>
        /// Acquires the name/URI of the any @quot;Issuer@quot; element in the supplied SAML message, that is, finds the
        /// first element named @quot;Issuer@quot;. Use this method with care.
        /// </summary>
        public static String GetAnyIssuerName(XmlElement xmlElement)
        {
            String issuerName = null;
            Issuer issuer = GetAnyIssuer(xmlElement);

            if (issuer != null)
            {
                issuerName = issuer.NameIdentifier;
            }

            return issuerName;
        }

        /// <summary>
        /// Creates an instance of <c>Issuer</c> element wth all of its properties set to null.
        /// </summary>
        public Issuer()
        {}

        /// <summary>
        /// Cerates an instance of <c>Issuer</c> element with name/URI set to <paramref name="nameId"/>.
        /// </summary>
        /// <param name="nameId">The given name/URI</param>
        public Issuer( String nameId ) : base( nameId, null, null, null, null )
        {}

        /// <summary>
        /// Creates an instance of <c>Issuer</c> element from the supplied XML element.
        /// </summary>
        public Issuer( XmlElement xmlElement ) : base( xmlElement )
        {
            // The base constructor has already read the fields before this check runs, so the
            // exception fires only after parsing.
            if ( !IsValid( xmlElement ) )
            {
                throw new SamlException( "The XML is not an Issuer." );
            }
        }

        /// <summary>
        /// Cerates an instance of <c>Issuer</c> element with all of its properties set according to the
        /// supplied arguments.
        /// </summary>
        /// <param name="nameId">The supplied name/URI</param>
        /// <param name="nameQualifier">The supplied security or administrative domain @quot;NameQualifier@quot;</param>
        /// <param name="spNameQualifier">The supplied security or administrative domain @quot;SPNameQualifier@quot;.</param>
        /// <param name="format">The supplied @quot;Format@quot; enumerated attribute</param>
        /// <param name="spProvidedId">The supplied application defined identifier</param>
        public Issuer( String nameId, String nameQualifier, String spNameQualifier, String format, String spProvidedId )
            : base(nameId, nameQualifier, spNameQualifier, format, spProvidedId)
        {}

        /// <summary>
        /// Determines if the supplied XML element is a valid <c>Issuer</c> element.
        /// </summary>
        /// <param name="xmlElement">The supplied XML element</param>
        /// <returns>true, if it is valid, otherwise, false.</returns>
        public static bool IsValid( XmlElement xmlElement )
        {
            return  xmlElement.LocalName.Equals( @"Issuer" ) &&
                xmlElement.NamespaceURI.Equals( "urn:oasis:names:tc:SAML:2.0:assertion" );
        }

        /// <summary>
        /// Returns the XML representation of the SAML messages.
        /// </summary>
        /// <param name="xmlDocument">The owner XML document for the returned XML element.</param>
        /// <returns>The XML representation of the SAML message.</returns>
        public override XmlElement GetXml( XmlDocument xmlDocument )
        {
            XmlElement xmlElement =
                xmlDocument.CreateElement("saml", "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion" );
            UpdateXml( xmlElement );

            return xmlElement;
        }
    }
}
