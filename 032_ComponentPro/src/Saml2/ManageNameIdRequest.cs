using System.Xml;
using System;
using System.Security.Cryptography;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// SAML 2.0 ManageNameIdRequest class, with support for building and parsing ManageNameIdRequest.
    /// </summary>
    public class ManageNameIdRequest : RequestAbstractType
    {
        #region Variables

        /// <summary>
        /// Each identifier field holds only the last matching child read by the parsing
        /// constructor.
        /// </summary>
        EncryptedId encryptedId = null;
        NameId nameId = null;
        NewEncryptedId newEncryptedId = null;
        NewId newId = null;
        Terminate terminate = null;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty ManageNameIdRequest.
        /// </summary>
        public ManageNameIdRequest()
            : base()
        {
        }

        /// <summary>
        /// Creates a SignedXml object that can be used to sign the 
        /// ManageNameIdRequest object.
        /// </summary>
        /// <returns>PrefixSignedXml object.</returns>
        protected override PrefixSignedXml CreateSignedXml()
        {
            // The document is built on first use and cached, so later property changes do not
            // reach it.
            if (OwnerDocument == null)
            {
                XmlElement xmlElement = this.GetXml();
                OwnerDocument = xmlElement.OwnerDocument;
            }
            return new SamlMessageSignedXml(OwnerDocument);
        }

        /// <summary>
        /// Loads ManageNameIdRequest from a XmlElement object.
        /// </summary>
        /// <param name="xmlElement">XmlElement with the ManageNameIdRequest details.</param>
        public ManageNameIdRequest(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The base constructor runs on the element before this name and namespace check.
            if (!ManageNameIdRequest.IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAManageNameIdRequest);
            }

            // Only direct element children are examined; unknown elements are ignored silently.
            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement childXmlElement = (XmlElement)xmlNode;
                    // The first matching test wins, and a repeated element overwrites the earlier
                    // value.
                    if (NameId.IsValid(childXmlElement))
                    {
                        nameId = new NameId(childXmlElement);
                    }
                    else if (EncryptedId.IsValid(childXmlElement))
                    {
                        encryptedId = new EncryptedId(childXmlElement);
                    }
                    else if (NewId.IsValid(childXmlElement))
                    {
                        newId = new NewId(childXmlElement);
                    }
                    else if (NewEncryptedId.IsValid(childXmlElement))
                    {
                        newEncryptedId = new NewEncryptedId(childXmlElement);
                    }
                    else if (Terminate.IsValid(childXmlElement))
                    {
                        terminate = new Terminate(childXmlElement);
                    }
                }
            }
        }
        #endregion

        #region Overriden Methods
        /// <summary>
        /// Determines if an XmlElement contains a valid ManageNameIdRequest.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // Matches "ManageNameIDRequest" with capital "ID", case-sensitively and in the
            // protocol namespace.
            return xmlElement.LocalName.Equals("ManageNameIDRequest") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
        }

        /// <summary>
        /// Gets the XmlElement corresponding to the ManageNameIdRequest.
        /// </summary>
        /// <returns>XmlElement corresponding to the ManageNameIdRequest.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("saml", "ManageNameIDRequest", "urn:oasis:names:tc:SAML:2.0:protocol");
            UpdateXml(xmlElement);

            // Children are written in the fixed order NameId, EncryptedId, NewId, NewEncryptedId,
            // Terminate; null fields are skipped.
            if (nameId != null) xmlElement.AppendChild(nameId.GetXml(xmlDocument));
            if (encryptedId != null) xmlElement.AppendChild(encryptedId.GetXml(xmlDocument));
            if (newId != null) xmlElement.AppendChild(newId.GetXml(xmlDocument));
            if (newEncryptedId != null) xmlElement.AppendChild(newEncryptedId.GetXml(xmlDocument));
            if (terminate != null) xmlElement.AppendChild(terminate.GetXml(xmlDocument));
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
        /// Gets or sets the NewEncryptedId attribute.
        /// </summary>
        public NewEncryptedId NewEncryptedId
        {
            get
            {
                return newEncryptedId;
            }
            set
            {
                newEncryptedId = value;
            }
        }

        /// <summary>
        /// Gets or sets the NewId attribute.
        /// </summary>
        public NewId NewId
        {
            get
            {
                return newId;
            }
            set
            {
                newId = value;
            }
        }

        /// <summary>
        /// Gets or sets the terminate attribute.
        /// </summary>
        public Terminate Terminate
        {
            get
            {
                return terminate;
            }
            set
            {
                terminate = value;
            }
        }
        #endregion
    }
}
