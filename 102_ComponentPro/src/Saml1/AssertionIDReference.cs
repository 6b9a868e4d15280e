using System;
using System.Xml;

namespace ComponentPro.Saml1 {
	/// <summary>
	/// Represents the saml:AssertionIDReference element.
	/// </summary>
	public class AssertionIdReference : Evidentiary
	{
		/// <summary>
		/// An evidence item that names an assertion by its ID instead of embedding it.
		/// </summary>
		private string reference;

		/// <summary>
		/// Initializes a new instance of the <see cref="AssertionIdReference"/> class.
		/// </summary>
		public AssertionIdReference()
			:base(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AssertionIdReference"/> class to the specified reference.
		/// </summary>
		/// <param name="reference">The saml assertion id reference.</param>
		public AssertionIdReference(string reference)
			:base(null)
		{
			this.reference = reference;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AssertionIdReference"/> class.
		/// </summary>
		public AssertionIdReference(XmlElement xmlElement)
			:base(xmlElement)
		{
			// Checks the name and namespace only. The text content is not validated.
			if(!IsValid(xmlElement))
				throw new ComponentPro.Saml.SamlException(ComponentPro.Saml.SamlExceptionStatus.XmlIsNotAAssertionIdReference);
			// Surrounding whitespace is trimmed. Nothing here checks that an assertion with this
			// ID exists.
			this.reference = xmlElement.InnerText.Trim();
		}

		/// <summary>
		/// Determines whether the specified XML element represents an assertion ID reference.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		/// <returns>
		/// 	<c>true</c> if the specified XML element is an assertion ID reference; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			if(xmlElement==null)
				throw new ArgumentNullException("xmlElement");
			return xmlElement.LocalName.Equals( "AssertionIDReference" )
				&& xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
		}

		/// <summary>
		/// Gets the XML representation of this object.
		/// </summary>
		/// <param name="xmlDocument">The XML document instance to be used to create the XML representation.</param>
		/// <returns>The XML representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if(xmlDocument == null)
				throw new ArgumentNullException("xmlDocument");
			XmlElement root = xmlDocument.CreateElement( "saml", "AssertionIDReference", "urn:oasis:names:tc:SAML:1.0:assertion");
			// Written back as one text node, exactly as stored in Reference.
			root.AppendChild(xmlDocument.CreateTextNode(reference));
			return root;
		}

		/// <summary>
		/// Gets or sets the reference.
		/// </summary>
		/// <value>The reference.</value>
		public string Reference
		{
			get
			{
				return reference;
			}
			set
			{
				reference = value;
			}
		}
	}
}
