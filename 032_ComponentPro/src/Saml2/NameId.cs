namespace ComponentPro.Saml2
{
    using System.Xml;

    using ComponentPro.Saml;

    /// <summary>
    /// NameId class, with support for building and parsing NameId.
    /// </summary>
    public class NameId : NameIdType
    {
        #region Constructors
        /// <summary>
        /// Creates an empty NameId.
        /// </summary>
        public NameId()
            : base()
        {
        }
        /// <summary>
        /// Creates a NameId with the specified name identifier.
        /// </summary>
        public NameId(string nameId)
            : base(nameId)
        {
        }

        /// <summary>
        /// Loads NameId from a XmlElement object.
        /// </summary>
        /// <param name="xmlElement">XmlElement with the core attribute details.</param>
        public NameId(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The base constructor has already read text and attributes, so a wrong element throws
            // only after that parsing.
            if (!NameId.IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotANameIdentifier);
            }
        }

        /// <summary>
        /// All attribute values are passed through to NameIdType; null or empty values are later
        /// omitted on output.
        /// </summary>
        public NameId(string nameId, string nameQualifier, string spNameQualifier,
            string format, string spProvidedId)
            : base(nameId, nameQualifier, spNameQualifier, format, spProvidedId)
        {
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Determines if an XmlElement contains a valid NameId.
        /// </summary>
        /// <param name="xmlElement">XmlElement to check.</param>
        /// <returns>True if contains a valid NameId. False otherwise.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // NameID lives in the SAML 2.0 assertion namespace, not the protocol one.
            return xmlElement.LocalName.Equals("NameID") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
        }

        /// <summary>
        /// Gets the XmlElement corresponding to the NameIdType.
        /// </summary>
        /// <returns>XmlElement corresponding to the NameIdType.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            // The element text and optional attributes are filled in by NameIdType.UpdateXml.
            XmlElement xmlElement = xmlDocument.CreateElement("saml", "NameID", "urn:oasis:names:tc:SAML:2.0:assertion");
            UpdateXml(xmlElement);
            return xmlElement;
        }
        #endregion
    }
}
