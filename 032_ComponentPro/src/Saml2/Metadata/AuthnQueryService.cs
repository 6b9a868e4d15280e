using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <summary>
    /// A protocol endpoint at which a system entity provides authentication statements.
    /// </summary>
    public class AuthnQueryService : Endpoint
    {
        /// <summary>
        /// Initializes a new instance of the AuthnQueryService class.
        /// </summary>
        public AuthnQueryService()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AuthnQueryService class.
        /// </summary>
        /// <param name="xmlElement">An XML element representing an authn query service.</param>
        public AuthnQueryService(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The base constructor has already parsed the element when this check runs, so a
            // mismatched element throws only after base parsing.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthnQueryService);
            }
        }

        /// <summary>
        /// Initializes a new instance of the AuthnQueryService class.
        /// </summary>
        /// <param name="binding">A URI reference that identifies a SAML protocol binding.</param>
        /// <param name="location">The location of an authn query service endpoint.</param>
        /// <param name="responseLocation">The location of an authn query service response endpoint.</param>
        public AuthnQueryService(string binding, string location, string responseLocation)
            : base(binding, location, responseLocation)
        {
        }

        /// <summary>
        /// Returns a Boolean value that indicates whether the XML element is a valid authn query service.
        /// </summary>
        /// <param name="xmlElement">An XML element to validate.</param>
        /// <returns>Boolean value that indicates whether the XML element is a valid authn query service.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // The match is ordinal and case-sensitive on both the local name and the metadata
            // namespace.
            return xmlElement.LocalName.Equals("AuthnQueryService") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        /// <summary>
        /// Gets an authn query service as an XML element that is part of a specified parent XML document.
        /// </summary>
        /// <param name="xmlDocument">The parent XML document.</param>
        /// <returns>An authn query service element as a part of th eparent XML documeent.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "AuthnQueryService", "urn:oasis:names:tc:SAML:2.0:metadata");
            // The endpoint attributes are added by the inherited UpdateXml.
            UpdateXml(xmlElement);
            return xmlElement;
        }
    }
}
