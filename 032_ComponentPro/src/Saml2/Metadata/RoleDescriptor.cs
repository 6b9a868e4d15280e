/*
 * Base for SAML 2 metadata role descriptors. The XmlElement constructor reads the shared
 * attributes ID, validUntil, cacheDuration, protocolSupportEnumeration and errorURL, plus the
 * Signature, Extensions, KeyDescriptor, Organization and ContactPerson children, into fields;
 * UpdateXml writes the same data back in a fixed order. Subclasses run this constructor first and
 * then scan the same children for their own elements. In GetXml they create their own element and
 * call UpdateXml before appending their own children. CreateSignedXml builds and keeps a document
 * from GetXml the first time it is needed, and DateTime.MaxValue in validUntil stands for no
 * expiry and is never written out.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <include path='docs/Library_Doc.xml' xpath='DOC/CLASS[@ID="IC_RoleDescriptor"]/*' />
    public class RoleDescriptor : SignableMetadataSaml2Object, ITimeBoundSamlObject, ICacheableSamlObject
    {
        protected override PrefixSignedXml CreateSignedXml()
        {
            // The document is built once and then reused, so property changes made after that are
            // not in the signed document unless the inherited xmlDocument field is reset.
            if (this.xmlDocument == null)
            {
                XmlElement xmlElement = this.GetXml();
                // The parameterless GetXml from the base supplies the element whose owner document
                // is kept.
                this.xmlDocument = xmlElement.OwnerDocument;
            }
            
            return new MetadataSignedXml(this.xmlDocument);
        }

        private IList<ContactPerson> contactPeople = new List<ContactPerson>();
        private IList<KeyDescriptor> keyDescriptors = new List<KeyDescriptor>();


        /// <summary>
        /// Null unless set or parsed; null omits the cacheDuration attribute.
        /// </summary>
        private Duration cacheDuration;
        private string errorUrl;
        private Extensions extensions;
        private string id;
        private Organization organization;
        private string protocolSupportEnumeration;
        /// <summary>
        /// DateTime.MaxValue means no expiry: it is the default, the fallback for an absent
        /// attribute, and the value for which UpdateXml omits validUntil.
        /// </summary>
        private DateTime validUntil;

        public RoleDescriptor()
            : base(null)
        {
            validUntil = DateTime.MaxValue;
            // A new instance gets a generated ID. A parsed one keeps null when the element has no
            // ID attribute, and UpdateXml then writes none.
            id = SamlSettings.IdentifierGenerator.Generate();
        }

        public RoleDescriptor(XmlElement xmlElement) 
            : base(xmlElement)
        {
            if (xmlElement.HasAttribute("ID"))
            {
                id = xmlElement.GetAttribute("ID").Trim();
            }
            validUntil = XmlValidatorUtil.GetDateTimeAttributeValue(xmlElement, "validUntil", DateTime.MaxValue);
            if (xmlElement.HasAttribute("cacheDuration"))
            {
                cacheDuration = new Duration(xmlElement.GetAttribute("cacheDuration").Trim());
            }
            protocolSupportEnumeration = XmlValidatorUtil.GetAttributeValue(xmlElement, "protocolSupportEnumeration");
            errorUrl = XmlValidatorUtil.GetAttributeValue(xmlElement, "errorURL");
            // Single-valued children replace earlier ones, so of two Organization elements the
            // last wins, while KeyDescriptor and ContactPerson children accumulate in document
            // order. Elements that match none of the checks are left for subclass constructors.
            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                if (node is XmlElement)
                {
                    var childElement = (XmlElement)node;
                    // Signature is tested first, so a signature element is never handed to the
                    // other checks.
                    if (SignableSamlObject.IsSignature(childElement))
                    {
                        this.signature = childElement;
                    }
                    else if (Extensions.IsValid(childElement))
                    {
                        extensions = new Extensions(childElement);
                    }
                    else if (KeyDescriptor.IsValid(childElement))
                    {
                        keyDescriptors.Add(new KeyDescriptor(childElement));
                    }
                    else if (Organization.IsValid(childElement))
                    {
                        organization =  new Organization(childElement);
                    }
                    else if (ContactPerson.IsValid(childElement))
                    {
                        contactPeople.Add(new ContactPerson(childElement));
                    }
                }
            }
        }

        #region IsValid

        public static bool IsValid(XmlElement xmlElement)
        {
            // Matches only an element named RoleDescriptor, not subclass names such as
            // SPSSODescriptor.
            return xmlElement.LocalName.Equals("RoleDescriptor") && xmlElement.NamespaceURI.Equals(SamlNamespaces.SAML2META);
        }
        #endregion

        #region GetXml

        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            // Emits a plain md:RoleDescriptor; subclasses replace this with their own element
            // name.
            XmlElement xmlElement = xmlDocument.CreateElement("md", "RoleDescriptor", SamlNamespaces.SAML2META);
            UpdateXml(xmlElement);
            return xmlElement;
        }

        /// <summary>
        /// Writes attributes first, then children in the order Signature, Extensions,
        /// KeyDescriptors, Organization, ContactPeople, skipping null or empty fields. Overrides
        /// call this first and append their own content after it.
        /// </summary>
        protected virtual void UpdateXml(XmlElement xmlElement)
        {
            if (!string.IsNullOrEmpty(id))
            {
                xmlElement.SetAttribute("ID", id);
            }
            if (validUntil != DateTime.MaxValue)
            {
                xmlElement.SetAttribute("validUntil", SamlUtil.ToDateTimeString(validUntil));
            }
            if (cacheDuration != null)
            {
                xmlElement.SetAttribute("cacheDuration", cacheDuration.ToString());
            }
            if (!string.IsNullOrEmpty(protocolSupportEnumeration))
            {
                xmlElement.SetAttribute("protocolSupportEnumeration", protocolSupportEnumeration);
            }
            if (!string.IsNullOrEmpty(errorUrl))
            {
                xmlElement.SetAttribute("errorURL", errorUrl);
            }
            // Update Signature
            if (signature != null)
            {
                // ImportNode with deep set to true copies the parsed signature into the target
                // document and leaves the stored element untouched.
                xmlElement.AppendChild(xmlElement.OwnerDocument.ImportNode(signature, true));
            }
            // Update Extensions
            if (extensions != null)
            {
                xmlElement.AppendChild(extensions.GetXml(xmlElement.OwnerDocument));
            }
            // Update KeyDescriptor
            foreach (KeyDescriptor keyDescriptor in keyDescriptors)
            {
                xmlElement.AppendChild(keyDescriptor.GetXml(xmlElement.OwnerDocument));
            }
            // Update Organization
            if (organization != null)
            {
                xmlElement.AppendChild(organization.GetXml(xmlElement.OwnerDocument));
            }
            // Update ContactPeople
            foreach (ContactPerson contactPerson in contactPeople)
            {
                xmlElement.AppendChild(contactPerson.GetXml(xmlElement.OwnerDocument));
            }
        }
        #endregion

        #region Properties

        public Duration CacheDuration
        {
            get { return cacheDuration; }
            set { cacheDuration = value; }
        }

        public IList<ContactPerson> ContactPeople
        {
            get { return contactPeople; }
            set { contactPeople = value; }
        }

        /// <summary>
        /// An optional attribute that indicates a URI where faults SHOULD be directed.
        /// </summary>
        /// <value>URI</value>
        public string ErrorUrl
        {
            get { return errorUrl; }
            set { errorUrl = value; }
        }

        public Extensions Extensions
        {
            get { return extensions; }
            set { extensions = value; }
        }

        public override string Id
        {
            get { return id; }
            set { id = value; }
        }

        public IList<KeyDescriptor> KeyDescriptors
        {
            get { return keyDescriptors; }
            set { keyDescriptors = value; }
        }

        public Organization Organization
        {
            get { return organization; }
            set { organization = value; }
        }

        /// <summary>
        /// required attribute that indicates the set of protocol(s) supported by the role element.
        /// </summary>
        /// <value>ProtocolSupportEnumeration</value>
        public string ProtocolSupportEnumeration
        {
            get { return protocolSupportEnumeration; }
            set { protocolSupportEnumeration = value; }
        }

        public DateTime ValidUntil
        {
            get { return validUntil; }
            set { validUntil = value; }
        }
        #endregion

        #region IsTimeValid

        public bool IsTimeValid()
        {
            // True while the current local time is before validUntil; with the MaxValue default it
            // is always true.
            return DateTime.Now < validUntil;
        }
        #endregion
    }
}
