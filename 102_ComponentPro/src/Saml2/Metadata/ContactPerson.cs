/*
 * Models a SAML 2.0 metadata contact. ContactType holds the contactType attribute, a company, a
 * given name, a surname, e-mail addresses, telephone numbers and an optional Extensions block.
 * ContactPerson ties these to the md:ContactPerson element name. ContactType's constructor parses
 * the values from an element, and its UpdateXml writes them onto an element a subclass has already
 * created, so ContactPerson.GetXml only creates the element and delegates. ContactPerson checks
 * the element name after the base has parsed it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    public abstract class ContactType:SamlObject
    {
        /// <summary>
        /// Known contactType values. _type is never checked against them, so any string read or
        /// assigned is kept and written back unchanged.
        /// </summary>
        public const string Administrative = "administrative";
        public const string Billing = "billing";
        public const string Other = "other";
        public const string Support = "support";
        public const string Technical = "technical";

        private string _company;
        private string _type;
        private IList<string> _emailAddresses = new List<string>();
        private Extensions _extensions;
        private string _givenName;
        private string _surname;
        private IList<string> _telephoneNumbers = new List<string>();

        protected ContactType():base(null){}

        /// <summary>
        /// The element name is not checked here; ContactPerson does that after this constructor
        /// returns.
        /// </summary>
        protected ContactType( XmlElement xmlElement) : base(xmlElement)
        {
            _type = XmlElementHelper.GetAttributeText(xmlElement, "contactType");

            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                XmlElement xmlChildElement = xmlNode as XmlElement;
                if (xmlChildElement != null)
                {
                    // Extensions is tested before the namespace check, so it is recognised in
                    // whatever namespace Extensions.IsValid accepts. A later Extensions, Company,
                    // GivenName or SurName element replaces an earlier one, while every
                    // EmailAddress and TelephoneNumber element is appended.
                    if (Extensions.IsValid(xmlChildElement))
                    {
                        _extensions = new Extensions(xmlChildElement);
                    }
                    else if (xmlChildElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"))
                    {
                        if (xmlChildElement.LocalName.Equals("Company"))
                        {
                            // Text content is trimmed, so "  Sales  " is stored as "Sales".
                            _company = xmlChildElement.InnerText.Trim();
                        }
                        else if (xmlChildElement.LocalName.Equals("GivenName"))
                        {
                            _givenName = xmlChildElement.InnerText.Trim();
                        }
                        else if (xmlChildElement.LocalName.Equals("SurName"))
                        {
                            _surname = xmlChildElement.InnerText.Trim();
                        }
                        else if (xmlChildElement.LocalName.Equals("EmailAddress"))
                        {
                            _emailAddresses.Add(xmlChildElement.InnerText.Trim());
                        }
                        else if (xmlChildElement.LocalName.Equals("TelephoneNumber"))
                        {
                            _telephoneNumbers.Add(xmlChildElement.InnerText.Trim());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The element must already belong to a document, because every child is created through
        /// its OwnerDocument. Null or empty single values are omitted, but each list entry is
        /// written even when it is an empty string. Children come out as Extensions, Company,
        /// GivenName, SurName, then e-mail addresses and telephone numbers.
        /// </summary>
        protected void UpdateXml(XmlElement xmlElement)
        {
            if (!string.IsNullOrEmpty(_type)) {
                xmlElement.SetAttribute("contactType", _type);
            }

            if (_extensions != null)
            {
                xmlElement.AppendChild(_extensions.GetXml(xmlElement.OwnerDocument));
            }

            if (!string.IsNullOrEmpty(_company))
            {
                XmlElement xmlChildElement = xmlElement.OwnerDocument.CreateElement("md", "Company", "urn:oasis:names:tc:SAML:2.0:metadata");
                xmlChildElement.AppendChild(xmlElement.OwnerDocument.CreateTextNode(_company));
                xmlElement.AppendChild(xmlChildElement);
            }

            if (!string.IsNullOrEmpty(_givenName))
            {
                XmlElement xmlChildElement = xmlElement.OwnerDocument.CreateElement("md", "GivenName", "urn:oasis:names:tc:SAML:2.0:metadata");
                xmlChildElement.AppendChild(xmlElement.OwnerDocument.CreateTextNode(_givenName));
                xmlElement.AppendChild(xmlChildElement);
            }

            if (!string.IsNullOrEmpty(_surname))
            {
                XmlElement xmlChildElement = xmlElement.OwnerDocument.CreateElement("md", "SurName", "urn:oasis:names:tc:SAML:2.0:metadata");
                xmlChildElement.AppendChild(xmlElement.OwnerDocument.CreateTextNode(_surname));
                xmlElement.AppendChild(xmlChildElement);
            }

            // Each address becomes its own EmailAddress element, in list order. A null list makes
            // this loop throw.
            foreach(string emailAddress in _emailAddresses){
                XmlElement xmlChildElement = xmlElement.OwnerDocument.CreateElement("md", "EmailAddress", "urn:oasis:names:tc:SAML:2.0:metadata");
                xmlChildElement.AppendChild(xmlElement.OwnerDocument.CreateTextNode(emailAddress));
                xmlElement.AppendChild(xmlChildElement);
            }

            // Telephone numbers follow all e-mail addresses, one TelephoneNumber element each.
            foreach(string telephoneNumber in _telephoneNumbers)
            {
                XmlElement xmlChildElement = xmlElement.OwnerDocument.CreateElement("md", "TelephoneNumber", "urn:oasis:names:tc:SAML:2.0:metadata");
                xmlChildElement.AppendChild(xmlElement.OwnerDocument.CreateTextNode(telephoneNumber));
                xmlElement.AppendChild(xmlChildElement);
            }
        }
        #region Property

        public string Company
        {
            get { return _company; }
            set { _company = value; }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public IList<string> EmailAddresses
        {
            get { return _emailAddresses; }
            set { _emailAddresses = value; }
        }

        public Extensions Extensions
        {
            get { return _extensions; }
            set { _extensions = value; }
        }

        public string GivenName
        {
            get { return _givenName; }
            set { _givenName = value; }
        }

        public string Surname
        {
            get { return _surname; }
            set { _surname = value; }
        }

        public IList<string> TelephoneNumbers
        {
            get { return _telephoneNumbers; }
            set { _telephoneNumbers = value; }
        }

        #endregion
    }
    /// <summary>
    /// Adds only the element name and its check; all contact fields and their serialization come
    /// from ContactType.
    /// </summary>
    public class ContactPerson:ContactType
    {
        public ContactPerson():base(){}

        public ContactPerson(XmlElement xmlElement)
            : base(xmlElement)
        {
            // Thrown after ContactType has already parsed the children, if the element is not a
            // metadata ContactPerson.
            if (!IsValid(xmlElement))
            {
                throw new Saml.SamlException(Saml.SamlExceptionStatus.XmlIsNotAContactPerson);
            }
        }

        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("ContactPerson") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
        }

        /// <summary>
        /// The new element is created in the given document, so UpdateXml's use of OwnerDocument
        /// creates its children in that same document.
        /// </summary>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "ContactPerson", "urn:oasis:names:tc:SAML:2.0:metadata");

            UpdateXml(xmlElement);

            return xmlElement;
        }
    }
}
