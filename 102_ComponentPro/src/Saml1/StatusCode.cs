using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
    /// <summary>
    /// Represents the Status Code Element in SAML
    /// </summary>
    public class StatusCode : SamlObject
    {
        /// <summary>
        /// Stored without a prefix when read from XML. A value set through the constructor or Code
        /// is kept as given.
        /// </summary>
        private string code;
        private static readonly int prefixIndex = "samlp:".Length;
        private StatusCode subordinateStatusCode;

        /// <summary>
        /// Constructor.
        /// </summary>
        public StatusCode() : base(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="code">The status code</param>
        public StatusCode(string code) : base(null)
        {
            this.code = code;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="xmlElement">A XML element</param>
        /// <exception cref="SamlException"><c>SamlException</c>.</exception>
        public StatusCode(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAStatusCode);
            }
            if (xmlElement.HasAttribute("Value"))
            {
                // Everything up to and including the first colon is dropped. Example: "
                // samlp:Requester " becomes "Requester", and "a:b:c" becomes "b:c". A missing
                // Value attribute leaves code null.
                this.code = xmlElement.GetAttribute("Value").Trim();
                int index = this.code.IndexOf(':');
                if (index >= 0)
                {
                    this.code = this.code.Substring(index + 1);
                }
            }
            // Only a direct StatusCode child becomes the subordinate code, and it is parsed
            // recursively. If several are present, the last one wins.
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                XmlElement child = childNode as XmlElement;
                if (child != null)
                {
                    if (IsValid(child))
                    {
                        this.subordinateStatusCode = new StatusCode(child);
                    }
                }
            }
        }

        /// <summary>
        /// Tests a XML element to see if it's a Status Code Element
        /// </summary>
        /// <param name="xmlElement">The xml element</param>
        /// <returns>If its a status code element</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new System.ArgumentNullException("xmlElement");
            }
            return xmlElement.LocalName.Equals("StatusCode") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol");
        }

        /// <summary>
        /// Gets a XML element based on this StatusCode Object
        /// </summary>
        /// <param name="xmlDocument">The xml document</param>
        /// <returns>A SAML StatusCode XML Element</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                throw new System.ArgumentNullException("xmlDocument");
            }
            XmlElement statusCodeElement = xmlDocument.CreateElement("samlp", "StatusCode", "urn:oasis:names:tc:SAML:1.0:protocol");
            // Code must be non-null here. A value without a colon gets the "samlp" prefix, the
            // same prefix as the element created above, so the QName resolves to the protocol
            // namespace. Example: "Success" is written as "samlp:Success", and "samlp:Success" is
            // written unchanged.
            string qualifiedCode = code;
            if (code.IndexOf(":") == -1)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("samlp:");
                sb.Append(code);
                qualifiedCode = sb.ToString();
            }
            statusCodeElement.SetAttribute("Value", qualifiedCode);
            // Subordinate codes nest to any depth, each written inside its parent.
            if (subordinateStatusCode != null)
            {
                statusCodeElement.AppendChild(subordinateStatusCode.GetXml(xmlDocument));
            }
            return statusCodeElement;
        }

        /// <summary>
        /// Gets or sets the status code.
        /// </summary>
        /// <value>The status code</value>
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }

        /// <summary>
        /// Gets or sets the subordinate status code.
        /// </summary>
        /// <value>The subordinate status code.</value>
        public StatusCode SubordinateStatusCode
        {
            get
            {
                return subordinateStatusCode;
            }
            set
            {
                subordinateStatusCode = value;
            }
        }
    }
}
