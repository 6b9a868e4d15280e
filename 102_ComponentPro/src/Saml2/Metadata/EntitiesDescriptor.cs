/*
 * Reads, writes and searches a SAML 2.0 metadata EntitiesDescriptor. This is a signable group that
 * holds entity descriptors and, recursively, nested groups of the same type. The XML constructor
 * parses the ID, validUntil, cacheDuration and Name attributes and sorts child elements, recursing
 * into nested groups. GetXml writes the tree back with the same recursion. GetEntityDescriptor
 * walks the tree to find an entity by its ID. Throughout, a ValidUntil of DateTime.MaxValue means
 * no expiry.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    public class EntitiesDescriptor:SignableMetadataSaml2Object,ITimeBoundSamlObject,ICacheableSamlObject
    {

        private Duration _cacheDuration;
        private IList<EntitiesDescriptor> _entitiesDescriptors=new List<EntitiesDescriptor>();
        private IList<EntityDescriptor> _entityDescriptors=new List<EntityDescriptor>();
        private Extensions _extensions;
        private string _id;
        private string _name;
        private DateTime _validUntil;
        
        /// <summary>
        /// A new group gets a generated ID and no expiry, so validUntil is left out of its XML.
        /// </summary>
        public EntitiesDescriptor():base(null){
            _validUntil = DateTime.MaxValue;

            _id = SamlSettings.IdentifierGenerator.Generate();
        }

        public EntitiesDescriptor (XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new Saml.SamlException(Saml.SamlExceptionStatus.XmlIsNotAnEntitiesDescriptor);
            }

            _id = XmlElementHelper.GetAttributeText(xmlElement, "ID");

            // A missing validUntil becomes DateTime.MaxValue, so GetXml leaves the attribute out
            // again.
            _validUntil = XmlElementHelper.GetAttributeDateTime(xmlElement, "validUntil", DateTime.MaxValue);

            if (xmlElement.HasAttribute("cacheDuration"))
            {
                // If the trimmed value is empty, or does not start with P (optionally after a
                // minus sign), the Duration constructor throws ArgumentException.
                _cacheDuration = new Duration(xmlElement.GetAttribute("cacheDuration").Trim());
            }

            _name = XmlElementHelper.GetAttributeText(xmlElement, "Name");
            
            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement xmlChildElement = (XmlElement)xmlNode;
                    // The signature element is kept as a reference to the parsed node so that
                    // GetXml can import it later. Checks run in this order, and the first match
                    // decides how each child is treated.
                    if (SignableSamlObject.IsSignature(xmlChildElement))
                    {
                        SignatureElement = xmlChildElement;
                    }
                    else if (Extensions.IsValid(xmlChildElement))
                    {
                        _extensions = new Extensions(xmlChildElement);
                    }
                    else if (IsValid(xmlChildElement))
                    {
                        _entitiesDescriptors.Add(new EntitiesDescriptor(xmlChildElement));
                    }
                    else if (EntityDescriptor.IsValid(xmlChildElement))
                    {
                        _entityDescriptors.Add(new EntityDescriptor(xmlChildElement));
                    }
                }
            }
        }

        /// <summary>
        /// Without a document, the full XML is built once through GetXml and its owner document is
        /// kept for signing. Once DocumentInternal is set it is reused, so later field changes are
        /// not rebuilt into it here.
        /// </summary>
        protected override PrefixSignedXml CreateSignedXml()
        {
            if (base.DocumentInternal == null)
            {
                XmlElement xmlElement = GetXml();
                base.DocumentInternal = xmlElement.OwnerDocument;
            }
            return new Saml2PrefixSignedXml(DocumentInternal);
        }

        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("EntitiesDescriptor") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        /// <summary>
        /// Optional attributes are written only when set, with MaxValue treated as unset. Children
        /// follow in fixed order: signature, extensions, nested groups, then entity descriptors.
        /// </summary>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "EntitiesDescriptor", "urn:oasis:names:tc:SAML:2.0:metadata");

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

            if (!string.IsNullOrEmpty(_name))
            {
                xmlElement.SetAttribute("Name",_name);
            }
                
            if (SignatureElement != null)
            {
                // ImportNode with deep set to true copies the whole signature subtree into the
                // target document and leaves the stored element where it was.
                xmlElement.AppendChild(xmlDocument.ImportNode(SignatureElement, true));
            }

            if (_extensions != null)
            {
                xmlElement.AppendChild(_extensions.GetXml(xmlDocument));
            }

            foreach (EntitiesDescriptor entitiesDescriptor in _entitiesDescriptors)
            {
                xmlElement.AppendChild(entitiesDescriptor.GetXml(xmlDocument));
            }

            foreach (EntityDescriptor entityDescriptor in _entityDescriptors)
            {
                xmlElement.AppendChild(entityDescriptor.GetXml(xmlDocument));
            }

            return xmlElement;
        }

        #region ITimeBoundSamlObject Members

        /// <summary>
        /// Compares local DateTime.Now against ValidUntil. With the default MaxValue it returns
        /// true.
        /// </summary>
        public bool IsTimeValid()
        {
            return DateTime.Now<_validUntil;
        }

        #endregion

        #region Property

        public Duration CacheDuration
        {
            get { return _cacheDuration; }
            set { _cacheDuration = value; }
        }

        public IList<EntitiesDescriptor> EntitiesDescriptors
        {
            get { return _entitiesDescriptors; }
            set { _entitiesDescriptors = value; }
        }

        public IList<EntityDescriptor> EntityDescriptors
        {
            get { return _entityDescriptors; }
            set { _entityDescriptors = value; }
        }

        /// <summary>
        /// Searches depth first. Direct entity descriptors are checked before any nested group, and
        /// nested groups are searched in list order. The first match wins and null means not found.
        /// For example, if this group holds entity "x" directly and a nested group also holds "x",
        /// the direct one is returned. The match is an exact, case-sensitive string comparison
        /// against EntityId.Uri.
        /// </summary>
        public EntityDescriptor GetEntityDescriptor(string entityId)
        {
            foreach (EntityDescriptor entityDescriptor in _entityDescriptors)
            {
                if (entityId == entityDescriptor.EntityId.Uri)
                {
                    return entityDescriptor;
                }
            }

            foreach (EntitiesDescriptor entitiesDescriptor in _entitiesDescriptors)
            {
                EntityDescriptor entityDescriptor = entitiesDescriptor.GetEntityDescriptor(entityId);
                if (entityDescriptor != null)
                {
                    return entityDescriptor;
                }
            }
            
            return null;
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

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public DateTime ValidUntil
        {
            get { return _validUntil; }
            set { _validUntil = value; }
        }

        #endregion
    }
}
