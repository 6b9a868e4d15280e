using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <summary>
    /// Additional location of metadata containing protocol endpoint information beyond what is advertised in the current metadata instance.
    /// </summary>
    public class AdditionalMetadataLocation : SamlObject
    {
        /// <summary>
        /// The URI is carried as the element's text content. The namespace is carried in its
        /// Namespace attribute.
        /// </summary>
        private string uri;
        private string xmlNamespace;

        /// <summary>
        /// Initializes a new instance of the AdditionalMetadataLocation class.
        /// </summary>
        public AdditionalMetadataLocation()
            : base(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the AdditionalMetadataLocation class.
        /// </summary>
        /// <param name="xmlElement">An XML element representing an additional metadata location.</param>
        public AdditionalMetadataLocation(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The local name and namespace are checked before anything is read, so a different
            // element throws instead of producing an empty location.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAdditionalMetadataLocation);
            }

            xmlNamespace = xmlElement.GetAttributeValue("Namespace");
            // Trimming removes the line breaks and indentation of pretty-printed metadata, so they
            // do not become part of the URI.
            uri = xmlElement.InnerText.Trim();
        }

        /// <summary>
        /// Initializes a new instance of the AdditionalMetadataLocation class.
        /// </summary>
        /// <param name="xmlNamespace">The XML namespace of the element being provided by the metadata source.</param>
        /// <param name="uri">A URI reference that identifies the location of the metadata source.</param>
        public AdditionalMetadataLocation(string xmlNamespace, string uri)
            : base(null)
        {
            this.xmlNamespace = xmlNamespace;
            this.uri = uri;
        }

        /// <summary>
        /// Gets or sets the XML namespace of the element being provided by the metadata source.
        /// </summary>
        public string XmlNamespace
        {
            get
            {
                return xmlNamespace;
            }
            set
            {
                xmlNamespace = value;
            }
        }

        /// <summary>
        /// Gets or sets a URI reference that identifies the location of the metadata source.
        /// </summary>
        public string Uri
        {
            get
            {
                return uri;
            }
            set
            {
                uri = value;
            }
        }

        /// <summary>
        /// Returns a Boolean value that indicates whether the XML element is a valid additional metadata location.
        /// </summary>
        /// <param name="xmlElement">An XML element to validate.</param>
        /// <returns>Boolean value that indicates whether the XML element is a valid additional metadata location.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // Both comparisons are ordinal and case-sensitive. An element with this name in any
            // other namespace is rejected.
            return xmlElement.LocalName.Equals("AdditionalMetadataLocation") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        /// <summary>
        /// Gets an additional metadata location as an XML element that is part of a specified parent XML document.
        /// </summary>
        /// <param name="xmlDocument">The parent XML document.</param>
        /// <returns>An additional metadata location element as a part of th eparent XML documeent.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "AdditionalMetadataLocation", "urn:oasis:names:tc:SAML:2.0:metadata");

            // An empty namespace is written as no attribute at all. Reading that back through the
            // XML constructor yields whatever GetAttributeValue returns for an absent attribute.
            if (!string.IsNullOrEmpty(xmlNamespace))
            {
                xmlElement.SetAttribute("Namespace", xmlNamespace);
            }

            // The URI goes back as text content, mirroring how the XML constructor reads it.
            xmlElement.AppendChild(xmlDocument.CreateTextNode(uri));

            return xmlElement;
        }
    }
}
