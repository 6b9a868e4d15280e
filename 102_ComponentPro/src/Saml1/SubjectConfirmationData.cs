using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
    /// <summary>
    /// Represents the Subject Confirmation Data element in SAML
    /// </summary>
    public class SubjectConfirmationData : SamlObject
    {
        /// <summary>
        /// Null after the parameterless constructor.
        /// </summary>
        private string data;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SubjectConfirmationData() : base(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="data">The data</param>
        public SubjectConfirmationData(string data) : base(null)
        {
            // Stored as given, without the trimming applied to a value read from XML.
            this.data = data;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="xmlElement">The xml element</param>
        /// <exception cref="SamlException"><c>SamlException</c>.</exception>
        public SubjectConfirmationData(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotASubjectConfirmationData);
            }
            // InnerText flattens any child markup into one string, and surrounding whitespace is
            // removed.
            data = xmlElement.InnerText.Trim();
        }

        /// <summary>
        /// Tests a XML element to see if it's a Subject Confirmation Data Element
        /// </summary>
        /// <param name="xmlElement">The xml element</param>
        /// <returns>If its a subject confirmation data element</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // Matched by local name and namespace URI, so any prefix bound to the SAML 1.0
            // assertion namespace is accepted.
            return xmlElement.LocalName.Equals("SubjectConfirmationData") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
        }

        /// <summary>
        /// Gets a XML element based on this Subject Confirmation Data Object
        /// </summary>
        /// <param name="xmlDocument">The xml document</param>
        /// <returns>A SAML SubjectConfirmationData XML Element</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement confirmDataElement = xmlDocument.CreateElement("saml", "SubjectConfirmationData", "urn:oasis:names:tc:SAML:1.0:assertion");
            // Written as a text node, so markup characters in the data are escaped rather than
            // parsed.
            confirmDataElement.AppendChild(xmlDocument.CreateTextNode(data));
            return confirmDataElement;
        }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public string Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }
    }
}
