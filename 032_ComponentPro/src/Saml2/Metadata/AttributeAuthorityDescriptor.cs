using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <summary>
    /// A system entity that acts as an attribute authority and optionally an authentication authority.
    /// </summary>
    public class AttributeAuthorityDescriptor : RoleDescriptor
    {
        private IList<AssertionIdRequestService> assertionIdRequestServices = new List<AssertionIdRequestService>();
        private IList<AttributeProfile> attributeProfiles = new List<AttributeProfile>();
        private IList<Attribute> attributes = new List<Attribute>();
        private IList<AttributeService> attributeServices = new List<AttributeService>();
        private IList<NameIdFormat> nameIdFormats = new List<NameIdFormat>();

        /// <summary>
        /// Initializes a new instance of the AttributeAuthorityDescriptor class.
        /// </summary>
        public AttributeAuthorityDescriptor()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AttributeAuthorityDescriptor class.
        /// </summary>
        /// <param name="xmlElement">An XML element representing an attribute authority descriptor.</param>
        public AttributeAuthorityDescriptor(XmlElement xmlElement)
            : base(xmlElement)
        {
            // RoleDescriptor has already parsed the shared role content before this check runs.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAAttributeAuthorityDescriptor);
            }

            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (!(childNode is XmlElement))
                {
                    continue;
                }

                XmlElement xmlChildElement = (XmlElement)childNode;
                // Outside the metadata namespace, a child is kept only when Attribute.IsValid
                // accepts it. Every other foreign child is skipped.
                if (!xmlChildElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"))
                {
                    if (Attribute.IsValid(xmlChildElement))
                    {
                        attributes.Add(new Attribute(xmlChildElement));
                    }

                    continue;
                }

                // Metadata children not named below are ignored here, including those the base
                // constructor handles. Each constructor called here still checks the element
                // itself.
                if (xmlChildElement.LocalName.Equals("AttributeService"))
                {
                    attributeServices.Add(new AttributeService(xmlChildElement));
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
                else if (xmlChildElement.LocalName.Equals("AttributeProfile"))
                {
                    attributeProfiles.Add(new AttributeProfile(xmlChildElement));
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
        /// Gets or sets a list of supported attribute profiles.
        /// </summary>
        public IList<AttributeProfile> AttributeProfiles
        {
            get
            {
                return attributeProfiles;
            }
            set
            {
                attributeProfiles = value;
            }
        }

        /// <summary>
        /// Gets or sets a list of supported SAML attributes.
        /// </summary>
        public IList<Attribute> Attributes
        {
            get
            {
                return attributes;
            }
            set
            {
                attributes = value;
            }
        }

        /// <summary>
        /// Gets or sets a list of supported attribute service endpoints.
        /// </summary>
        public IList<AttributeService> AttributeServices
        {
            get
            {
                return attributeServices;
            }
            set
            {
                attributeServices = value;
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
        /// Returns a Boolean value that indicates whether the XML element is a valid attribute authority descriptor.
        /// </summary>
        /// <param name="xmlElement">An XML element to validate.</param>
        /// <returns>Boolean value that indicates whether the XML element is a valid attribute authority descriptor.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AttributeAuthorityDescriptor") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        /// <summary>
        /// Gets an attribute authority descriptor as an XML element that is part of a specified parent XML document.
        /// </summary>
        /// <param name="xmlDocument">The parent XML document.</param>
        /// <returns>An attribute authority descriptor element as a part of th eparent XML documeent.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "AttributeAuthorityDescriptor", "urn:oasis:names:tc:SAML:2.0:metadata");
            // UpdateXml runs first so the base role content precedes these children. The loops
            // then follow the schema order: AttributeService, AssertionIDRequestService,
            // NameIDFormat, AttributeProfile, Attribute.
            UpdateXml(xmlElement);

            // Every list is enumerated here, so none of the list properties may be set to null
            // before calling GetXml.
            foreach (AttributeService attributeService in attributeServices)
            {
                xmlElement.AppendChild(attributeService.GetXml(xmlDocument));
            }

            foreach (AssertionIdRequestService assertionIdRequestService in assertionIdRequestServices)
            {
                xmlElement.AppendChild(assertionIdRequestService.GetXml(xmlDocument));
            }

            foreach (NameIdFormat nameIdentifierFormat in nameIdFormats)
            {
                xmlElement.AppendChild(nameIdentifierFormat.GetXml(xmlDocument));
            }

            foreach (AttributeProfile attributeProfile in attributeProfiles)
            {
                xmlElement.AppendChild(attributeProfile.GetXml(xmlDocument));
            }

            foreach (Attribute attribute in attributes)
            {
                xmlElement.AppendChild(attribute.GetXml(xmlDocument));
            }

            return xmlElement;
        }
    }
}
