using ComponentPro.Saml;
using System.Xml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// <para>Identifies an authenticating authority that was involved in the authentication of the principal.</para>
    /// <para>
    /// The AuthenticatingAuthority element indicates that the authenticating
    /// authority is not the entity identified by the Issuer element of the containing assertion.
    /// </para>
    /// <para>
    /// The presence of the <see cref="AuthnContext.AuthenticatingAuthorities"/> property indicates a
    /// gateway or other federation intermediary may have been involved in the actual authentication.
    /// Identifiers in this element may be used in addition to the identifier in
    /// the Issuer element by an application to specify policy as to what
    /// authorities the replying party is willing to accept as authentication
    /// sources for that application.
    /// </para>
    /// </summary>
    public class AuthenticatingAuthority : SamlObject
    {
        private string uri;
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticatingAuthority"/> class.
        /// </summary>
        public AuthenticatingAuthority() : base(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticatingAuthority"/> class.
        /// </summary>
        /// <param name="uri">The URI.</param>
        public AuthenticatingAuthority(string uri) : base(null)
        {
            this.uri = uri;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticatingAuthority"/> class.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        public AuthenticatingAuthority(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthenticatingAuthority);
            }
            // Trimmed for the same reason as other URI values, so whitespace from indented XML is
            // not kept.
            this.uri = xmlElement.InnerText.Trim();
        }
        /// <summary>
        /// Checks whether the specified XmlElement is an AuthenticatingAuthority.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AuthenticatingAuthority") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
        }
        /// <summary>
        /// <inheritdoc cref="SamlObject.GetXml(XmlDocument)"/>
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xe = xmlDocument.CreateElement("saml", "AuthenticatingAuthority", "urn:oasis:names:tc:SAML:2.0:assertion");
            // A null uri produces an empty element.
            xe.AppendChild(xmlDocument.CreateTextNode(uri));
            return xe;
        }
        /// <summary>
        /// Gets or sets the authenticating authority URI.
        /// </summary>
        /// <value>
        /// The authenticating authority URI.
        /// </value>
        public string Uri
        {
            get { return this.uri; }
            set { this.uri = value; }
        }
    }
}
