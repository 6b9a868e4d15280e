using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
    /// <summary>
    /// Represents the StatusDetail element in SAML
    /// </summary>
    public class StatusDetail : SamlObject
    {
        /// <summary>
        /// Holds references to elements of the parsed document, not copies, so editing them changes
        /// that document.
        /// </summary>
        private IList<XmlElement> details = new List<XmlElement>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public StatusDetail() : base(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="xmlElement">The XML element</param>
        /// <exception cref="SamlException"><c>SamlException</c>.</exception>
        public StatusDetail(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAStatusDetail);
            }
            // Only element children are kept. Text, comments and whitespace are dropped, so a
            // detail holding only text reads as empty.
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if ((childNode as XmlElement) != null)
                {
                    details.Add((XmlElement)childNode);
                }
            }
        }

        /// <summary>
        /// Tests a XML element to see if it's a Status Detail Element
        /// </summary>
        /// <param name="xmlElement">The xml element</param>
        /// <returns>If its a status detail element</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new System.ArgumentNullException("xmlElement");
            }
            return xmlElement.LocalName.Equals("StatusDetail") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol");
        }

        /// <summary>
        /// Gets a XML element based on this Status Detail Object
        /// </summary>
        /// <param name="xmlDocument">The xml document</param>
        /// <returns>A SAML StatusDetail XML Element</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement statusDetailElement = xmlDocument.CreateElement("samlp", "StatusDetail", "urn:oasis:names:tc:SAML:1.0:protocol");
            foreach (XmlElement element in details)
            {
                // ImportNode makes a deep copy owned by xmlDocument, so the stored elements may
                // belong to another document and are left unchanged. xmlDocument must not be null.
                statusDetailElement.AppendChild(xmlDocument.ImportNode(element, true));
            }
            return statusDetailElement;
        }

        /// <summary>
        /// Gets or sets the details.
        /// </summary>
        /// <value>The details.</value>
        public IList<XmlElement> Details
        {
            get
            {
                return details;
            }
            set
            {
                details = value;
            }
        }
    }
}
