using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <summary>
    /// Details of service provider attribute requirements (e.g., the attributes required by a particular application or policy).
    /// </summary>
    public class AttributeConsumingService : SamlObject
    {
        /// <summary>
        /// The index stays 0 when the element has no index attribute.
        /// </summary>
        private int index;
        private bool isDefault;
        private IList<RequestedAttribute> requestedAttributes = new List<RequestedAttribute>();
        private IList<ServiceDescription> serviceDescriptions = new List<ServiceDescription>();
        private IList<ServiceName> serviceNames = new List<ServiceName>();

        /// <summary>
        /// Initializes a new instance of the AttributeConsumingService class.
        /// </summary>
        public AttributeConsumingService()
            : base(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the AttributeConsumingService class.
        /// </summary>
        /// <param name="xmlElement">An XML element representing an attribute consuming service.</param>
        public AttributeConsumingService(XmlElement xmlElement)
            : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAttributeConsumingService);
            }

            // An absent index leaves 0. A present index is trimmed, so " 2 " parses as 2. Any
            // value that does not parse as an int, such as "two" or "4294967296", throws.
            if (xmlElement.HasAttribute("index") && !int.TryParse(xmlElement.GetAttribute("index").Trim(), out index))
            {
                throw new SamlException(SamlExceptionStatus.FailedToConvertIndexToInteger);
            }

            isDefault = xmlElement.GetBooleanAttribute("isDefault");
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (!(childNode is XmlElement))
                {
                    continue;
                }

                XmlElement xmlChildElement = (XmlElement)childNode;
                // Children outside the metadata namespace are ignored.
                if (!xmlChildElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"))
                {
                    continue;
                }

                // ServiceName and ServiceDescription are matched by local name only, while
                // RequestedAttribute uses its own IsValid check. Anything else is skipped.
                if (xmlChildElement.LocalName.Equals("ServiceName"))
                {
                    serviceNames.Add(new ServiceName(xmlChildElement));
                }
                else if (xmlChildElement.LocalName.Equals("ServiceDescription"))
                {
                    serviceDescriptions.Add(new ServiceDescription(xmlChildElement));
                }
                else if (RequestedAttribute.IsValid(xmlChildElement))
                {
                    requestedAttributes.Add(new RequestedAttribute(xmlChildElement));
                }
            }
        }

        /// <summary>
        /// Gets or sets an integer value that specifies a unique identifier.
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the service is the default.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return isDefault;
            }
            set
            {
                isDefault = value;
            }
        }

        /// <summary>
        /// Gets or sets a list of requested attributes.
        /// </summary>
        public IList<RequestedAttribute> RequestedAttributes
        {
            get
            {
                return requestedAttributes;
            }
            set
            {
                requestedAttributes = value;
            }
        }

        /// <summary>
        /// Gets or sets a list of service descriptions.
        /// </summary>
        public IList<ServiceDescription> ServiceDescriptions
        {
            get
            {
                return serviceDescriptions;
            }
            set
            {
                serviceDescriptions = value;
            }
        }

        /// <summary>
        /// Gets or sets a list of service names.
        /// </summary>
        public IList<ServiceName> ServiceNames
        {
            get
            {
                return serviceNames;
            }
            set
            {
                serviceNames = value;
            }
        }

        /// <summary>
        /// Returns a Boolean value that indicates whether the XML element is a valid attribute consuming service.
        /// </summary>
        /// <param name="xmlElement">An XML element to validate.</param>
        /// <returns>Boolean value that indicates whether the XML element is a valid attribute consuming service.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AttributeConsumingService") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        /// <summary>
        /// Gets an attribute consuming service as an XML element that is part of a specified parent XML document.
        /// </summary>
        /// <param name="xmlDocument">The parent XML document.</param>
        /// <returns>An attribute consuming service element as a part of th eparent XML documeent.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "AttributeConsumingService", "urn:oasis:names:tc:SAML:2.0:metadata");
            // Index and isDefault are always written, even at their defaults. An element read
            // without an index is written back with index="0".
            xmlElement.SetAttribute("index", index.ToString());
            // The value is written as lowercase "true" or "false", as xs:boolean requires.
            // bool.ToString would produce "True".
            xmlElement.SetAttribute("isDefault", isDefault ? "true" : "false");

            // The order ServiceName, ServiceDescription, RequestedAttribute follows the schema
            // sequence and must be kept.
            foreach (ServiceName serviceName in serviceNames)
            {
                xmlElement.AppendChild(serviceName.GetXml(xmlDocument));
            }

            foreach (ServiceDescription serviceDescription in serviceDescriptions)
            {
                xmlElement.AppendChild(serviceDescription.GetXml(xmlDocument));
            }

            foreach (RequestedAttribute requestedAttribute in requestedAttributes)
            {
                xmlElement.AppendChild(requestedAttribute.GetXml(xmlDocument));
            }

            return xmlElement;
        }
    }
}
