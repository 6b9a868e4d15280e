using ComponentPro.Saml;
using System.Collections.Generic;
using System.Xml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// <para>Specifies that the assertion is addressed to one or more specific audiences.</para>
    /// <para>
    /// When the identity of the relying party is known by the asserting party, this
    /// element SHOULD be used to limit the parties that may rely upon an assertion.
    /// Different AudienceRestrictions MAY be specified for independent audiences.
    /// </para>
    /// </summary>
    public class AudienceRestriction : Condition
    {
        private IList<Audience> audiences = new List<Audience>();
        /// <summary>
        /// Initializes a new instance of the <see cref="AudienceRestriction"/> class.
        /// </summary>
        public AudienceRestriction() : base(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AudienceRestriction"/> class.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        public AudienceRestriction(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAudienceRestriction);
            }
            // Children that are not Audience elements, and non-element nodes such as whitespace or
            // comments, are skipped silently. The list keeps document order, and duplicates are
            // kept.
            foreach (XmlNode n in xmlElement.ChildNodes)
            {
                if (n is XmlElement)
                {
                    XmlElement x = (XmlElement)n;
                    if (Audience.IsValid(x))
                    {
                        this.audiences.Add(new Audience(x));
                    }
                }
            }
        }
        /// <summary>
        /// Checks whether the specified XmlElement is an AudienceRestriction.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AudienceRestriction") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
        }
        /// <summary>
        /// <inheritdoc cref="SamlObject.GetXml(XmlDocument)"/>
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xe = xmlDocument.CreateElement("saml", "AudienceRestriction", "urn:oasis:names:tc:SAML:2.0:assertion");
            // Audiences are written in list order. An empty list produces an AudienceRestriction
            // element with no children, and a null list set through the property throws here.
            foreach (Audience audience in this.audiences)
            {
                xe.AppendChild(audience.GetXml(xmlDocument));
            }
            return xe;
        }
        /// <summary>
        /// Gets or sets the audiences. When used within an AudienceRestriction, the Condition
        /// is considered satisfied if the relying party is present in the list of Audiences.
        /// If a Condition contains multiple AudienceRestrictions, all must be satisfied.
        /// </summary>
        /// <value>
        /// The audiences.
        /// </value>
        public IList<Audience> Audiences
        {
            get { return this.audiences; }
            set { this.audiences = value; }
        }
    }
}
