using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections;

using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
	/// <summary>
	/// Represents the AffiliationDescriptor element which is an extension of <see cref="SignableMetadataSaml2Object"/>.
	/// </summary>
	public class AffiliationDescriptor : SignableMetadataSaml2Object
	{
		private IList<EntityIdType> _members = new List<EntityIdType>();
		private string _ownerId;
		private Duration _cacheDuration;
		private Extensions _extensions;
		private string _id;
		private IList<KeyDescriptor> _keyDescriptors = new List<KeyDescriptor>();
		private DateTime _validUntil;

		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		public AffiliationDescriptor()
			:base(null)
		{
			_validUntil = DateTime.MaxValue;
			// Every new descriptor gets a generated ID, so one built in code always has an ID
			// attribute unless it is cleared.
			_id = SamlSettings.IdentifierGenerator.Generate();
		}

		/// <summary>
		/// Constructs a new instance with the given xmlElement.
		/// </summary>
		/// <param name="xmlElement">
		/// The <see cref="XmlElement"/> used to instantiate a new AffiliationDescriptor instance.
		/// </param>
		public AffiliationDescriptor(XmlElement xmlElement)
			:base( xmlElement )
		{
			if ( !IsValid( xmlElement ) )
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnAffiliationDescriptor);
			}

			_ownerId = XmlUtil.GetAttributeStringValue(xmlElement, "affiliationOwnerID");
			_id = XmlUtil.GetAttributeStringValue(xmlElement, "ID");
			// A missing validUntil maps to the MaxValue sentinel, which means the attribute is not
			// written back out.
			_validUntil = XmlUtil.GetAttributeDateTimeValue(xmlElement, "validUntil", DateTime.MaxValue);

			if (xmlElement.HasAttribute("cacheDuration"))
			{
				// cacheDuration is parsed only when the attribute is present; otherwise it stays
				// null.
				_cacheDuration = new Duration(xmlElement.GetAttribute("cacheDuration").Trim());
			}

			foreach (XmlNode xmlNode in xmlElement.ChildNodes)
			{
				if (xmlNode is XmlElement)
				{
					XmlElement childXmlElement = (XmlElement)xmlNode;
					// The signature element is kept as it is, so GetXml can copy it back
					// unchanged.
					if (childXmlElement.LocalName == "Signature" && childXmlElement.NamespaceURI == SamlConstants.NamespaceUriXmlSig)
					{
						base._signatureElement = childXmlElement;
					}
					else if (childXmlElement.NamespaceURI.Equals(SamlConstants.NamespaceUriMetadata))
					{
						if (Extensions.IsValid(childXmlElement))
						{
							_extensions = new Extensions(childXmlElement);
						}
						else if (childXmlElement.LocalName.Equals("AffiliateMember"))
						{
							// Each member is built from the trimmed text of its element, in
							// document order.
							_members.Add(new EntityIdType(childXmlElement.InnerText.Trim()));
						}
						else if (KeyDescriptor.IsValid(childXmlElement))
						{
							_keyDescriptors.Add(new KeyDescriptor(childXmlElement));
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates a MetadataSignedXml instance used to sign this AffiliationDescriptor.
		/// </summary>
		/// <returns>
		/// The MetadataSignedXml instance created.
		/// </returns>
		protected override PrefixSignedXml CreateSignedXml()
		{
			if (base.OwnerDocument == null)
			{
				XmlElement xmlElement = GetXml();
				base.OwnerDocument = xmlElement.OwnerDocument;
			}

			// Metadata uses MetadataSignedXml rather than the protocol signing helper.
			return new MetadataSignedXml(base.OwnerDocument);
		}

		/// <summary>
		/// Determines whether an <see cref="XmlElement"/> is a valid <see cref="AffiliationDescriptor"/>.
		/// </summary>
		/// <param name="xmlElement">
		/// The <see cref="XmlElement"/> to evaluate.
		/// </param>
		/// <returns>
		/// <c>true</c> if <paramref name="xmlElement"/> was a valid <see cref="AffiliationDescriptor"/>, otherwise <c>false</c>.
		/// </returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return
				xmlElement.LocalName.Equals("AffiliationDescriptor") &&
				xmlElement.NamespaceURI.Equals(SamlConstants.NamespaceUriMetadata);
		}

		/// <summary>
		/// Creates a new <see cref="XmlElement"/> representaion of this <see cref="AffiliationDescriptor"/>.
		/// </summary>
		/// <param name="xmlDocument">
		/// The <see cref="XmlDocument"/> from which to create the element.
		/// </param>
		/// <returns>
		/// The <see cref="XmlElement"/> representaion of this <see cref="AffiliationDescriptor"/>.
		/// </returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement(SamlConstants.PrefixMetadata, "AffiliationDescriptor", SamlConstants.NamespaceUriMetadata);

			if (!String.IsNullOrEmpty(_ownerId))
				xmlElement.SetAttribute("affiliationOwnerID", _ownerId);

			if (!String.IsNullOrEmpty(_id))
				xmlElement.SetAttribute("ID", _id);

			if (_validUntil != DateTime.MaxValue)
				xmlElement.SetAttribute("validUntil", SamlUtil.ToDateTimeString(_validUntil));
			if (_cacheDuration != null)
				xmlElement.SetAttribute("cacheDuration", _cacheDuration.ToString());

			// Output order is signature, Extensions, members, then key descriptors; the signature
			// is imported into the target document before being appended.
			if (this.SignatureElement != null)
				xmlElement.AppendChild(xmlDocument.ImportNode(this.SignatureElement, true));

			if (_extensions != null)
			{
				xmlElement.AppendChild(_extensions.GetXml(xmlDocument));
			}

			foreach (EntityIdType entityId in _members)
			{
				// Member elements are created through the new element's owner document, which is
				// the xmlDocument passed in.
				XmlElement memberXmlElement = xmlElement.OwnerDocument.CreateElement(SamlConstants.PrefixMetadata, "AffiliateMember", SamlConstants.NamespaceUriMetadata);
				memberXmlElement.AppendChild(xmlElement.OwnerDocument.CreateTextNode(entityId.ToString()));
				xmlElement.AppendChild(memberXmlElement);
			}

			foreach (KeyDescriptor keyDescriptor in _keyDescriptors)
			{
				xmlElement.AppendChild(keyDescriptor.GetXml(xmlDocument));
			}

			return xmlElement;
		}

		/// <summary>
		/// Gets and sets the Affiliate Members.
		/// </summary>
		public IList<EntityIdType> Members
		{
			get { return _members; }
			set { _members = value; }
		}

		/// <summary>
		/// Gets and sets the AffiliationOwnerID attribute.
		/// </summary>
		public string OwnerId
		{
			get { return _ownerId; }
			set { _ownerId = value; }
		}

		/// <summary>
		/// Gets and sets the CacheDuration attribute.
		/// </summary>
		public Duration CacheDuration
		{
			get { return _cacheDuration; }
			set { _cacheDuration = value; }
		}

		/// <summary>
		/// Gets and sets the Extensions child element.
		/// </summary>
		public Extensions Extensions
		{
			get { return _extensions; }
			set { _extensions = value; }
		}

		/// <summary>
		/// Gets and sets the Id attribute of AffiliationDescriptor.
		/// </summary>
		public override string Id
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Gets and sets the KeyDescriptors.
		/// </summary>
		public IList<KeyDescriptor> KeyDescriptors
		{
			get { return this._keyDescriptors; }
			set { this._keyDescriptors = value; }
		}

		/// <summary>
		/// Gets and sets the ValidUntil
		/// </summary>
		public DateTime ValidUntil
		{
			get { return _validUntil; }
			set { _validUntil = value; }
		}
	}
}
