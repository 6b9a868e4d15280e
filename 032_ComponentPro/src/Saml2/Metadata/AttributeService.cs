using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <summary>
    /// A protocol endpoint at which a system entity provides attribute values.
    /// </summary>
    public class AttributeService : Endpoint
    {
        /// <summary>
        /// Initializes a new instance of the AttributeService class.
        /// </summary>
        public AttributeService()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AttributeService class.
        /// </summary>
        /// <param name="xmlElement">An XML element representing an attribute service.</param>
        public AttributeService(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The base constructor has already parsed the element when this check runs, so a
            // mismatched element throws only after base parsing.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAttributeService);
            }
        }

        /// <summary>
        /// Initializes a new instance of the AttributeService class.
        /// </summary>
        /// <param name="binding">A URI reference that identifies a SAML protocol binding.</param>
        /// <param name="location">The location of an attribute service endpoint.</param>
        /// <param name="responseLocation">The location of an attribute service response endpoint.</param>
        public AttributeService(string binding, string location, string responseLocation)
            : base(binding, location, responseLocation)
        {
        }

        /// <summary>
        /// Returns a Boolean value that indicates whether the XML element is a valid attribute service.
        /// </summary>
        /// <param name="xmlElement">An XML element to validate.</param>
        /// <returns>Boolean value that indicates whether the XML element is a valid attribute service.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // The match is ordinal and case-sensitive on both the local name and the metadata
            // namespace.
            return xmlElement.LocalName.Equals("AttributeService") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        /// <summary>
        /// Gets an attribute service as an XML element that is part of a specified parent XML document.
        /// </summary>
        /// <param name="xmlDocument">The parent XML document.</param>
        /// <returns>An attribute service element as a part of th eparent XML documeent.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "AttributeService", "urn:oasis:names:tc:SAML:2.0:metadata");
            // The endpoint attributes are added by the inherited UpdateXml.
            UpdateXml(xmlElement);
            return xmlElement;
        }
    }
}
