using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
	// Summary:
	//     Represents the SAML 2.0 metadata ContactType element.
	//
	// Remarks:
	//     This class is used to contains common members shared by ContactPerson class and
	//     Organization class. The SAML 2.0 metadata ContactType element is defined in OASIS
	//     SAML 2.0 metadata specification. The class contains the information for a contact
	//     person round a service.
	public abstract class ContactType : SamlObject
	{
		/// <summary>
		/// These are the values the schema allows for the contactType attribute. The Type property
		/// does not check against them.
		/// </summary>
		public const string Administrative = "administrative";
		
		public const string Billing = "billing";
		
		public const string Other = "other";
		
		public const string Support = "support";
		
		public const string Technical = "technical";

		private string _company;
		
		private string _contactType;
		
		private IList<string> _emailAddresses = new List<string>();

		private Extensions _extensions;
		
		private string _givenName;
		
		private string _surname;
		
		private IList<string> _telephoneNumbers = new List<string>();

		// Summary:
		//     Default constructor of ContactType class.
		protected ContactType()
			: base((XmlElement)null)
		{
		}

		// Summary:
		//     Constructor of ContactType class with an XML element.
		//
		// Parameters:
		//   xmlElement:
		//     The XML element that contains the SAML 2.0 metadata ContactType element.
		//
		// Remarks:
		//     This class is used to contains common members shared by ContactPerson class
		//     and Organization class. SAML 2.0 metadata ContactType element is defined in
		//     OASIS SAML 2.0 metadata specification. This class contains the information
		//     for a contact person round a service.
		protected ContactType(XmlElement xmlElement)
			: base(xmlElement)
		{
			// An absent attribute is read into _contactType as-is, and UpdateXml then leaves the
			// attribute out.
			_contactType = xmlElement.GetAttrib("contactType");
			foreach (XmlNode childNode in xmlElement.ChildNodes)
			{
				XmlElement xmlElement2 = childNode as XmlElement;
				if (xmlElement2 != null)
				{
					// Extensions is tested before the namespace filter. It is also in the metadata
					// namespace, so it would pass that filter anyway.
					if (Extensions.IsValid(xmlElement2))
					{
						_extensions = new Extensions(xmlElement2);
					}
					else
					{
						// Child elements from any other namespace are skipped silently and are
						// lost when the XML is rebuilt.
						if (!xmlElement2.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"))
						{
							continue;
						}
						if (xmlElement2.LocalName.Equals("Company"))
						{
							// For the single-valued elements, a later duplicate overwrites an
							// earlier one, so only the last Company, GivenName or SurName is kept.
							_company = xmlElement2.InnerText.Trim();
						}
						else if (xmlElement2.LocalName.Equals("GivenName"))
						{
							_givenName = xmlElement2.InnerText.Trim();
						}
						else if (xmlElement2.LocalName.Equals("SurName"))
						{
							// The element name is matched as "SurName" with a capital N, the same
							// spelling UpdateXml writes.
							_surname = xmlElement2.InnerText.Trim();
						}
						else if (xmlElement2.LocalName.Equals("EmailAddress"))
						{
							// Email addresses and telephone numbers keep every occurrence in
							// document order, duplicates included.
							_emailAddresses.Add(xmlElement2.InnerText.Trim());
						}
						else if (xmlElement2.LocalName.Equals("TelephoneNumber"))
						{
							_telephoneNumbers.Add(xmlElement2.InnerText.Trim());
						}
					}
				}
			}
		}

		// Summary:
		//     Update XML element with the data of ContactType object.
		//
		// Parameters:
		//   xmlElement:
		//     The XML element to be updated.
		protected void UpdateXml(XmlElement xmlElement)
		{
			// A null or empty value leaves the attribute out instead of writing contactType="".
			if (!string.IsNullOrEmpty(_contactType))
			{
				xmlElement.SetAttribute("contactType", _contactType);
			}
			// Extensions must come first, because the schema sequence is Extensions, Company,
			// GivenName, SurName, EmailAddress, TelephoneNumber. Reordering these blocks would
			// produce metadata that fails schema validation.
			if (_extensions != null)
			{
				// The child elements are created in the owner document of xmlElement, so that
				// element must already belong to a document.
				xmlElement.AppendChild(_extensions.GetXml(xmlElement.OwnerDocument));
			}
			// Empty strings are treated like null and produce no element.
			if (!string.IsNullOrEmpty(_company))
			{
				XmlElement xmlElement2 = xmlElement.OwnerDocument.CreateElement("md", "Company", "urn:oasis:names:tc:SAML:2.0:metadata");
				xmlElement2.AppendChild(xmlElement.OwnerDocument.CreateTextNode(_company));
				xmlElement.AppendChild(xmlElement2);
			}
			if (!string.IsNullOrEmpty(_givenName))
			{
				XmlElement xmlElement3 = xmlElement.OwnerDocument.CreateElement("md", "GivenName", "urn:oasis:names:tc:SAML:2.0:metadata");
				xmlElement3.AppendChild(xmlElement.OwnerDocument.CreateTextNode(_givenName));
				xmlElement.AppendChild(xmlElement3);
			}
			if (!string.IsNullOrEmpty(_surname))
			{
				XmlElement xmlElement4 = xmlElement.OwnerDocument.CreateElement("md", "SurName", "urn:oasis:names:tc:SAML:2.0:metadata");
				xmlElement4.AppendChild(xmlElement.OwnerDocument.CreateTextNode(_surname));
				xmlElement.AppendChild(xmlElement4);
			}
			// Each list entry becomes its own element, and an empty list writes nothing. The list
			// is not checked for null.
			foreach (string emailAddress in _emailAddresses)
			{
				XmlElement xmlElement5 = xmlElement.OwnerDocument.CreateElement("md", "EmailAddress", "urn:oasis:names:tc:SAML:2.0:metadata");
				xmlElement5.AppendChild(xmlElement.OwnerDocument.CreateTextNode(emailAddress));
				xmlElement.AppendChild(xmlElement5);
			}
			foreach (string telephoneNumber in _telephoneNumbers)
			{
				XmlElement xmlElement6 = xmlElement.OwnerDocument.CreateElement("md", "TelephoneNumber", "urn:oasis:names:tc:SAML:2.0:metadata");
				xmlElement6.AppendChild(xmlElement.OwnerDocument.CreateTextNode(telephoneNumber));
				xmlElement.AppendChild(xmlElement6);
			}
		}

		
		public string Company
		{
			// Summary:
			//     Gets or sets the company of the ContactType class.
			//
			// Remarks:
			//     This maps to the Company element as defined in the SAML 2.0 metadata specification.
			get
			{
				return _company;
			}
			set
			{
				_company = value;
			}
		}

		// Summary:
		//     Gets or sets the contact type attribute of ContactType class.
		//
		// Remarks:
		//     This maps to the contactType attribute of the SAML 2.0 metadata specification.
		//     It can be one of the following value: "technical", "support", "administrative",
		//     "billing", and "other".
		public string Type
		{
			get
			{
				return _contactType;
			}
			set
			{
				_contactType = value;
			}
		}

		// Summary:
		//     Gets the list of e-mail addresses for ContactType class.
		//
		// Remarks:
		//     This maps to the EmailAddress element of the SAML 2.0 metadata specification.
		public IList<string> EmailAddresses
		{
			get
			{
				return _emailAddresses;
			}
			set
			{
				_emailAddresses = value;
			}
		}

		// Summary:
		//     Gets or sets the extensions of a ContactType class.
		//
		// Remarks:
		//     This maps to the Extensions element of the SAML 2.0 metadata specification.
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

		// Summary:
		//     Gets or sets the given name of the ContactType class.
		//
		// Remarks:
		//     This maps to the GivenName element of the SAML 2.0 metadata specification.
		public string GivenName
		{
			get
			{
				return _givenName;
			}
			set
			{
				_givenName = value;
			}
		}

		// Summary:
		//     Gets or sets the surname of the ContactType class.
		//
		// Remarks:
		//     This maps to the Surname element of the SAML 2.0 metadata specification.
		public string Surname
		{
			get
			{
				return _surname;
			}
			set
			{
				_surname = value;
			}
		}

		// Summary:
		//     Gets the list of telephone numbers of ContactType class.
		//
		// Remarks:
		//     This maps to the TelephoneNumber element of the SAML 2.0 metadata specification.
		public IList<string> TelephoneNumbers
		{
			get
			{
				return _telephoneNumbers;
			}
			set
			{
				_telephoneNumbers = value;
			}
		}
	}
}
