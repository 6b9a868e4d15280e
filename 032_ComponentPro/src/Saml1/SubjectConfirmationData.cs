using System;

using System.Xml;

using ComponentPro.Saml;
using ComponentPro.Saml1;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Contains subject confirmation data.
	/// </summary>
	public class SubjectConfirmationData : SamlObject
	{
		private string data;

		/// <summary>
		/// Initializes a new instance of the SubjectConfirmationData class.
		/// </summary>
		public SubjectConfirmationData() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the SubjectConfirmationData class.
		/// </summary>
		/// <param name="data">The SubjectConfirmationData.</param>
		public SubjectConfirmationData(string data) : base()
		{
            this.data = data;
		}

		/// <summary>
		/// Initializes a new instance of the SubjectConfirmationData class.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		public SubjectConfirmationData(System.Xml.XmlElement xmlElement) : base(xmlElement)
		{
			// The element must be checked before anything is read, so that a wrong element raises
			// SamlException instead of being loaded with unrelated text.
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotASubjectConfirmationData);
			}
			// Surrounding whitespace is trimmed on load, but GetXml writes Data as it stands, so a
			// load and save round trip can drop leading and trailing spaces.
			data = xmlElement.InnerText.Trim();
		}

		/// <summary>
		/// Checks if this is a valid subject confirmation data element.
		/// </summary>
		/// <param name="xmlElement">The XML element to check.</param>
		/// <returns>Returns true if valid. Otherwise, false.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			// Both the local name and the SAML 1.0 assertion namespace must match; the prefix is
			// not checked, so any prefix bound to that namespace is accepted.
			return xmlElement.LocalName.Equals("SubjectConfirmationData") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
		}

        /// <summary>
		/// Converts the subject confirmation data to an XML object.
		/// </summary>
		/// <param name="xmlDocument">The XML document used for creating new nodes.</param>
		/// <returns>Returns the XML.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			// The "saml" prefix is fixed here; readers match on namespace, not prefix.
			XmlElement xe = xmlDocument.CreateElement("saml", "SubjectConfirmationData", "urn:oasis:names:tc:SAML:1.0:assertion");
			// CreateTextNode escapes markup characters, so Data is written as text and never as
			// child elements.
			xe.AppendChild(xmlDocument.CreateTextNode(data));
			return xe;
		}

		/// <summary>
		/// Gets or sets the subject confirmation data.
		/// </summary>
		/// <value>The subject confirmation data.</value>
		public string Data
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
			}
		}

	}
}
