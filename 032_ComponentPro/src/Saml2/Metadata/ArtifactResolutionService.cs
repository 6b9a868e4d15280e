using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <summary>
    /// A protocol endpoint at which a system entity provides artifact resolution services, as defined in the SAML 2.0 bindings specification.
    /// </summary>
    public class ArtifactResolutionService : IndexedEndpointType
    {
        /// <summary>
        /// Initializes a new instance of the ArtifactResolutionService class.
        /// </summary>
        public ArtifactResolutionService()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ArtifactResolutionService class.
        /// </summary>
        /// <param name="xmlElement">An XML element representing an artifact resolution service.</param>
        public ArtifactResolutionService(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The base constructor runs before this check and reads the endpoint data first. An
            // element with the wrong name therefore throws here, after base parsing.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnArtifactResolutionService);
            }
        }

        /// <summary>
        /// Initializes a new instance of the ArtifactResolutionService class.
        /// </summary>
        /// <param name="index">An integer value that specifies the index of the endpoint.</param>
        /// <param name="isDefault">Indicates whether this is the default artifact resolution service.</param>
        public ArtifactResolutionService(int index, bool isDefault)
            : base(index, isDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ArtifactResolutionService class.
        /// </summary>
        /// <param name="binding">A URI reference that identifies a SAML protocol binding.</param>
        /// <param name="location">The location of an artifact resolution service endpoint.</param>
        /// <param name="responseLocation">The location of an artifact resolution service response endpoint.</param>
        /// <param name="index">An integer value that specifies the index of the endpoint.</param>
        /// <param name="isDefault">Indicates whether this is the default artifact resolution service.</param>
        public ArtifactResolutionService(string binding, string location, string responseLocation, int index,
                                         bool isDefault)
            : base(binding, location, responseLocation, index, isDefault)
        {
        }

        /// <summary>
        /// Returns a Boolean value that indicates whether the XML element is a valid artifact resolution service.
        /// </summary>
        /// <param name="xmlElement">An XML element to validate.</param>
        /// <returns>Boolean value that indicates whether the XML element is a valid artifact resolution service.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // The match is ordinal and case-sensitive on both the local name and the metadata
            // namespace.
            return xmlElement.LocalName.Equals("ArtifactResolutionService") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        /// <summary>
        /// Gets an artifact resolution service as an XML element that is part of a specified parent XML document.
        /// </summary>
        /// <param name="xmlDocument">The parent XML document.</param>
        /// <returns>An artifact resolution service element as a part of th eparent XML documeent.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            // Only the element name is specific to this type. The endpoint attributes are added by
            // the inherited UpdateXml.
            XmlElement xmlElement = xmlDocument.CreateElement("md", "ArtifactResolutionService", "urn:oasis:names:tc:SAML:2.0:metadata");
            UpdateXml(xmlElement);
            return xmlElement;
        }
    }
}
