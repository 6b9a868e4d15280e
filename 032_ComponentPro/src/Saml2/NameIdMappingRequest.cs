namespace ComponentPro.Saml2
{
    using System.Xml;
    using System;

    using ComponentPro.Saml;

    /// <summary>
    /// SAML 2.0 NameIdMappingRequest class, with support for building and parsing NameIdMappingRequest.
    /// </summary>
    public class NameIdMappingRequest : RequestAbstractType
    {
        #region Variables
        /// <summary>
        /// Each identifier keeps the last matching child seen by the parsing constructor.
        /// </summary>
        BaseId baseId = null;
        EncryptedId encryptedId = null;
        NameId nameId = null;
        NameIdPolicy nameIdPolicy = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates an empty NameIdMappingRequest.
        /// </summary>
        public NameIdMappingRequest()
            : base()
        {
        }


        /// <summary>
        /// Loads NameIdMappingRequest from a XmlElement object.
        /// </summary>
        /// <param name="xmlElement">XmlElement with the name ID mapping request details.</param>
        public NameIdMappingRequest(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The base constructor has run before this check rejects a wrong element.
            if (!NameIdMappingRequest.IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotANameIdMappingRequest);
            }

            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement childXmlElement = (XmlElement)xmlNode;
                    // Tests run in order and the first match wins; unknown children are ignored.
                    if (BaseId.IsValid(childXmlElement))
                    {
                        baseId = new BaseId(childXmlElement);
                    }
                    else if (NameId.IsValid(childXmlElement))
                    {
                        nameId = new NameId(childXmlElement);
                    }
                    else if (EncryptedId.IsValid(childXmlElement))
                    {
                        encryptedId = new EncryptedId(childXmlElement);
                    }
                    else if (NameIdPolicy.IsValid(childXmlElement))
                    {
                        nameIdPolicy = new NameIdPolicy(childXmlElement);
                    }
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a SignedXml object that can be used to sign the 
        /// NameIdMappingRequest object.
        /// </summary>
        /// <returns>PrefixSignedXml object.</returns>
        protected override PrefixSignedXml CreateSignedXml()
        {
            // The document is cached after the first build, so later property changes are not
            // signed.
            if (OwnerDocument == null)
            {
                XmlElement xmlElement = this.GetXml();
                OwnerDocument = xmlElement.OwnerDocument;
            }
            return new SamlMessageSignedXml(OwnerDocument);
        }
        /// <summary>
        /// Determines if an XmlElement contains a valid NameIdMappingRequest.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // Matches "NameIDMappingRequest" in the protocol namespace, case-sensitively.
            return xmlElement.LocalName.Equals("NameIDMappingRequest") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
        }

        /// <summary>
        /// Gets the XmlElement corresponding to the NameIdMappingRequest.
        /// </summary>
        /// <returns>XmlElement corresponding to the NameIdMappingRequest.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("saml", "NameIDMappingRequest", "urn:oasis:names:tc:SAML:2.0:protocol");
            UpdateXml(xmlElement);

            // Output order is fixed: BaseId, NameId, EncryptedId, NameIdPolicy; null fields are
            // skipped.
            if (baseId != null) xmlElement.AppendChild(baseId.GetXml(xmlDocument));
            if (nameId != null) xmlElement.AppendChild(nameId.GetXml(xmlDocument));
            if (encryptedId != null) xmlElement.AppendChild(encryptedId.GetXml(xmlDocument));
            if (nameIdPolicy != null) xmlElement.AppendChild(nameIdPolicy.GetXml(xmlDocument));
            return xmlElement;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the BaseId attribute.
        /// </summary>
        public BaseId BaseId
        {
            get
            {
                return baseId;
            }
            set
            {
                baseId = value;
            }
        }

        /// <summary>
        /// Gets or sets the EncryptedId attribute.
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
        /// Gets or sets the NameId attribute.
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

        /// <summary>
        /// Gets or sets the NameIdPolicy attribute.
        /// </summary>
        public NameIdPolicy NameIdPolicy
        {
            get
            {
                return nameIdPolicy;
            }
            set
            {
                nameIdPolicy = value;
            }
        }
        #endregion
    }
}
