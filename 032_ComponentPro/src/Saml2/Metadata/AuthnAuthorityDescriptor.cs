using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <summary>
    /// A system entity that acts as an authentication authority and provides an authentication query service.
    /// </summary>
    public class AuthnAuthorityDescriptor : RoleDescriptor
    {
        private IList<AssertionIdRequestService> assertionIdRequestServices = new List<AssertionIdRequestService>();
        private IList<AuthnQueryService> authnQueryServices = new List<AuthnQueryService>();
        private IList<NameIdFormat> nameIdFormats = new List<NameIdFormat>();

        /// <summary>
        /// Initializes a new instance of the AuthnAuthorityDescriptor class.
        /// </summary>
        public AuthnAuthorityDescriptor()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AuthnAuthorityDescriptor class.
        /// </summary>
        /// <param name="xmlElement">An XML element representing an authn authority descriptor.</param>
        public AuthnAuthorityDescriptor(XmlElement xmlElement)
            : base(xmlElement)
        {
            // RoleDescriptor has already parsed the shared role content before this check runs.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthenticatingAuthorityDescriptor);
            }

            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (!(childNode is XmlElement))
                {
                    continue;
                }

                XmlElement xmlChildElement = (XmlElement)childNode;
                // Unlike AttributeAuthorityDescriptor, this constructor keeps no children from
                // other namespaces.
                if (!xmlChildElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"))
                {
                    continue;
                }

                // Metadata children not named below are ignored here, including those the base
                // constructor handles.
                if (xmlChildElement.LocalName.Equals("AuthnQueryService"))
                {
                    authnQueryServices.Add(new AuthnQueryService(xmlChildElement));
                }
                else if (xmlChildElement.LocalName.Equals("AssertionIDRequestService"))
                {
                    // The element name spells "ID" in capitals, which matches
                    // AssertionIdRequestService.IsValid.
                    assertionIdRequestServices.Add(new AssertionIdRequestService(xmlChildElement));
                }
                else if (xmlChildElement.LocalName.Equals("NameIDFormat"))
                {
                    nameIdFormats.Add(new NameIdFormat(xmlChildElement));
                }
            }
        }

        /// <summary>
        /// Gets or sets a list of supported assertion ID request services.
        /// </summary>
        public IList<AssertionIdRequestService> AssertionIdRequestServices
        {
            get
            {
                return assertionIdRequestServices;
            }
            set
            {
                assertionIdRequestServices = value;
            }
        }

        /// <summary>
        /// Gets or sets a list of authn query services.
        /// </summary>
        public IList<AuthnQueryService> AuthnQueryServices
        {
            get
            {
                return authnQueryServices;
            }
            set
            {
                authnQueryServices = value;
            }
        }

        /// <summary>
        /// Gets or sets a list of supported SAML name identifiers.
        /// </summary>
        public IList<NameIdFormat> NameIdFormats
        {
            get
            {
                return nameIdFormats;
            }
            set
            {
                nameIdFormats = value;
            }
        }

        /// <summary>
        /// Returns a Boolean value that indicates whether the XML element is a valid authn authority descriptor.
        /// </summary>
        /// <param name="xmlElement">An XML element to validate.</param>
        /// <returns>Boolean value that indicates whether the XML element is a valid authn authority descriptor.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AuthnAuthorityDescriptor") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        /// <summary>
        /// Gets an authn authority descriptor as an XML element that is part of a specified parent XML document.
        /// </summary>
        /// <param name="xmlDocument">The parent XML document.</param>
        /// <returns>An authn authority descriptor element as a part of th eparent XML documeent.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "AuthnAuthorityDescriptor", "urn:oasis:names:tc:SAML:2.0:metadata");
            // UpdateXml runs first so the base role content precedes these children. The loops
            // then follow the schema order: AuthnQueryService, AssertionIDRequestService,
            // NameIDFormat.
            UpdateXml(xmlElement);

            // Each list is enumerated here, so none of the list properties may be null when GetXml
            // is called.
            foreach (AuthnQueryService authnQueryService in authnQueryServices)
            {
                xmlElement.AppendChild(authnQueryService.GetXml(xmlDocument));
            }

            foreach (AssertionIdRequestService assertionIdRequestService in assertionIdRequestServices)
            {
                xmlElement.AppendChild(assertionIdRequestService.GetXml(xmlDocument));
            }

            foreach (NameIdFormat nameIdentifierFormat in nameIdFormats)
            {
                xmlElement.AppendChild(nameIdentifierFormat.GetXml(xmlDocument));
            }

            return xmlElement;
        }
    }
}
