/*
 * Holds what every SAML 2.0 metadata role descriptor shares and serves as the base for specific
 * role types. The shared parts are ID, validUntil, cacheDuration, protocolSupportEnumeration and
 * errorURL, plus a signature, extensions, key descriptors, an organization and contact people. Its
 * XML constructor parses these without checking the element name, leaving that to each subclass.
 * Its virtual UpdateXml writes them onto an element a subclass has created, before the subclass
 * appends its own children. GetXml on this class alone emits a plain md:RoleDescriptor.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    public class RoleDescriptor:SignableMetadataSaml2Object,ITimeBoundSamlObject,ICacheableSamlObject
    {
        private IList<ContactPerson> _contactPeople=new List<ContactPerson>();
        private Duration _cacheDuration;
        private string _errorUrl;
        private Extensions _extensions;
        private string _id;
        private IList<KeyDescriptor> _keyDescriptors=new List<KeyDescriptor>();
        private Organization _organization;
        private string _protocolSupportEnumeration;
        private DateTime _validUntil;

        /// <summary>
        /// If OwnerDocument is not yet set, the XML is built once through GetXml and its document
        /// is kept for signing. Later calls reuse that document without rebuilding it.
        /// </summary>
        protected override PrefixSignedXml CreateSignedXml()
        {
            if (OwnerDocument == null)
            {
                XmlElement xmlElement = GetXml();
                OwnerDocument = xmlElement.OwnerDocument;
            }
            return new Saml2PrefixSignedXml(OwnerDocument);
        }

        /// <summary>
        /// New descriptors get a generated ID and DateTime.MaxValue as "no expiry".
        /// </summary>
        public RoleDescriptor() : base(null)
        {
            _validUntil = DateTime.MaxValue;

            _id = SamlSettings.IdentifierGenerator.Generate();
        }

        /// <summary>
        /// The element name is not checked here, so subclass elements such as
        /// AttributeAuthorityDescriptor pass through. Each subclass constructor checks its own name
        /// afterwards.
        /// </summary>
        public RoleDescriptor(XmlElement xmlElement) : base(xmlElement)
        {
            if (xmlElement.HasAttribute("ID"))
            {
                // A parsed ID is trimmed. If the attribute is absent, _id stays null and UpdateXml
                // omits ID; no identifier is generated in that case, unlike the parameterless
                // constructor.
                _id = xmlElement.GetAttribute("ID").Trim();
            }

            // A missing validUntil becomes DateTime.MaxValue, which UpdateXml treats as unset.
            _validUntil = XmlUtil.GetAttributeDateTime(xmlElement, "validUntil", DateTime.MaxValue);

            if (xmlElement.HasAttribute("cacheDuration"))
            {
                // An empty or non-P value makes the Duration constructor throw, which aborts the
                // whole parse.
                _cacheDuration = new Duration(xmlElement.GetAttribute("cacheDuration").Trim());
            }

            _protocolSupportEnumeration = XmlUtil.GetAttributeText(xmlElement, "protocolSupportEnumeration");

            _errorUrl = XmlUtil.GetAttributeText(xmlElement, "errorURL");

            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement xmlChildElement = (XmlElement)xmlNode;
                    // A later Extensions or Organization element replaces an earlier one, while
                    // every KeyDescriptor and ContactPerson is appended. Children matching none of
                    // these tests are left for the subclass.
                    if (SignableSamlObject.IsSignatureElement(xmlChildElement))
                    {
                        SignatureXmlElement = xmlChildElement;
                    }
                    else if (Extensions.IsValid(xmlChildElement))
                    {
                        _extensions = new Extensions(xmlChildElement);
                    }
                    else if (KeyDescriptor.IsValid(xmlChildElement))
                    {
                        _keyDescriptors.Add(new KeyDescriptor(xmlChildElement));
                    }
                    else if (Organization.IsValid(xmlChildElement))
                    {
                        _organization = new Organization(xmlChildElement);
                    }
                    else if (ContactPerson.IsValid(xmlChildElement))
                    {
                        _contactPeople.Add(new ContactPerson(xmlChildElement));
                    }
                }
            }
        }

        /// <summary>
        /// Matches only the generic RoleDescriptor name in the metadata namespace.
        /// </summary>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("RoleDescriptor") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "RoleDescriptor", "urn:oasis:names:tc:SAML:2.0:metadata");

            UpdateXml(xmlElement);
            
            return xmlElement;
        }

        /// <summary>
        /// The element must belong to a document, since every child is created through its
        /// OwnerDocument. Null or empty strings, a null duration and MaxValue for validUntil are
        /// all omitted. Children come out as signature, extensions, key descriptors, organization
        /// and contact people. The subclasses call this first, so these shared children always
        /// precede their own.
        /// </summary>
        protected virtual void UpdateXml(XmlElement xmlElement)
        {
            if (!string.IsNullOrEmpty(_id))
            {
                xmlElement.SetAttribute("ID", _id);
            }

            if (_validUntil != DateTime.MaxValue)
            {
                xmlElement.SetAttribute("validUntil", SamlUtil.ToDateTimeString(_validUntil));
            }

            if (_cacheDuration != null)
            {
                xmlElement.SetAttribute("cacheDuration", _cacheDuration.ToString());
            }

            if (!string.IsNullOrEmpty(_protocolSupportEnumeration))
            {
                xmlElement.SetAttribute("protocolSupportEnumeration", _protocolSupportEnumeration);
            }

            if (!string.IsNullOrEmpty(_errorUrl))
            {
                xmlElement.SetAttribute("errorURL", _errorUrl);
            }
            
            if (SignatureElement != null)
            {
                // A deep import copies the signature into the target document without moving the
                // stored element.
                xmlElement.AppendChild(xmlElement.OwnerDocument.ImportNode(SignatureElement, true));
            }

            if (_extensions != null)
            {
                xmlElement.AppendChild(_extensions.GetXml(xmlElement.OwnerDocument));
            }

            foreach (KeyDescriptor keyDescriptor in _keyDescriptors)
            {
                xmlElement.AppendChild(keyDescriptor.GetXml(xmlElement.OwnerDocument));
            }

            if (_organization != null)
            {
                xmlElement.AppendChild(_organization.GetXml(xmlElement.OwnerDocument));
            }

            foreach (ContactPerson contactPerson in _contactPeople)
            {
                xmlElement.AppendChild(contactPerson.GetXml(xmlElement.OwnerDocument));
            }
        }
        
        public Duration CacheDuration
        {
            get { return _cacheDuration; }
            set { _cacheDuration = value; }
        }

        /// <summary>
        /// Setters replace the lists; a null KeyDescriptors or ContactPeople list makes UpdateXml
        /// throw.
        /// </summary>
        public IList<ContactPerson> ContactPeople
        {
            get { return _contactPeople; }
            set { _contactPeople = value; }
        }

        public string ErrorUrl
        {
            get { return _errorUrl; }
            set { _errorUrl = value; }
        }

        public Extensions Extensions
        {
            get { return _extensions; }
            set { _extensions = value; }
        }

        public override string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public IList<KeyDescriptor> KeyDescriptors
        {
            get { return _keyDescriptors; }
            set { _keyDescriptors = value; }
        }

        public Organization Organization
        {
            get { return _organization; }
            set { _organization = value; }
        }
        public string ProtocolSupportEnumeration
        {
            get { return _protocolSupportEnumeration; }
            set { _protocolSupportEnumeration = value; }
        }

        public DateTime ValidUntil
        {
            get { return _validUntil; }
            set { _validUntil = value; }
        }

        #region ITimeBoundSamlObject Members

        /// <summary>
        /// Compares local DateTime.Now with ValidUntil. A descriptor with no validUntil, and so
        /// holding MaxValue, reports true.
        /// </summary>
        public bool IsTimeValid(){
            return DateTime.Now<_validUntil;
        }        

        #endregion
    }
}
