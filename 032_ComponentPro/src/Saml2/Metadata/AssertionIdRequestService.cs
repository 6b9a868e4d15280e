using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <summary>
    /// A protocol endpoint at which a system entity receives requests for assertions by identifier.
    /// </summary>
    public class AssertionIdRequestService : Endpoint
    {
        /// <summary>
        /// Initializes a new instance of the AssertionIdRequestService class.
        /// </summary>
        public AssertionIdRequestService()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AssertionIdRequestService class.
        /// </summary>
        /// <param name="xmlElement">An XML element representing an assertion ID request service.</param>
        public AssertionIdRequestService(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The base constructor has already parsed the element before this name check throws on
            // a mismatch.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAssertionIdRequestService);
            }
        }

        /// <summary>
        /// Initializes a new instance of the AssertionIdRequestService class.
        /// </summary>
        /// <param name="binding">A URI reference that identifies a SAML protocol binding.</param>
        /// <param name="location">The location of an assertion ID request service endpoint.</param>
        /// <param name="responseLocation">The location of an assertion ID request service response endpoint.</param>
        public AssertionIdRequestService(string binding, string location, string responseLocation)
            : base(binding, location, responseLocation)
        {
        }

        /// <summary>
        /// Returns a Boolean value that indicates whether the XML element is a valid assertion ID request service.
        /// </summary>
        /// <param name="xmlElement">An XML element to validate.</param>
        /// <returns>Boolean value that indicates whether the XML element is a valid assertion ID request service.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // The element name spells "ID" in capitals, unlike the class name. Because the match
            // is case-sensitive, "AssertionIdRequestService" is rejected.
            return xmlElement.LocalName.Equals("AssertionIDRequestService") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        /// <summary>
        /// Gets an assertion ID request service as an XML element that is part of a specified parent XML document.
        /// </summary>
        /// <param name="xmlDocument">The parent XML document.</param>
        /// <returns>An assertion ID request service element as a part of th eparent XML documeent.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement =
                xmlDocument.CreateElement("md", "AssertionIDRequestService",
                                          "urn:oasis:names:tc:SAML:2.0:metadata");

            // The endpoint attributes come from the inherited UpdateXml.
            UpdateXml(xmlElement);
            return xmlElement;
        }
    }
}
