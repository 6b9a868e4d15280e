using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
    /// <summary>
    /// Holds the samlp:Status element of a SAML 1.x protocol message. Each of its three parts is
    /// optional and may be null; GetXml leaves null parts out.
    /// </summary>
    public class Status : SamlObject
    {
        private StatusCode statusCode;

        private StatusDetail statusDetail;

        private StatusMessage statusMessage;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Status() : base(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="code">The Status Code</param>
        public Status(string code) : base(null)
        {
            this.statusCode = new StatusCode(code);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="xmlElement">XML element</param>
        /// <exception cref="SamlException"><c>SamlException</c>.</exception>
        public Status(XmlElement xmlElement) : base(xmlElement)
        {
            // The element must be Status in the SAML 1.0 protocol namespace. LocalName and
            // NamespaceURI are compared, so the prefix does not matter.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAStatus);
            }
            // Children may come in any order, and non-element nodes and unknown elements are
            // skipped. If a part appears twice, the later one replaces the earlier.
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                XmlElement xmlChild = childNode as XmlElement;
                if (xmlChild != null)
                {
                    if (StatusCode.IsValid(xmlChild))
                    {
                        this.statusCode = new StatusCode(xmlChild);
                    }
                    else if (StatusMessage.IsValid(xmlChild))
                    {
                        this.statusMessage = new StatusMessage(xmlChild);
                    }
                    else if (StatusDetail.IsValid(xmlChild))
                    {
                        this.statusDetail = new StatusDetail(xmlChild);
                    }
                }
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="code">The Status Code</param>
        /// <param name="message">The status message</param>
        public Status(string code, string message) : base(null)
        {
            this.statusCode = new StatusCode(code);
            this.statusMessage = new StatusMessage(message);
        }

        /// <summary>
        /// Is the code success?
        /// </summary>
        /// <returns>Returns true if the status code is success</returns>
        public bool IsSuccess()
        {
            // A status with no code counts as failure.
            if (statusCode == null)
            {
                return false;
            }
            // Codes read from XML have their prefix removed, so "samlp:Success" compares equal
            // here. A prefixed code passed to the string constructor does not. The comparison is
            // case-sensitive.
            return statusCode.Code == StatusCodes.Success;
        }

        /// <summary>
        /// Tests a XML element to see if it's a Status Element
        /// </summary>
        /// <param name="xmlElement">The xml element</param>
        /// <returns>If its a status element</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new System.ArgumentNullException("xmlElement");
            }
            return xmlElement.LocalName.Equals("Status") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol");
        }

        /// <summary>
        /// Gets a XML element based on  this Status object
        /// </summary>
        /// <param name="xmlDocument">The xml document</param>
        /// <returns>The SAML Status XML element</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                throw new System.ArgumentNullException("xmlDocument");
            }
            // Parts are always written as code, then message, then detail, whatever order they
            // were read in.
            XmlElement statusElement = xmlDocument.CreateElement("samlp", "Status", "urn:oasis:names:tc:SAML:1.0:protocol");
            if (statusCode != null)
            {
                statusElement.AppendChild(statusCode.GetXml(xmlDocument));
            }
            if (statusMessage != null)
            {
                statusElement.AppendChild(statusMessage.GetXml(xmlDocument));
            }
            if (statusDetail != null)
            {
                statusElement.AppendChild(statusDetail.GetXml(xmlDocument));
            }
            return statusElement;
        }

        /// <summary>
        /// Gets or sets the status code.
        /// </summary>
        /// <value>The status code</value>
        public StatusCode StatusCode
        {
            get
            {
                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        /// <summary>
        /// Gets or sets the status detail.
        /// </summary>
        /// <value>
        /// The status detail.
        /// </value>
        public StatusDetail StatusDetail
        {
            get
            {
                return statusDetail;
            }
            set
            {
                statusDetail = value;
            }
        }

        /// <summary>
        /// Gets or sets the status message.
        /// </summary>
        /// <value>
        /// The status message.
        /// </value>
        public StatusMessage StatusMessage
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
