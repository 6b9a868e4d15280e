using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <summary>
    /// A group of SAML entities that share a common group.
    /// </summary>
    public class AffiliationDescriptor : SignableMetadataSaml2Object
    {
        private IList<EntityIdType> members = new List<EntityIdType>();
        private string affiliationOwnerId;
        private Duration cacheDuration;
        private Extensions extensions;
        private string id;
        private IList<KeyDescriptor> keyDescriptors = new List<KeyDescriptor>();
        private DateTime validUntil;

        /// <summary>
        /// Initializes a new instance of the AffiliationDescriptor class.
        /// </summary>
        public AffiliationDescriptor()
            : base(null)
        {
            // DateTime.MaxValue stands for "no expiry". GetXml omits validUntil when it holds this
            // value, so an absent attribute round-trips as absent.
            validUntil = DateTime.MaxValue;
            // A new descriptor gets a fresh ID from SamlSettings.IdentifierGenerator. The XML
            // constructor takes the ID from the element instead.
            id = SamlSettings.IdentifierGenerator.Generate();
        }

        /// <summary>
        /// Initializes a new instance of the AffiliationDescriptor class.
        /// </summary>
        /// <param name="xmlElement">An XML element representing an affiliation descriptor.</param>
        public AffiliationDescriptor(XmlElement xmlElement)
            : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAffiliationDescriptor);
            }

            affiliationOwnerId = xmlElement.GetAttributeValue("affiliationOwnerID");
            id = xmlElement.GetAttributeValue("ID");
            // A missing validUntil falls back to the same MaxValue sentinel that GetXml treats as
            // absent.
            validUntil = xmlElement.GetDateTimeAttrib("validUntil", DateTime.MaxValue);
            // When the attribute is missing, cacheDuration stays null, and GetXml then omits it.
            if (xmlElement.HasAttribute("cacheDuration"))
            {
                cacheDuration = new Duration(xmlElement.GetAttribute("cacheDuration").Trim());
            }

            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (!(childNode is XmlElement))
                {
                    continue;
                }

                XmlElement xmlChildElement = (XmlElement)childNode;
                // The signature test must come before the namespace filter below. A ds:Signature
                // element is in the XML Signature namespace and would otherwise be skipped.
                if (SignableSamlObject.IsSignatureElement(xmlChildElement))
                {
                    // If several signatures are present, only the last one is kept.
                    SignatureXmlElement = xmlChildElement;
                    continue;
                }

                // Children in any other namespace are ignored.
                if (!xmlChildElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"))
                {
                    continue;
                }

                if (Extensions.IsValid(xmlChildElement))
                {
                    // Only one Extensions element is kept, and a later one replaces an earlier
                    // one.
                    extensions = new Extensions(xmlChildElement);
                }
                else if (xmlChildElement.LocalName.Equals("AffiliateMember"))
                {
                    members.Add(new EntityIdType(xmlChildElement.InnerText.Trim()));
                }
                else if (KeyDescriptor.IsValid(xmlChildElement))
                {
                    keyDescriptors.Add(new KeyDescriptor(xmlChildElement));
                }
            }
        }

        /// <summary>
        /// Gets or sets a list of entities that belongs to a group.
        /// </summary>
        public IList<EntityIdType> Members
        {
            get
            {
                return members;
            }
            set
            {
                members = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the entity that owns the entities group.
        /// </summary>
        public string OwnerId
        {
            get
            {
                return affiliationOwnerId;
            }
            set
            {
                affiliationOwnerId = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum length of cached metadata.
        /// </summary>
        public Duration CacheDuration
        {
            get
            {
                return cacheDuration;
            }
            set
            {
                cacheDuration = value;
            }
        }

        /// <summary>
        /// Gets or sets entities group extensions.
        /// </summary>
        public Extensions Extensions
        {
            get
            {
                return extensions;
            }
            set
            {
                extensions = value;
            }
        }

        /// <summary>
        /// Gets or sets the entities group identifier.
        /// </summary>
        public override string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// Gets or sets the list of key descriptors associated with the entity's group affiliation.
        /// </summary>
        public IList<KeyDescriptor> KeyDescriptors
        {
            get
            {
                return keyDescriptors;
            }
            set
            {
                keyDescriptors = value;
            }
        }

        /// <summary>
        /// Gets or sets the cached metadata expiration date and time.
        /// </summary>
        public DateTime ValidUntil
        {
            get
            {
                return validUntil;
            }
            set
            {
                validUntil = value;
            }
        }

        /// <summary>
        /// Creates a signed-xml object which is used to sign the descriptor.
        /// </summary>
        /// <returns>A signed-xml object.</returns>
        protected override PrefixSignedXml CreateSignedXml()
        {
            // Signing needs an owning document. If none exists yet, the descriptor is serialized
            // first and the signature is built over that new document.
            if (OwnerDocument == null)
            {
                XmlElement xmlElement = GetXml();
                OwnerDocument = xmlElement.OwnerDocument;
            }

            return new SamlSignedXml(OwnerDocument);
        }

        /// <summary>
        /// Returns a Boolean value that indicates whether the XML element is a valid affiliation descriptor.
        /// </summary>
        /// <param name="xmlElement">An XML element to validate.</param>
        /// <returns>Boolean value that indicates whether the XML element is a valid affiliation descriptor.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AffiliationDescriptor") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        /// <summary>
        /// Gets an affiliation descriptor as an XML element that is part of a specified parent XML document.
        /// </summary>
        /// <param name="xmlDocument">The parent XML document.</param>
        /// <returns>An affiliation descriptor element as a part of th eparent XML documeent.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "AffiliationDescriptor", "urn:oasis:names:tc:SAML:2.0:metadata");

            if (!string.IsNullOrEmpty(affiliationOwnerId))
            {
                xmlElement.SetAttribute("affiliationOwnerID", affiliationOwnerId);
            }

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

            // Children are appended in the schema order: Signature, Extensions, AffiliateMember,
            // then KeyDescriptor. Reordering these blocks produces output that does not follow
            // that sequence.
            if (SignatureElement != null)
            {
                // The stored signature may belong to another document, so it is deep-imported
                // before being appended.
                xmlElement.AppendChild(xmlDocument.ImportNode(SignatureElement, true));
            }

            if (extensions != null)
            {
                xmlElement.AppendChild(extensions.GetXml(xmlDocument));
            }

            foreach (EntityIdType member in members)
            {
                XmlElement xmlChildElement = xmlElement.OwnerDocument.CreateElement("md", "AffiliateMember", "urn:oasis:names:tc:SAML:2.0:metadata");
                xmlChildElement.AppendChild(xmlElement.OwnerDocument.CreateTextNode(member.ToString()));
                xmlElement.AppendChild(xmlChildElement);
            }

            foreach (KeyDescriptor keyDescriptor in keyDescriptors)
            {
                xmlElement.AppendChild(keyDescriptor.GetXml(xmlDocument));
            }

            return xmlElement;
        }
    }
}
