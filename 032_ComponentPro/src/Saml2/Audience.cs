using ComponentPro.Saml;
using System.Xml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// <para>
    /// The audience element takes the form of a URI reference. When used within an
    /// AudienceRestriction, the Condition is considered satisfied if the relying party
    /// is present in the list of Audiences. If a Condition contains multiple
    /// AudienceRestrictions, all must be satisfied.
    /// </para>
    /// <para>
    /// The following lists some background information about AudienceRestrictions and audiences:
    /// http://www.oasis-open.org/committees/security/faq.php#pubaudrestriction
    /// </para>
    /// </summary>
    public class Audience : SamlObject
    {
        private string uri;
        /// <summary>
        /// Initializes a new instance of the <see cref="Audience"/> class.
        /// </summary>
        public Audience() : base(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Audience"/> class.
        /// </summary>
        /// <param name="uri">The audience URI.</param>
        public Audience(string uri) : base(null)
        {
            this.uri = uri;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Audience"/> class.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        public Audience(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAudience);
            }
            // Surrounding whitespace from pretty-printed XML is trimmed so the URI compares equal
            // to configured audience values.
            this.uri = xmlElement.InnerText.Trim();
        }
        /// <summary>
        /// Checks whether the specified XmlElement is an Audience.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("Audience") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
        }
        /// <summary>
        /// <inheritdoc cref="SamlObject.GetXml(XmlDocument)"/>
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xe = xmlDocument.CreateElement("saml", "Audience", "urn:oasis:names:tc:SAML:2.0:assertion");
            // A null uri produces an empty text node, which gives an empty Audience element rather
            // than an error.
            xe.AppendChild(xmlDocument.CreateTextNode(uri));
            return xe;
        }
        /// <summary>
        /// Gets or sets the audience URI.
        /// </summary>
        /// <value>
        /// The audience URI.
        /// </value>
        public string Uri
        {
            get { return this.uri; }
            set { this.uri = value; }
        }
    }
}
