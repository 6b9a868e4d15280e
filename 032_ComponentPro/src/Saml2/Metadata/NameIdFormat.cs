using System;
using System.Xml;
using ComponentPro.Saml;


namespace ComponentPro.Saml2.Metadata
{
	/// <summary>
	/// Represents a SAML 2.0 NameIDFormat element type.	
	/// </summary>
	public class NameIdFormat : SamlObject
	{
		private string format;


		/// <summary>
		/// Default conhstructor
		/// </summary>
		public NameIdFormat()
			: base(null)
		{

		}


		/// <summary>
		/// Creates a new object from an XML element
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <exception cref="T:ComponentPro.Saml.SamlException">The XML element is not a NameIDFormat element type.</exception>
		public NameIdFormat(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotANameIdFormat);
			}

			// Surrounding whitespace is trimmed from the format text.
			this.format = xmlElement.InnerText.Trim();
		}

		/// <summary>
		/// Creates a new object.
		/// </summary>
		/// <param name="format">The name identifier format.</param>
		public NameIdFormat(string format)
			: base(null)
		{
			this.format = format;
		}


		/// <summary>
		/// Checks whether the XML element is a NameIDFormat element type
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>Whether the XML element is a NameIDFormat element type.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return (xmlElement.LocalName.Equals("NameIDFormat")
			&& xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"));
		}


		/// <summary>
		/// Gets the XML representation.
		/// </summary>
		/// <param name="xmlDocument">XML document to which the XML representation is to belong</param>
		/// <returns>XML element that represents the XML representation</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("md", "NameIDFormat", "urn:oasis:names:tc:SAML:2.0:metadata");

			// A null format still produces an element, which is then empty.
			xmlElement.AppendChild(xmlDocument.CreateTextNode(format));

			return xmlElement;
		}


		/// <summary>
		/// Gets or sets the allowed format.
		/// </summary>
		public string Format
		{
			get { return format; }
			set { format = value; }
		}
	}
}
