namespace ComponentPro.Saml2
{
    using System;
    using System.Xml;

    using ComponentPro.Saml;

    /// <summary>
    /// SAML 2.0 ManageNameIdResponse class, with support for building and parsing ManageNameIdResponse.
    /// </summary>
    public class ManageNameIdResponse : StatusResponseType
    {
        #region Constructors

        /// <summary>
        /// Creates an empty ManageNameIdResponse.
        /// </summary>
        public ManageNameIdResponse()
            : base()
        {
        }

        /// <summary>
        /// Loads ManageNameIdResponse from a XmlElement object.
        /// </summary>
        /// <param name="xmlElement">XmlElement with the manage name ID response details.</param>
        public ManageNameIdResponse(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The base constructor has already run; this rejects elements with any other name or
            // namespace.
            if (!ManageNameIdResponse.IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAManageNameIdResponse);
            }
        }
        #endregion

        #region Overriden Methods

        /// <summary>
        /// Creates a SignedXml object that can be used to sign the 
        /// ManageNameIdResponse object.
        /// </summary>
        /// <returns>PrefixSignedXml object.</returns>
        protected override PrefixSignedXml CreateSignedXml()
        {
            // The message document is created once and reused by later signing calls.
            if (OwnerDocument == null)
            {
                XmlElement xmlElement = this.GetXml();
                OwnerDocument = xmlElement.OwnerDocument;
            }
            return new SamlMessageSignedXml(OwnerDocument);
        }

        /// <summary>
        /// Determines if an XmlElement contains a valid ManageNameIdResponse.
        /// </summary>
        /// <param name="xmlElement">XmlElement to check.</param>
        /// <returns>True if contains a valid ManageNameIdResponse. False otherwise.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // Matches "ManageNameIDResponse" with capital "ID", case-sensitively and in the
            // protocol namespace.
            return xmlElement.LocalName.Equals("ManageNameIDResponse") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
        }

        /// <summary>
        /// Gets the XmlElement corresponding to the ManageNameIdResponse.
        /// </summary>
        /// <returns>XmlElement corresponding to the ManageNameIdResponse.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            // Only what UpdateXml writes is serialised; this response type has no children of its
            // own.
            XmlElement xmlElement = xmlDocument.CreateElement("samlp", "ManageNameIDResponse", "urn:oasis:names:tc:SAML:2.0:protocol");
            UpdateXml(xmlElement);
            return xmlElement;
        }
        #endregion
    }
}
