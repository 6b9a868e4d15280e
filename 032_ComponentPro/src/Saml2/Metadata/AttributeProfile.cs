using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <summary>
    /// A profile of the SAML attribute statement or SAML name identifier usage.
    /// </summary>
    public class AttributeProfile : SamlObject
    {
        private string profileUri;

        /// <summary>
        /// Initializes a new instance of the AttributeProfile class.
        /// </summary>
        public AttributeProfile() : base(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the AttributeProfile class.
        /// </summary>
        /// <param name="xmlElement">An XML element representing an attribute profile.</param>
        public AttributeProfile(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The name and namespace are checked before the text is read, so any other element
            // throws.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAttributeProfile);
            }

            // Trimming removes the whitespace of indented metadata, so " urn:x " is stored as
            // "urn:x".
            profileUri = xmlElement.InnerText.Trim();
        }

        /// <summary>
        /// Gets or sets a URI that identifies a method of encoding SAML attributes.
        /// </summary>
        public string ProfileUri
        {
            get
            {
                return profileUri;
            }
            set
            {
                profileUri = value;
            }
        }

        /// <summary>
        /// Returns a Boolean value that indicates whether the XML element is a valid attribute profile.
        /// </summary>
        /// <param name="xmlElement">An XML element to validate.</param>
        /// <returns>Boolean value that indicates whether the XML element is a valid attribute profile.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // The match is ordinal and case-sensitive on both the local name and the metadata
            // namespace.
            return xmlElement.LocalName.Equals("AttributeProfile") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        /// <summary>
        /// Gets an attribute profile as an XML element that is part of a specified parent XML document.
        /// </summary>
        /// <param name="xmlDocument">The parent XML document.</param>
        /// <returns>An attribute profile element as a part of th eparent XML documeent.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "AttributeProfile", "urn:oasis:names:tc:SAML:2.0:metadata");
            // The profile URI is written as text content, mirroring the constructor.
            xmlElement.AppendChild(xmlDocument.CreateTextNode(profileUri));
            return xmlElement;
        }
    }
}
