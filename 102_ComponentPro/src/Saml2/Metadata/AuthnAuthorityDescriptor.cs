/*
 * Reads and writes a SAML 2.0 metadata AuthnAuthorityDescriptor element. The RoleDescriptor base
 * parses and writes the shared role data. This class adds lists of authentication query services,
 * assertion ID request services and name ID formats. GetXml appends those lists after the base
 * UpdateXml output.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ComponentPro.Saml2.Metadata
{
    public class AuthnAuthorityDescriptor:RoleDescriptor
    {
        private IList<AssertionIdRequestService> _assertionIdRequestServices = new List<AssertionIdRequestService>();
        private IList<AuthnQueryService> _authnQueryServices = new List<AuthnQueryService>();
        private IList<NameIdFormat> _nameIdFormats = new List<NameIdFormat>();

        /// <summary>
        /// Inherits the RoleDescriptor defaults: no expiry and a generated ID.
        /// </summary>
        public AuthnAuthorityDescriptor()
        {

        }

        /// <summary>
        /// The base constructor parses first; the name check comes afterwards and throws
        /// SamlException if the element is not an AuthnAuthorityDescriptor in the metadata
        /// namespace.
        /// </summary>
        public AuthnAuthorityDescriptor(XmlElement xmlElement)
            : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new Saml.SamlException(Saml.SamlExceptionStatus.XmlIsNotAnAuthenticatingAuthorityDescriptor);
            }

            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement xmlChildElement = (XmlElement)xmlNode;
                    // Only metadata children named AuthnQueryService, AssertionIDRequestService or
                    // NameIDFormat are collected here. Other children are either already handled
                    // by the base or ignored.
                    if (xmlChildElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"))
                    {
                        if (xmlChildElement.LocalName.Equals("AuthnQueryService"))
                        {
                            _authnQueryServices.Add(new AuthnQueryService(xmlChildElement));
                        }
                        else if (xmlChildElement.LocalName.Equals("AssertionIDRequestService"))
                        {
                            _assertionIdRequestServices.Add(new AssertionIdRequestService(xmlChildElement));
                        }
                        else if (xmlChildElement.LocalName.Equals("NameIDFormat"))
                        {
                            _nameIdFormats.Add(new NameIdFormat(xmlChildElement));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both local name and namespace must match for true.
        /// </summary>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AuthnAuthorityDescriptor") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        /// <summary>
        /// Children are written as the base block first, then query services, assertion ID request
        /// services and name ID formats, in that fixed order regardless of input order.
        /// </summary>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "AuthnAuthorityDescriptor", "urn:oasis:names:tc:SAML:2.0:metadata");

            UpdateXml(xmlElement);

            foreach (AuthnQueryService authnQueryService in _authnQueryServices)
            {
                xmlElement.AppendChild(authnQueryService.GetXml(xmlDocument));
            }

            foreach (AssertionIdRequestService assertionIdRequestService in _assertionIdRequestServices)
            {
                xmlElement.AppendChild(assertionIdRequestService.GetXml(xmlDocument));
            }

            foreach (NameIdFormat nameIdFormat in _nameIdFormats)
            {
                xmlElement.AppendChild(nameIdFormat.GetXml(xmlDocument));
            }

            return xmlElement;
        }

        #region Property

        /// <summary>
        /// Setters swap in the caller's list; a null list makes GetXml throw.
        /// </summary>
        public IList<AssertionIdRequestService> AssertionIdRequestServices
        {
            get { return _assertionIdRequestServices; }
            set { _assertionIdRequestServices = value; }
        }

        public IList<AuthnQueryService> AuthnQueryServices
        {
            get { return _authnQueryServices; }
            set { _authnQueryServices = value; }
        }

        public IList<NameIdFormat> NameIdFormats
        {
            get { return _nameIdFormats; }
            set { _nameIdFormats = value; }
        }

        #endregion
    }
}
