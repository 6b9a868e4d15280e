using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
	// Summary:
	//     Represents the SAML 2.0 metadata entities descriptor element.
	//
	// Remarks:
	//     The SAML 2.0 metadata entities descriptor element is defined in OASIS SAML 2.0
	//     metadata specification. The class is used to construct an entities descriptor
	//     element.
	public class EntitiesDescriptor : SignableMetadataSaml2Object, ITimeBoundSamlObject, ICacheableSamlObject
	{
		private Duration _cacheDuration;

		private IList<EntitiesDescriptor> _entitiesDescriptors = new List<EntitiesDescriptor>();

		private IList<EntityDescriptor> _entityDescriptors = new List<EntityDescriptor>();

		private Extensions _extensions;
		
		private string _id;
		
		private string _name;
		
		private DateTime _validUntil;

		// Summary:
		//     Constructor of EntitiesDescriptor class.
		//
		// Remarks:
		//     The SAML 2.0 metadata entities descriptor element is defined in OASIS SAML 2.0
		//     metadata specification. The class is used to construct an entities descriptor
		//     element.
		public EntitiesDescriptor()
			: base((XmlElement)null)
		{
			// DateTime.MaxValue is the "no expiry" sentinel. GetXml leaves validUntil out while it
			// holds this value.
			_validUntil = DateTime.MaxValue;
			// A fresh ID is generated so that a newly built descriptor can be signed by reference
			// to its ID.
			_id = SamlSettings.IdentifierGenerator.Generate();
		}

		// Summary:
		//     Constructor of EntitiesDescriptor class with an XML element.
		//
		// Parameters:
		//   xmlElement:
		//     The XML element that contains an entities descriptor.
		//
		// Exceptions:
		//   ComponentPro.Saml.SamlException:
		//     The XML element does not contain an entities descriptor.
		//
		// Remarks:
		//     The SAML 2.0 metadata entities descriptor element is defined in OASIS SAML 2.0
		//     metadata specification. The constructor is used to construct an EntitiesDescriptor
		//     class with data in an XML element.
		public EntitiesDescriptor(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnEntitiesDescriptor);
			}
			_id = xmlElement.GetAttrib("ID");
			// A missing validUntil becomes MaxValue, the same sentinel used for "not set".
			_validUntil = xmlElement.GetDateTimeAttrib("validUntil", DateTime.MaxValue);
			if (xmlElement.HasAttribute("cacheDuration"))
			{
				// The value is trimmed before parsing. A malformed value makes the whole
				// descriptor fail to load.
				_cacheDuration = new Duration(xmlElement.GetAttribute("cacheDuration").Trim());
			}
			_name = xmlElement.GetAttrib("Name");
			foreach (XmlNode childNode in xmlElement.ChildNodes)
			{
				if (!(childNode is XmlElement))
				{
					continue;
				}
				XmlElement xmlElement2 = (XmlElement)childNode;
				// The signature is checked first and kept as the raw element, so it can be
				// re-emitted unchanged.
				if (SignableSamlObject.IsSignatureElement(xmlElement2))
				{
					SignatureXmlElement = xmlElement2;
				}
				else if (Extensions.IsValid(xmlElement2))
				{
					_extensions = new Extensions(xmlElement2);
				}
				else if (IsValid(xmlElement2))
				{
					// Nested entities descriptors are parsed recursively, so arbitrarily deep
					// nesting is followed.
					_entitiesDescriptors.Add(new EntitiesDescriptor(xmlElement2));
				}
				else if (EntityDescriptor.IsValid(xmlElement2))
				{
					// Any other unrecognised child element is dropped.
					_entityDescriptors.Add(new EntityDescriptor(xmlElement2));
				}
			}
		}

		
		// Summary:
		//     Create a signed XML object and return it.
		//
		// Returns:
		//     A signed XML object prefixed "ds" for signature or signature related elements
		//     and "md" for SAML 2.0 metadata elements.
		//
		// Remarks:
		//     The class is used to construct an SAML 2.0 metadata entities descriptor element
		//     and will be verified by other relying parties. Because SAML 2.0 metadata schema
		//     requires prefix of "md", we need to use this method to create signed XML object
		//     so that its prefix can be "md", the same as SAML 2.0 metadata schema.
		protected override PrefixSignedXml CreateSignedXml()
		{
			// The XML is built once and the document is cached, so signing and later output work
			// on the same document.
			if (OwnerDocument == null)
			{
				XmlElement xml = GetXml();
				OwnerDocument = xml.OwnerDocument;
			}
			return new EntitiesDescriptorSignedXml(OwnerDocument);
		}

		// Summary:
		//     Determines whether the specified XML element is valid to construct a SAML 2.0
		//     metadata entities descriptor.
		//
		// Parameters:
		//   xmlElement:
		//     The XML element that contains the SAML 2.0 metadata entities descriptor element.
		//
		// Returns:
		//     True if the specified XML element is valid to construct a SAML 2.0 metadata
		//     entities descriptor element.
		//
		// Remarks:
		//     The SAML 2.0 metadata entities descriptor element is defined in OASIS SAML 2.0
		//     metadata specification.
		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("EntitiesDescriptor") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
		}

		
		// Summary:
		//     XML representation of the entities descriptor.
		//
		// Parameters:
		//   xmlDocument:
		//     The XML document that will own the XML element returned.
		//
		// Returns:
		//     The XML presentation of the entities descriptor.
		//
		// See Also:
		//   ComponentPro.Saml.SamlObject.WriteXml(System.Xml.XmlDocument)
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement node = xmlDocument.CreateElement("md", "EntitiesDescriptor", "urn:oasis:names:tc:SAML:2.0:metadata");
			if (!string.IsNullOrEmpty(_id))
			{
				node.SetAttribute("ID", _id);
			}
			// validUntil is written only when it differs from the MaxValue sentinel.
			if (_validUntil != DateTime.MaxValue)
			{
				node.SetAttribute("validUntil", SamlUtil.ToDateTimeString(_validUntil));
			}
			if (_cacheDuration != null)
			{
				node.SetAttribute("cacheDuration", _cacheDuration.ToString());
			}
			if (!string.IsNullOrEmpty(_name))
			{
				node.SetAttribute("Name", _name);
			}
			// The signature is written before Extensions, as the schema sequence requires.
			// ImportNode copies it into the target document.
			if (base.SignatureElement != null)
			{
				node.AppendChild(xmlDocument.ImportNode(base.SignatureElement, true));
			}
			if (_extensions != null)
			{
				node.AppendChild(_extensions.GetXml(xmlDocument));
			}
			// All nested entities descriptors are written before all entity descriptors, whatever
			// their order in the source XML.
			foreach (EntitiesDescriptor entitiesDescriptor in _entitiesDescriptors)
			{
				node.AppendChild(entitiesDescriptor.GetXml(xmlDocument));
			}
			foreach (EntityDescriptor entityDescriptor in _entityDescriptors)
			{
				node.AppendChild(entityDescriptor.GetXml(xmlDocument));
			}
			return node;
		}

		// Summary:
		//     Determines whether this SAML notion is time valid.
		//
		// Returns:
		//     True if this SAML notion is time valid.
		//
		// Remarks:
		//     If ValidUnitl is set to the start time, the metadata is always invalid.
		public bool IsTimeValid()
		{
			// The comparison uses local time. A ValidUntil of MaxValue therefore always counts as
			// valid.
			return DateTime.Now < _validUntil;
		}

		public Duration CacheDuration
		{
			// Summary:
			//     Gets or sets the notion's cache duration.
			//
			// Remarks:
			//     If not set, the cache duration is infinite.
			get
			{
				return _cacheDuration;
			}
			set
			{
				_cacheDuration = value;
			}
		}

		// Summary:
		//     Gets the list of entities descriptors of the entities descriptor element.
		//
		// Remarks:
		//     This maps to the entities descriptors contained in the entities descriptor
		//     element of SAML 2.0 metadata specification.
		public IList<EntitiesDescriptor> EntitiesDescriptors
		{
			get
			{
				return _entitiesDescriptors;
			}
			set
			{
				_entitiesDescriptors = value;
			}
		}

		// Summary:
		//     Gets the list of entity descriptors of the entities descriptor element.
		//
		// Remarks:
		//     This maps to the entity descriptors contained in the entities descriptor
		//     element of SAML 2.0 metadata specification.
		public IList<EntityDescriptor> EntityDescriptors
		{
			get
			{
				return _entityDescriptors;
			}
			set
			{
				_entityDescriptors = value;
			}
		}

		
		// Summary:
		//     Gets an entity descriptor in this entities descriptor.
		//
		// Parameters:
		//   entityId:
		//     The entity ID string value of the entity descriptor.
		//
		// Returns:
		//     The entity descriptor object; or null if no entity descriptor found.
		//
		// Remarks:
		//     This method will search all entities descriptors and all entity descriptors
		//     contained in this object.
		public EntityDescriptor GetEntityDescriptor(string entityId)
		{
			// Entity descriptors held directly by this object are searched before nested ones, so
			// a direct match wins over a deeper duplicate.
			foreach (EntityDescriptor entityDescriptor in _entityDescriptors)
			{
				// Entity IDs are matched with ordinal string equality, so no trimming or case
				// folding takes place.
				if (entityId == entityDescriptor.EntityId.Uri)
				{
					return entityDescriptor;
				}
			}
			// Nested descriptors are searched depth-first in list order, and the first match is
			// returned.
			foreach (EntitiesDescriptor entitiesDescriptor in _entitiesDescriptors)
			{
				EntityDescriptor entityDescriptor2 = entitiesDescriptor.GetEntityDescriptor(entityId);
				if (entityDescriptor2 != null)
				{
					return entityDescriptor2;
				}
			}
			return null;
		}

		public Extensions Extensions
		{
			// Summary:
			//     Gets or sets the extentions of entities descriptor element.
			//
			// Remarks:
			//     This maps to the Extensions element of entities descriptor element of SAML
			//     2.0 metadata specification.
			get
			{
				return _extensions;
			}
			set
			{
				_extensions = value;
			}
		}

		public override string Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

		// Summary:
		//     Gets or sets the name of entities descriptor element.
		//
		// Remarks:
		//     This maps to the "Name" attribute of entities descriptor element of SAML 2.0
		//     metadata specification.
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		
		// Summary:
		//     Gets and sets the valid until setting.
		//
		// Remarks:
		//     If ValidUnitl is set to the start time, the metadata is always invalid.
		public DateTime ValidUntil
		{
			get
			{
				return _validUntil;
			}
			set
			{
				_validUntil = value;
			}
		}
	}
}
