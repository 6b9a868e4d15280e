using System;
using ComponentPro.Saml;
using System.Xml;
using System.Collections.Generic;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// You can include zero or more <c>IDPEntry</c> elements, as a "default" list if the requester is not previously aware of
    /// an ad hoc list, and/or one or more <c>GetComplete</c> element, which the requester can use to request a "callback"
    /// if needed to obtain a complete list for its own session.
    /// </summary>
    public class IdpList : SamlObject
    {
        /// <summary>
        /// Creates an instance of the <c>IDPList</c> element with no <c>GetComplete</c> element, and an empty list of
        /// <c>IDPEntry</c> element.
        /// </summary>
        public IdpList() : base( null )
        {}

        /// <summary>
        /// Constructs an instance of the <c>IDPList</c> from a XML element.
        /// </summary>
        public IdpList( XmlElement xmlElement ) : base( xmlElement )
        {
            if ( !IsValid( xmlElement ) )
            {
                throw new SamlException( SamlExceptionStatus.XmlIsNotAnIdpList );
            }

            // Children that are neither IDPEntry nor GetComplete are skipped silently. If several
            // GetComplete elements appear, only the last one is kept.
            foreach ( XmlNode childNode in xmlElement.ChildNodes )
            {
                XmlElement childElement = childNode as XmlElement;
                if ( childElement != null )
                {
                    if ( IdpEntry.IsValid( childElement ) )
                    {
                        idpEntries.Add( new IdpEntry( childElement ) );
                    }
                    else if ( ComponentPro.Saml2.GetComplete.IsValid( childElement ) )
                    {
                        this.getComplete = new GetComplete( childElement );
                    }
                }
            }
        }

        /// <summary>
        /// Determines if the supplied XML element is a valid <c>IDPList</c> element.
        /// </summary>
        /// <param name="xmlElement">The supplied XML element</param>
        /// <returns>true, if it is valid, otherwise, false.</returns>
        public static bool IsValid( XmlElement xmlElement )
        {
            return xmlElement.LocalName.Equals( "IDPList" ) &&
                xmlElement.NamespaceURI.Equals( "urn:oasis:names:tc:SAML:2.0:protocol" );
        }

        /// <summary>
        /// Returns the XML representation of the SAML messages.
        /// </summary>
        /// <param name="xmlDocument">The owner XML document for the returned XML element.</param>
        /// <returns>The XML representation of the SAML message.</returns>
        public override XmlElement GetXml( XmlDocument xmlDocument )
        {
            XmlElement xmlElement =
                xmlDocument.CreateElement( "samlp", "IDPList", "urn:oasis:names:tc:SAML:2.0:protocol" );

            // The setter accepts null, so the list is checked before it is enumerated.
            if (idpEntries != null)
            {
                foreach (IdpEntry idpEntry in idpEntries)
                {
                    // Entries are written before GetComplete, following the schema order.
                    xmlElement.AppendChild(idpEntry.GetXml(xmlDocument));
                }
            }

            if ( getComplete != null )
            {
                xmlElement.AppendChild( getComplete.GetXml( xmlDocument ) );
            }

            return xmlElement;
        }

        private GetComplete getComplete;

        /// <summary>
        /// Specifies complete IDP must be queried from this URI.
        /// </summary>
        public GetComplete GetComplete
        {
            get { return getComplete; }
            set { getComplete = value; }
        }


        private IList<IdpEntry> idpEntries = new List<IdpEntry>();

        /// <summary>
        /// IDP endpoint list
        /// </summary>
        public IList<IdpEntry> IdpEntries
        {
            get { return idpEntries; }
            set { idpEntries = value; }
        }
    }
}
