/*
 * Reads and writes a SAML 2.0 metadata AttributeConsumingService element. The element holds an
 * index, a default flag, and lists of service names, service descriptions and requested
 * attributes. The XML constructor checks the element name, parses the two attributes and sorts
 * child elements into the lists. GetXml rebuilds an md:AttributeConsumingService from the same
 * fields and always emits index and isDefault.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    public class AttributeConsumingService:SamlObject
    {
        private int _index;
        private bool _isDefault;

        private IList<RequestedAttribute> _requestedAttributes=new List<RequestedAttribute>();
        private IList<ServiceDescription> _serviceDescriptions=new List<ServiceDescription>();
        private IList<ServiceName> _serviceNames=new List<ServiceName>();

        /// <summary>
        /// Leaves Index at 0 and IsDefault false, and GetXml still writes both attributes.
        /// </summary>
        public AttributeConsumingService():base(null)
        {
        }

        public AttributeConsumingService(XmlElement xmlElement):base(xmlElement){
            
            if (!IsValid(xmlElement))
            {
                throw new Saml.SamlException(Saml.SamlExceptionStatus.XmlIsNotAnAttributeConsumingService);
            }

            // A missing index leaves _index at 0. A present value is trimmed and must parse as an
            // int: " 7 " gives 7, while "abc" or a number beyond the int range throws
            // SamlException.
            if (xmlElement.HasAttribute("index"))
            {
                if (!int.TryParse(xmlElement.GetAttribute("index").Trim(), out _index))
                {
                    throw new Saml.SamlException(Saml.SamlExceptionStatus.FailedToConvertIndexToInteger);
                }
            }
            _isDefault=XmlElementHelper.GetAttributeBoolean(xmlElement,"isDefault");

            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement xmlChildElement = (XmlElement)xmlNode;
                    // Children outside the metadata namespace are skipped entirely.
                    // RequestedAttribute.IsValid is only consulted for metadata-namespace children
                    // that are neither ServiceName nor ServiceDescription.
                    if (xmlChildElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"))
                    {
                        if (xmlChildElement.LocalName.Equals("ServiceName"))
                        {
                            _serviceNames.Add(new ServiceName(xmlChildElement));
                        }
                        else if (xmlChildElement.LocalName.Equals("ServiceDescription"))
                        {
                            _serviceDescriptions.Add(new ServiceDescription(xmlChildElement));
                        }
                        else if (RequestedAttribute.IsValid(xmlChildElement))
                        {
                            _requestedAttributes.Add(new RequestedAttribute(xmlChildElement));
                        }
                    }
                }
            }
        }


        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AttributeConsumingService") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "AttributeConsumingService", "urn:oasis:names:tc:SAML:2.0:metadata");

            // Both attributes are written unconditionally, with isDefault as the literal "true" or
            // "false". An element parsed without index therefore comes back with index="0".
            xmlElement.SetAttribute("index",_index.ToString());
            xmlElement.SetAttribute("isDefault",_isDefault?"true":"false");
            
            // Children are grouped as service names, then descriptions, then requested attributes,
            // whatever their order in the parsed input.
            foreach (ServiceName serviceName in _serviceNames)
            {
                xmlElement.AppendChild(serviceName.GetXml(xmlDocument));
            }

            foreach (ServiceDescription serviceDescription in _serviceDescriptions)
            {
                xmlElement.AppendChild(serviceDescription.GetXml(xmlDocument));
            }

            foreach (RequestedAttribute requestedAttribute in _requestedAttributes)
            {
                xmlElement.AppendChild(requestedAttribute.GetXml(xmlDocument));
            }

            return xmlElement;
        }

        #region Property

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public bool IsDefault
        {
            get { return _isDefault; }
            set { _isDefault = value; }
        }

        /// <summary>
        /// Setters replace the lists, and a null list makes GetXml throw in its loop.
        /// </summary>
        public IList<RequestedAttribute> RequestedAttributes
        {
            get { return _requestedAttributes; }
            set { _requestedAttributes = value; }
        }

        public IList<ServiceDescription> ServiceDescriptions
        {
            get { return _serviceDescriptions; }
            set { _serviceDescriptions = value; }
        }

        public IList<ServiceName> ServiceNames
        {
            get { return _serviceNames; }
            set { _serviceNames = value; }
        }

        #endregion
    }
}
