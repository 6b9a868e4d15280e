namespace ComponentPro.Saml2
{
    using System.Xml;
    using System;

    using ComponentPro.Saml;

    /// <summary>
    /// SAML 2.0 NameIdMappingResponse class, with support for building and parsing NameIdMappingResponse.
    /// </summary>
    public class NameIdMappingResponse : StatusResponseType
    {
        #region Variables
        /// <summary>
        /// Holds the last EncryptedId child found when parsing, or null.
        /// </summary>
        EncryptedId encryptedId = null;
       
        NameId nameId = null;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty NameIdMappingResponse.
        /// </summary>
        public NameIdMappingResponse()
            : base()
        {
        }

        /// <summary>
        /// Loads NameIdMappingResponse from a XmlElement object.
        /// </summary>
        /// <param name="xmlElement">XmlElement with the name ID mapping response details.</param>
        public NameIdMappingResponse(XmlElement xmlElement)
            : base(xmlElement)
        {
            // Runs after the base constructor has already read the element.
            if (!NameIdMappingResponse.IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotANameIdMappingResponse);
            }

            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement childXmlElement = (XmlElement)xmlNode;
                    // NameId is tested before EncryptedId; a repeated element overwrites the
                    // earlier value.
                    if (NameId.IsValid(childXmlElement))
                    {
                        this.nameId = new NameId(childXmlElement);
                    }
                    else if (EncryptedId.IsValid(childXmlElement))
                    {
                        this.encryptedId = new EncryptedId(childXmlElement);
                    }
                }
            }
        }
        #endregion

        #region Overriden Methods

        /// <summary>
        /// Creates a SignedXml object that can be used to sign the 
        /// NameIdMappingResponse object.
        /// </summary>
        /// <returns>PrefixSignedXml object.</returns>
        protected override PrefixSignedXml CreateSignedXml()
        {
            // The document is built once and cached for later signing.
            if (OwnerDocument == null)
            {
                XmlElement xmlElement = this.GetXml();
                OwnerDocument = xmlElement.OwnerDocument;
            }
            return new SamlMessageSignedXml(OwnerDocument);
        }
        /// <summary>
        /// Determines if an XmlElement contains a valid NameIdMappingResponse.
        /// </summary>
        /// <param name="xmlElement">XmlElement to check.</param>
        /// <returns>True if contains a valid NameIdMappingResponse. False otherwise.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // Matches "NameIDMappingResponse" in the protocol namespace, case-sensitively.
            return xmlElement.LocalName.Equals("NameIDMappingResponse") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
        }

        /// <summary>
        /// Gets the XmlElement corresponding to the NameIdMappingResponse.
        /// </summary>
        /// <returns>XmlElement corresponding to the NameIdMappingResponse.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("samlp", "NameIDMappingResponse", "urn:oasis:names:tc:SAML:2.0:protocol");
            UpdateXml(xmlElement);
            // NameId is written before EncryptedId; null fields produce no child.
            if (nameId != null) xmlElement.AppendChild(nameId.GetXml(xmlDocument));
            if (encryptedId != null) xmlElement.AppendChild(encryptedId.GetXml(xmlDocument));
            return xmlElement;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the Encrypted Id attribute.
        /// </summary>
        public EncryptedId EncryptedId
        {
            get
            {
                return encryptedId;
            }
            set
            {
                encryptedId = value;
            }
        }

        /// <summary>
        /// Gets or sets the Name Id attribute.
        /// </summary>
        public NameId NameId
        {
            get
            {
                return nameId;
            }
            set
            {
                nameId = value;
            }
        }
        #endregion
    }
}
