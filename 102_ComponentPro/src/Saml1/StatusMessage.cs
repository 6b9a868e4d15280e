using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
    /// <summary>
    /// Represents the Status Message element in SAML
    /// </summary>
    public class StatusMessage : SamlObject
    {
        /// <summary>
        /// Null after the parameterless constructor, in which case ToString also returns null.
        /// </summary>
        private string statusMessage;

        /// <summary>
        /// Constructor.
        /// </summary>
        public StatusMessage() : base(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">The status message</param>
        public StatusMessage(string message) : base(null)
        {
            // Stored as given, without the trimming applied to a value read from XML.
            statusMessage = message;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="xmlElement">The xml element</param>
        /// <exception cref="SamlException"><c>SamlException</c>.</exception>
        public StatusMessage(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAStatusMessage);
            }
            // InnerText joins the text of all descendants, which flattens any markup inside the
            // element. Leading and trailing whitespace is removed.
            statusMessage = xmlElement.InnerText.Trim();
        }

        /// <summary>
        /// Tests a XML element to see if it's a Status Message Element
        /// </summary>
        /// <param name="xmlElement">The xml element</param>
        /// <returns>If its a status Message element</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new System.ArgumentNullException("xmlElement");
            }
            return xmlElement.LocalName.Equals("StatusMessage") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol");
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            return statusMessage;
        }

        /// <summary>
        /// Gets a XML element based on this StatusMessage Object
        /// </summary>
        /// <param name="xmlDocument">The xml document</param>
        /// <returns>A SAML StatusMessage XML Element</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                throw new System.ArgumentNullException("xmlDocument");
            }
            XmlElement statusMessageElement = xmlDocument.CreateElement("samlp", "StatusMessage", "urn:oasis:names:tc:SAML:1.0:protocol");
            // Written as a text node, so characters such as < and & are escaped on output rather
            // than read as markup.
            statusMessageElement.AppendChild(xmlDocument.CreateTextNode(statusMessage));
            return statusMessageElement;
        }

        /// <summary>
        /// Gets or sets the status message.
        /// </summary>
        /// <value>The status message.</value>
        public string Message
        {
            get
            {
                return statusMessage;
            }
            set
            {
                statusMessage = value;
            }
        }
    }
}
