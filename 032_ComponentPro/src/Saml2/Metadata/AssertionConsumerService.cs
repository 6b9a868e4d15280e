using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <summary>
    /// A protocol endpoint at which a system entity receives SAML assertions.
    /// </summary>
    public class AssertionConsumerService : IndexedEndpointType
    {
        /// <summary>
        /// Initializes a new instance of the AssertionConsumerService class.
        /// </summary>
        public AssertionConsumerService()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AssertionConsumerService class.
        /// </summary>
        /// <param name="xmlElement">An XML element representing an assertion consumer service.</param>
        public AssertionConsumerService(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The base constructor has already parsed the element when this check runs, so a
            // mismatched element throws only after base parsing.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAssertionConsumerService);
            }
        }

        /// <summary>
        /// Initializes a new instance of the AssertionConsumerService class.
        /// </summary>
        /// <param name="index">An integer value that specifies the index of the endpoint.</param>
        /// <param name="isDefault">Indicates whether this is the default assertion consumer service.</param>
        public AssertionConsumerService(int index, bool isDefault)
            : base(index, isDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the AssertionConsumerService class.
        /// </summary>
        /// <param name="binding">A URI reference that identifies a SAML protocol binding.</param>
        /// <param name="location">The location of an assertion consumer service endpoint.</param>
        /// <param name="responseLocation">The location of an assertion consumer service response endpoint.</param>
        /// <param name="index">An integer value that specifies the index of the endpoint.</param>
        /// <param name="isDefault">Indicates whether this is the default assertion consumer service.</param>
        public AssertionConsumerService(string binding, string location, string responseLocation, int index,
                                        bool isDefault)
            : base(binding, location, responseLocation, index, isDefault)
        {
        }

        /// <summary>
        /// Returns a Boolean value that indicates whether the XML element is a valid assertion consumer service.
        /// </summary>
        /// <param name="xmlElement">An XML element to validate.</param>
        /// <returns>Boolean value that indicates whether the XML element is a valid assertion consumer service.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // The match is ordinal and case-sensitive on both the local name and the metadata
            // namespace.
            return xmlElement.LocalName.Equals("AssertionConsumerService") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        /// <summary>
        /// Gets an assertion consumer service as an XML element that is part of a specified parent XML document.
        /// </summary>
        /// <param name="xmlDocument">The parent XML document.</param>
        /// <returns>An assertion consumer service element as a part of th eparent XML documeent.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement =
                xmlDocument.CreateElement("md", "AssertionConsumerService",
                                          "urn:oasis:names:tc:SAML:2.0:metadata");

            // The endpoint attributes come from the inherited UpdateXml. This method contributes
            // only the element name.
            UpdateXml(xmlElement);
            return xmlElement;
        }
    }
}
