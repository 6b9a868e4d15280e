/*
 * Reads and writes a SAML 2.0 metadata AttributeAuthorityDescriptor element. The XML constructor
 * lets the RoleDescriptor base parse the shared role attributes and children first. It then checks
 * the element name and sorts the remaining children into five lists. GetXml reverses this: it
 * calls the base UpdateXml and then appends each list in a fixed order. Every list is exposed
 * through a settable property, so a caller can also start from the parameterless constructor, fill
 * the lists in code and serialize the result.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ComponentPro.Saml2.Metadata
{
    public class AttributeAuthorityDescriptor:RoleDescriptor
    {
        private IList<AssertionIdRequestService> _assertionIdRequestServices = new List<AssertionIdRequestService>();
        private IList<AttributeProfile> _attributeProfiles = new List<AttributeProfile>();
        private IList<Attribute> _attributes = new List<Attribute>();
        private IList<AttributeService> _attributeServices = new List<AttributeService>();
        private IList<NameIdFormat> _nameIdFormats = new List<NameIdFormat>();


        /// <summary>
        /// Relies on the parameterless RoleDescriptor constructor, which sets ValidUntil to
        /// DateTime.MaxValue and generates a new ID.
        /// </summary>
        public AttributeAuthorityDescriptor()
        {
            
        }

        /// <summary>
        /// The base constructor runs before the name check. An element that fails IsValid has
        /// therefore already had its shared role data parsed before SamlException is thrown.
        /// </summary>
        public AttributeAuthorityDescriptor(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new Saml.SamlException(Saml.SamlExceptionStatus.XmlIsNotAAttributeAuthorityDescriptor);
            }

            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement xmlChildElement = (XmlElement)xmlNode;
                    // Metadata-namespace children with other local names, such as KeyDescriptor or
                    // Organization, fall through every branch below and are skipped here, because
                    // the base constructor has already read them.
                    if (xmlChildElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"))
                    {
                        if (xmlChildElement.LocalName.Equals("AttributeService"))
                        {
                            _attributeServices.Add(new AttributeService(xmlChildElement));
                        }
                        else if (xmlChildElement.LocalName.Equals("AssertionIDRequestService"))
                        {
                            _assertionIdRequestServices.Add(new AssertionIdRequestService(xmlChildElement));
                        }
                        else if (xmlChildElement.LocalName.Equals("NameIDFormat"))
                        {
                            _nameIdFormats.Add(new NameIdFormat(xmlChildElement));
                        }
                        else if (xmlChildElement.LocalName.Equals("AttributeProfile"))
                        {
                            _attributeProfiles.Add(new AttributeProfile(xmlChildElement));
                        }
                    }
                    else if (Attribute.IsValid(xmlChildElement))
                    {
                        _attributes.Add(new Attribute(xmlChildElement));
                    }
                }
            }
        }

        /// <summary>
        /// Both the local name and the metadata namespace must match. A correctly named element in
        /// any other namespace returns false.
        /// </summary>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AttributeAuthorityDescriptor") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }
                
        /// <summary>
        /// Output order is fixed by category, not by input order. First come the base attributes
        /// and shared children from UpdateXml, then attribute services, assertion ID request
        /// services, name ID formats, attribute profiles and attributes. For example, a parsed
        /// NameIDFormat that came before an AttributeService is written back after it.
        /// </summary>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "AttributeAuthorityDescriptor", "urn:oasis:names:tc:SAML:2.0:metadata");

            UpdateXml(xmlElement);

            foreach(AttributeService attributeService in _attributeServices)
            {
                xmlElement.AppendChild(attributeService.GetXml(xmlDocument));
            }

            foreach (AssertionIdRequestService assertionIdRequestService in _assertionIdRequestServices)
            {
                xmlElement.AppendChild(assertionIdRequestService.GetXml(xmlDocument));
            }

            foreach (NameIdFormat nameIdFormat in _nameIdFormats)
            {
                xmlElement.AppendChild(nameIdFormat.GetXml(xmlDocument));
            }

            foreach (AttributeProfile attributeProfile in _attributeProfiles)
            {
                xmlElement.AppendChild(attributeProfile.GetXml(xmlDocument));
            }

            foreach (Attribute attribute in _attributes)
            {
                xmlElement.AppendChild(attribute.GetXml(xmlDocument));
            }

            return xmlElement;
        }
        #region Property

        /// <summary>
        /// Each setter replaces the whole list rather than copying into it. Assigning null makes
        /// GetXml throw when it iterates that list.
        /// </summary>
        public IList<AssertionIdRequestService> AssertionIdRequestServices
        {
            get { return _assertionIdRequestServices; }
            set { _assertionIdRequestServices = value; }
        }

        public IList<AttributeProfile> AttributeProfiles
        {
            get { return _attributeProfiles; }
            set { _attributeProfiles = value; }
        }

        public IList<Attribute> Attributes
        {
            get { return _attributes; }
            set { _attributes = value; }
        }

        public IList<AttributeService> AttributeServices
        {
            get { return _attributeServices; }
            set { _attributeServices = value; }
        }

        public IList<NameIdFormat> NameIdFormats
        {
            get { return _nameIdFormats; }
            set { _nameIdFormats = value; }
        }

        #endregion
    }
}
