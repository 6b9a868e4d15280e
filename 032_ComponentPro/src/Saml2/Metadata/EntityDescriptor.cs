using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
	// Summary:
	//     Represents the SAML 2.0 metadata EntityDescriptor element.
	//
	// Remarks:
	//     The SAML 2.0 metadata EntityDescriptor element is defined in OASIS SAML 2.0 metadata
	//     specification.
	public class EntityDescriptor : SignableMetadataSaml2Object
	{
		private AffiliationDescriptor _affiliationDescriptor;

		private Duration _cacheDuration;

		private EntityIdType _entityId;

		private Extensions _extensions;

		private string _id;

		private Organization _organization;

		private DateTime _validUntil;

		private IList<AdditionalMetadataLocation> _additionalMetadataLocations = new List<AdditionalMetadataLocation>();

		private IList<AttributeAuthorityDescriptor> _attributeAuthorityDescriptors = new List<AttributeAuthorityDescriptor>();

		private IList<AuthnAuthorityDescriptor> _authnAuthorityDescriptors = new List<AuthnAuthorityDescriptor>();

		private IList<ContactPerson> _contactPeople = new List<ContactPerson>();

		private IList<IdpSsoDescriptor> _idpSsoDescriptors = new List<IdpSsoDescriptor>();

		private IList<PdpDescriptor> _pdpDescriptors = new List<PdpDescriptor>();

		private IList<RoleDescriptor> _roleDescriptors = new List<RoleDescriptor>();

		private IList<SpSsoDescriptor> _spSsoDescriptors = new List<SpSsoDescriptor>();

		public EntityDescriptor()
			: base((XmlElement)null)
		{
			// MaxValue marks validUntil as not set, and GetXml leaves it out in that case.
			_validUntil = DateTime.MaxValue;
			// A fresh ID is generated so that a newly built descriptor can be signed by its ID.
			_id = SamlSettings.IdentifierGenerator.Generate();
		}

		// Summary:
		//     Create a signed XML object and return it.
		//
		// Returns:
		//     A signed XML object prefixed "ds" for signature or signature related elements
		//     and "md" for SAML 2.0 metadata elements.
		//
		// Remarks:
		//     The class is used to construct an SAML 2.0 metadata entity descriptor element
		//     and will be written into to a file or database. Because SAML 2.0 metadata schema
		//     requires prefix of "md", we need to use this method to create signed XML object
		//     so that its prefix can be "md", the same as SAML 2.0 metadata schema.
		protected override PrefixSignedXml CreateSignedXml()
		{
			// The XML is built once and the owner document is cached, so signing and later output
			// share the same document.
			if (OwnerDocument == null)
			{
				XmlElement xml = GetXml();
				OwnerDocument = xml.OwnerDocument;
			}
			// This uses the same signed-XML type as EntitiesDescriptor, so both kinds of
			// descriptor sign with the "md" and "ds" prefixes.
			return new EntitiesDescriptorSignedXml(OwnerDocument);
		}

		// Summary:
		//     Constructor of EntityDescriptor class with an XML element.
		//
		// Parameters:
		//   xmlElement:
		//     The XML element that contains the SAML 2.0 metadata EntityDescriptor element.
		//
		// Remarks:
		//     The SAML 2.0 metadata EntityDescriptor element is defined in OASIS SAML 2.0
		//     metadata specification.
		public EntityDescriptor(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnEntityDescriptor);
			}
			if (xmlElement.HasAttribute("entityID"))
			{
				// The entity ID is trimmed, and EntityIdType rejects values longer than 1024
				// characters.
				_entityId = new EntityIdType(xmlElement.GetAttribute("entityID").Trim());
			}
			_validUntil = xmlElement.GetDateTimeAttrib("validUntil", DateTime.MaxValue);
			if (xmlElement.HasAttribute("cacheDuration"))
			{
				_cacheDuration = new Duration(xmlElement.GetAttribute("cacheDuration").Trim());
			}
			_id = xmlElement.GetAttrib("ID");
			foreach (XmlNode childNode in xmlElement.ChildNodes)
			{
				if (!(childNode is XmlElement))
				{
					continue;
				}
				XmlElement xmlElement2 = (XmlElement)childNode;
				// The signature is tested first and kept as the raw element, so it can be
				// re-emitted unchanged.
				if (SignableSamlObject.IsSignatureElement(xmlElement2))
				{
					SignatureXmlElement = xmlElement2;
				}
				else if (Extensions.IsValid(xmlElement2))
				{
					_extensions = new Extensions(xmlElement2);
				}
				else if (RoleDescriptor.IsValid(xmlElement2))
				{
					// Generic RoleDescriptor is tested before the specific descriptor types.
					// Reordering these tests changes which list a matching element lands in.
					_roleDescriptors.Add(new RoleDescriptor(xmlElement2));
				}
				else if (IdpSsoDescriptor.IsValid(xmlElement2))
				{
					_idpSsoDescriptors.Add(new IdpSsoDescriptor(xmlElement2));
				}
				else if (SpSsoDescriptor.IsValid(xmlElement2))
				{
					_spSsoDescriptors.Add(new SpSsoDescriptor(xmlElement2));
				}
				else if (AuthnAuthorityDescriptor.IsValid(xmlElement2))
				{
					_authnAuthorityDescriptors.Add(new AuthnAuthorityDescriptor(xmlElement2));
				}
				else if (AttributeAuthorityDescriptor.IsValid(xmlElement2))
				{
					_attributeAuthorityDescriptors.Add(new AttributeAuthorityDescriptor(xmlElement2));
				}
				else if (PdpDescriptor.IsValid(xmlElement2))
				{
					_pdpDescriptors.Add(new PdpDescriptor(xmlElement2));
				}
				else if (AffiliationDescriptor.IsValid(xmlElement2))
				{
					// Affiliation and organization elements are single-valued, so a later
					// duplicate replaces an earlier one.
					_affiliationDescriptor = new AffiliationDescriptor(xmlElement2);
				}
				else if (Organization.IsValid(xmlElement2))
				{
					_organization = new Organization(xmlElement2);
				}
				else if (ContactPerson.IsValid(xmlElement2))
				{
					_contactPeople.Add(new ContactPerson(xmlElement2));
				}
				else if (AdditionalMetadataLocation.IsValid(xmlElement2))
				{
					// Child elements that match none of the tests are dropped and are not written
					// back out.
					_additionalMetadataLocations.Add(new AdditionalMetadataLocation(xmlElement2));
				}
			}
		}

		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("EntityDescriptor") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
		}

		
		// Summary:
		//     XML representation of the EntityDescriptor.
		//
		// Parameters:
		//   xmlDocument:
		//     The XML document that will own the XML element returned.
		//
		// Returns:
		//     The XML presentation of the security token.
		//
		// See Also:
		//   ComponentPro.Saml.SamlObject.WriteXml(System.Xml.XmlDocument)
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			// The order of the children written below follows the schema sequence. Extensions,
			// then the role descriptors, then the affiliation descriptor, then the organization,
			// then contact people, then additional metadata locations. Changing this order breaks
			// schema validation.
			XmlElement node = xmlDocument.CreateElement("md", "EntityDescriptor", "urn:oasis:names:tc:SAML:2.0:metadata");
			if (_entityId != null)
			{
				node.SetAttribute("entityID", _entityId.ToString());
			}
			// validUntil is left out while it holds the MaxValue sentinel.
			if (_validUntil != DateTime.MaxValue)
			{
				node.SetAttribute("validUntil", SamlUtil.ToDateTimeString(_validUntil));
			}
			if (_cacheDuration != null)
			{
				node.SetAttribute("cacheDuration", _cacheDuration.ToString());
			}
			if (!string.IsNullOrEmpty(_id))
			{
				node.SetAttribute("ID", _id);
			}
			// The signature is written before Extensions, as the schema requires.
			if (base.SignatureElement != null)
			{
				node.AppendChild(xmlDocument.ImportNode(base.SignatureElement, true));
			}
			if (_extensions != null)
			{
				node.AppendChild(_extensions.GetXml(xmlDocument));
			}
			// The descriptor lists are written grouped by type. Interleaved descriptors in the
			// source come back out regrouped.
			foreach (RoleDescriptor roleDescriptor in _roleDescriptors)
			{
				node.AppendChild(roleDescriptor.GetXml(xmlDocument));
			}
			foreach (IdpSsoDescriptor idpSsoDescriptor in _idpSsoDescriptors)
			{
				node.AppendChild(idpSsoDescriptor.GetXml(xmlDocument));
			}
			foreach (SpSsoDescriptor spSsoDescriptor in _spSsoDescriptors)
			{
				node.AppendChild(spSsoDescriptor.GetXml(xmlDocument));
			}
			foreach (AuthnAuthorityDescriptor authnAuthorityDescriptor in _authnAuthorityDescriptors)
			{
				node.AppendChild(authnAuthorityDescriptor.GetXml(xmlDocument));
			}
			foreach (AttributeAuthorityDescriptor attributeAuthorityDescriptor in _attributeAuthorityDescriptors)
			{
				node.AppendChild(attributeAuthorityDescriptor.GetXml(xmlDocument));
			}
			foreach (PdpDescriptor pdpDescriptor in _pdpDescriptors)
			{
				node.AppendChild(pdpDescriptor.GetXml(xmlDocument));
			}
			if (_affiliationDescriptor != null)
			{
				node.AppendChild(_affiliationDescriptor.GetXml(xmlDocument));
			}
			if (_organization != null)
			{
				node.AppendChild(_organization.GetXml(xmlDocument));
			}
			foreach (ContactPerson contactPerson in _contactPeople)
			{
				node.AppendChild(contactPerson.GetXml(xmlDocument));
			}
			foreach (AdditionalMetadataLocation additionalMetadataLocation in _additionalMetadataLocations)
			{
				node.AppendChild(additionalMetadataLocation.GetXml(xmlDocument));
			}
			return node;
		}

		public IList<AdditionalMetadataLocation> AdditionalMetadataLocations
		{
			// Summary:
			//     Gets or sets the list of additional metadata locations.
			//
			// Remarks:
			//     This maps to the AdditionalMetadataLocation elements of the entity descriptor
			//     element of SAML 2.0 metadata specification.
			get
			{
				return _additionalMetadataLocations;
			}
			set
			{
				_additionalMetadataLocations = value;
			}
		}

		
		// Summary:
		//     Gets or sets the affiliation descriptor of the entity descriptor element.
		//
		// Remarks:
		//     This maps to the AffiliationDescriptor element of entity descriptor element
		//     of SAML 2.0 metadata specification.
		public AffiliationDescriptor AffiliationDescriptor
		{
			get
			{
				return _affiliationDescriptor;
			}
			set
			{
				_affiliationDescriptor = value;
			}
		}

		// Summary:
		//     Gets the list of attribute authority descriptor of the entity descriptor element.
		//
		// Remarks:
		//     This maps to the AttributeAuthorityDescriptor elements of the entity descriptor
		//     element of SAML 2.0 metadata specification.
		public IList<AttributeAuthorityDescriptor> AttributeAuthorityDescriptors
		{
			get
			{
				return _attributeAuthorityDescriptors;
			}
			set
			{
				_attributeAuthorityDescriptors = value;
			}
		}

		// Summary:
		//     Gets the list of authentication authority descriptor of the entity descriptor
		//     element.
		//
		// Remarks:
		//     This maps to the AuthnAuthorityDescriptor elements of the entity descriptor
		//     element of SAML 2.0 metadata specification.
		public IList<AuthnAuthorityDescriptor> AuthnAuthorityDescriptors
		{
			get
			{
				return _authnAuthorityDescriptors;
			}
			set
			{
				_authnAuthorityDescriptors = value;
			}
		}

		// Summary:
		//     Gets or sets the notion's cache duration.
		//
		// Remarks:
		//     This maps to the "CacheDuration" attribute of entity descriptor element of SAML
		//     2.0 metadata specification.
		public Duration CacheDuration
		{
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
		//     Gets the list of contact people of the entity descriptor element.
		//
		// Remarks:
		//     This maps to the ContactPerson elements of the entity descriptor element of
		//     SAML 2.0 metadata specification.
		public IList<ContactPerson> ContactPeople
		{
			get
			{
				return _contactPeople;
			}
			set
			{
				_contactPeople = value;
			}
		}

		// Summary:
		//     Gets or sets the entity identifier of the entity descriptor element.
		//
		// Remarks:
		//     This maps to the "entityID" attribute of entity descriptor element of SAML 2.0
		//     metadata specification.
		public EntityIdType EntityId
		{
			get
			{
				return _entityId;
			}
			set
			{
				_entityId = value;
			}
		}

		// Summary:
		//     Gets or sets the extentions of entity descriptor element.
		//
		// Remarks:
		//     This maps to the Extensions element of entity descriptor element of SAML 2.0
		//     metadata specification.
		public Extensions Extensions
		{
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
		//     Gets the list of identity provider single sign-on descriptor of the entity
		//     descriptor element.
		//
		// Remarks:
		//     This maps to the IDPSSODescriptor elements of the entity descriptor element
		//     of SAML 2.0 metadata specification.
		public IList<IdpSsoDescriptor> IdpSsoDescriptors
		{
			get
			{
				return _idpSsoDescriptors;
			}
			set
			{
				_idpSsoDescriptors = value;
			}
		}

		// Summary:
		//     Gets or sets the organization the entity descriptor element.
		//
		// Remarks:
		//     This maps to the Organization element of the entity descriptor element of SAML
		//     2.0 metadata specification.
		public Organization Organization
		{
			get
			{
				return _organization;
			}
			set
			{
				_organization = value;
			}
		}

		// Summary:
		//     Gets the list of policy decision point descriptor of the entity descriptor
		//     element.
		//
		// Remarks:
		//     This maps to the PDPDescriptor elements of the entity descriptor element of
		//     SAML 2.0 metadata specification.
		public IList<PdpDescriptor> PdpDescriptors
		{
			get
			{
				return _pdpDescriptors;
			}
			set
			{
				_pdpDescriptors = value;
			}
		}

		// Summary:
		//     Gets the list of role descriptor of the entity descriptor element.
		//
		// Remarks:
		//     This maps to the RoleDescriptor elements of the entity descriptor element of
		//     SAML 2.0 metadata specification.
		public IList<RoleDescriptor> RoleDescriptors
		{
			get
			{
				return _roleDescriptors;
			}
			set
			{
				_roleDescriptors = value;
			}
		}

		// Summary:
		//     Gets the list of service provider single sign-on descriptor of the entity descriptor
		//     element.
		//
		// Remarks:
		//     This maps to the SPSSODescriptor elements of the entity descriptor element
		//     of SAML 2.0 metadata specification.
		public IList<SpSsoDescriptor> SpSsoDescriptors
		{
			get
			{
				return _spSsoDescriptors;
			}
			set
			{
				_spSsoDescriptors = value;
			}
		}

		// Summary:
		//     Gets or sets the "validUntil" setting of the entity descriptor element.
		//
		// Remarks:
		//     This maps to the "validUntil" attribute of entity descriptor element of SAML
		//     2.0 metadata specification.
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
