/*
 * Reads and writes the SAML 2.0 protocol Scoping element. The constructor parses an optional
 * ProxyCount attribute, an IDPList child and any RequesterID children into fields, the properties
 * let callers change them, and GetXml writes them back under the samlp prefix. A parsed element
 * written again keeps these three parts but loses any other children.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// The identity providers the requester trusts to authenticate the principal, and how often a request may be
    /// proxied, in an AuthnRequest.
    /// </summary>
    public class Scoping : SamlObject
    {
        /// <summary>
        /// Null means the attribute is absent, and it is then not written; zero is kept and
        /// written.
        /// </summary>
        private int? proxyCount;
        private IdpList idpList;
        /// <summary>
        /// Starts empty; the setter may replace it with null, in which case GetXml writes no
        /// RequesterID.
        /// </summary>
        private IList<RequesterId> requesterIds = new List<RequesterId>();

        public Scoping() : base( null )
        {}

        public Scoping( XmlElement xmlElement ) : base( xmlElement )
        {
            // The element is checked before anything is read, so the wrong element fails with
            // XmlIsNotAScoping.
            if ( !IsValid( xmlElement ) )
            {
                throw new SamlException( SamlExceptionStatus.XmlIsNotAScoping );
            }

            if ( xmlElement.HasAttribute( "ProxyCount" ) )
            {
                // Parsed with the invariant culture; a value that is not an integer, or is out of
                // range, throws from int.Parse rather than as a SamlException.
                proxyCount = int.Parse( xmlElement.GetAttribute( "ProxyCount" ), CultureInfo.InvariantCulture );
            }

            foreach ( XmlNode childNode in xmlElement.ChildNodes )
            {
                XmlElement childElement = childNode as XmlElement;
                if ( childElement != null )
                {
                    // If several IDPList children occur, the last one is kept; children that are
                    // neither kind are skipped.
                    if ( IdpList.IsValid( childElement ) )
                    {
                        idpList = new IdpList( childElement );
                    }
                    else if ( RequesterId.IsValid( childElement ) )
                    {
                        requesterIds.Add( new RequesterId( childElement ) );
                    }
                }
            }
        }

        public static bool IsValid( XmlElement xmlElement )
        {
            // Matched by local name and namespace only, so any prefix is accepted; both
            // comparisons are ordinal and case-sensitive.
            return xmlElement.LocalName.Equals( "Scoping" ) &&
                xmlElement.NamespaceURI.Equals( "urn:oasis:names:tc:SAML:2.0:protocol" );
        }

        public override XmlElement GetXml( XmlDocument xmlDocument )
        {
            XmlElement xmlElement =
                xmlDocument.CreateElement( "samlp", "Scoping", "urn:oasis:names:tc:SAML:2.0:protocol" );

            if ( proxyCount.HasValue )
            {
                xmlElement.SetAttribute( "ProxyCount", proxyCount.Value.ToString( CultureInfo.InvariantCulture ) );
            }

            // IDPList is written before the RequesterIDs, the order the schema's sequence
            // requires.
            if ( idpList != null )
            {
                xmlElement.AppendChild( idpList.GetXml( xmlDocument ) );
            }

            if ( requesterIds != null )
            {
                foreach ( RequesterId requesterId in requesterIds )
                {
                    xmlElement.AppendChild( requesterId.GetXml( xmlDocument ) );
                }
            }

            return xmlElement;
        }

        public int? ProxyCount
        {
            get { return proxyCount; }
            set { proxyCount = value; }
        }

        public IdpList IdpList
        {
            get { return idpList; }
            set { idpList = value; }
        }

        public IList<RequesterId> RequesterIds
        {
            get { return requesterIds; }
            set { requesterIds = value; }
        }
    }
}
