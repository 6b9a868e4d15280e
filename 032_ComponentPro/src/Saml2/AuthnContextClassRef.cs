using ComponentPro.Saml;
using System.Xml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// <para>
    /// Specifies an authentication context class using a URI reference.
    /// </para>
    /// </summary>
    public class AuthnContextClassRef : SamlObject
    {
        private string uri;
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthnContextClassRef"/> class.
        /// </summary>
        public AuthnContextClassRef() : base(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthnContextClassRef"/> class.
        /// </summary>
        /// <param name="uri">The URI.</param>
        public AuthnContextClassRef(string uri) : base(null)
        {
            this.uri = uri;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthnContextClassRef"/> class.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        public AuthnContextClassRef(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthnContextClassRef);
            }
            // Trimmed so whitespace from indented XML is not stored as part of the class URI.
            this.uri = xmlElement.InnerText.Trim();
        }
        /// <summary>
        /// Checks whether the specified XmlElement is an AuthnContextClassRef.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AuthnContextClassRef") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
        }
        /// <summary>
        /// <inheritdoc cref="SamlObject.GetXml(XmlDocument)"/>
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xe = xmlDocument.CreateElement("saml", "AuthnContextClassRef", "urn:oasis:names:tc:SAML:2.0:assertion");
            // A null uri produces an empty element.
            xe.AppendChild(xmlDocument.CreateTextNode(uri));
            return xe;
        }
        /// <summary>
        /// Gets or sets the URI reference of an authentication context class.
        /// </summary>
        /// <value>
        /// The URI reference of an authentication context class.
        /// </value>
        public string Uri
        {
            get { return this.uri; }
            set { this.uri = value; }
        }
    }
}
