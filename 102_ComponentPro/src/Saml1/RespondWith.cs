using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1 
{
    /// <summary>
    /// &lt;element name="RespondWith" type="string"/&gt;
    /// </summary>
    public class RespondWith : SamlObject
    {
        private string m_value;

        // Default constructor
        public RespondWith()
            : base(null)
        {
        }

        /// <summary>
        /// Creates a <see cref="RespondWith"/>
        /// </summary>
        /// <param name="respondWithValue">The value of the RespondWith.</param>
        public RespondWith(string respondWithValue)
            : base(null)
        {
            m_value = respondWithValue;
        }

        /// <summary>
        /// Creates a <see cref="RespondWith"/> from a <see cref="XmlElement"/> containing a RespondWith.
        /// </summary>
        /// <param name="xmlElement">The <see cref="XmlElement"/> to use to create this <see cref="RespondWith"/>.</param>
        public RespondWith(XmlElement xmlElement)
            : base(xmlElement)
        {
            // Only a SAML 1.0 assertion-namespace RespondWith element is accepted; any other
            // element raises a SamlException instead of yielding an empty value.
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotARespondWith);

            // Surrounding whitespace in the element text is trimmed, so a value read from XML
            // never keeps the indentation or line breaks of the source document.
            m_value = xmlElement.InnerText.Trim();
        }

        /// <summary>
        /// Validates the xml to ensure it conforms to the schema
        /// </summary>
        /// <param name="xmlElement">The xml to test</param>
        /// <returns>True, if the XmlElement validates into a RespondWith</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
                throw new ArgumentNullException("xmlElement");

            // Both the local name and the namespace must match exactly; the prefix is ignored, so
            // "saml:RespondWith" and an unprefixed element in the same namespace are treated
            // alike.
            return (xmlElement.LocalName.Equals("RespondWith") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion"));
        }

        #region methods

        /// <summary>
        /// Returns this RespondWith object as a XmlElement.
        /// </summary>
        /// <param name="xmlDocument">The XmlDocument to use for creating the XmlElement</param>
        /// <returns>The generated XmlElement</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
                throw new ArgumentNullException("xmlDocument");

            // Output always uses the "saml" prefix, whatever prefix the value was read with.
            XmlElement element = xmlDocument.CreateElement("saml", "RespondWith", "urn:oasis:names:tc:SAML:1.0:assertion");

            // A null value produces an element with no text content rather than an exception.
            element.AppendChild(xmlDocument.CreateTextNode(m_value));

            return element;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value of this RespondWith object.
        /// </summary>
        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        #endregion // Properties
    }
}
