namespace ComponentPro.Saml2
{
    using System;
    using System.Xml;

    using ComponentPro.Saml;

    /// <summary>
    /// NameIdPolicy class, with support for building and parsing NameIdPolicy.
    /// </summary>
    public class NameIdPolicy : SamlObject
    {
        #region Variables
        /// <summary>
        /// Defaults to false and is always written out, unlike the string attributes.
        /// </summary>
        bool allowCreate = false;
        string format = null;
        string spNameQualifier = null;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty NameIdPolicy.
        /// </summary>
        public NameIdPolicy()
            : base(null)
        {
        }

        /// <summary>
        /// Loads NameIdPolicy from a XmlElement object.
        /// </summary>
        /// <param name="xmlElement">XmlElement with the core attribute details.</param>
        public NameIdPolicy(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The base constructor runs first; the attributes are read only after the name check
            // passes.
            if (!NameIdPolicy.IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotANameIdPolicy);
            }
            format = XmlUtil.GetAttribute(xmlElement, "Format");
            spNameQualifier = XmlUtil.GetAttribute(xmlElement, "SPNameQualifier");
            // The result of GetBooleanAttribute is used directly; its handling of a missing
            // attribute decides the value here.
            allowCreate = XmlUtil.GetBooleanAttribute(xmlElement, "AllowCreate");
        }

        /// <summary>
        /// Creates a basic NameIdPolicy.
        /// </summary>
        public NameIdPolicy(string format, string spNameQualifier, bool allowCreate)
            : base(null)
        {
            this.format = format;
            this.spNameQualifier = spNameQualifier;
            this.allowCreate = allowCreate;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Determines if an XmlElement contains a valid NameIdPolicy.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // NameIDPolicy is in the protocol namespace, while NameID is in the assertion
            // namespace.
            return xmlElement.LocalName.Equals("NameIDPolicy") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
        }

        /// <summary>
        /// Gets the XmlElement corresponding to the NameIdPolicyType.
        /// </summary>
        /// <returns>XmlElement corresponding to the NameIdPolicyType.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("samlp", "NameIDPolicy", "urn:oasis:names:tc:SAML:2.0:protocol");
            // Null or empty strings are omitted, so "" and null serialise the same way.
            if (!String.IsNullOrEmpty(format))
            {
                xmlElement.SetAttribute("Format", format);
            }
            if (!String.IsNullOrEmpty(spNameQualifier))
            {
                xmlElement.SetAttribute("SPNameQualifier", spNameQualifier);
            }
            // Always written, as lowercase "true" or "false"; a policy with no format still
            // carries AllowCreate="false".
            xmlElement.SetAttribute("AllowCreate", allowCreate ? "true" : "false");

            return xmlElement;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Allow Create attribute.
        /// </summary>
        public bool AllowCreate
        {
            get
            {
                return allowCreate;
            }
            set
            {
                allowCreate = value;
            }
        }

        /// <summary>
        /// Gets or sets the Format attribute.
        /// </summary>
        public string Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }

        /// <summary>
        /// Gets or sets the SPNameQualifier attribute.
        /// </summary>
        public string SpNameQualifier
        {
            get
            {
                return spNameQualifier;
            }
            set
            {
                spNameQualifier = value;
            }
        }
        #endregion
    }
}
