using System;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// <para>Represents the SAML RespondWith element.</para>
	/// </summary>
	/// <seealso cref="T:ComponentPro.Saml.SamlObject" />
	public class RespondWith : SamlObject
	{

		private string m_respondWithValue;

		/// <summary>
		/// <para>Initializes a new instance of the RespondWith class.</para>
		/// </summary>
		public RespondWith() : base(null)
		{
		}

		/// <summary>
		/// <para>Initializes a new instance of the RespondWith class with the specified values.</para>
		/// </summary>
		/// <param name="respondWithValue">The RespondWith value from which a RespondWith object is to be constructed.</param>
		public RespondWith(string respondWithValue) : base(null)
		{
			m_respondWithValue = respondWithValue;
		}

		/// <summary>
		/// <para>Represents the SAML RespondWith element.</para>
		/// </summary>
		/// <param name="xmlElement">An XmlElement that contains a SAML RespondWith XML element.</param>
		/// <exception cref="T:ComponentPro.Saml.SamlException">
		/// <paramref name="xmlElement" /> does not contain a valid SAML RespondWith XML element.</exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="xmlElement" /> is <b>null</b>.</exception>
		public RespondWith(XmlElement xmlElement) : base(xmlElement)
		{
			// The base constructor receives the element before this check runs, so the checks made
			// by the base class happen first.
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotARespondWith);
			}

			// Leading and trailing whitespace is trimmed, so indentation around the value is
			// removed. An element with no text gives an empty string.
			m_respondWithValue = xmlElement.InnerText.Trim();
		}

		/// <summary>
		/// <para>Determines if the specified XmlElement represents a valid RespondWith element.</para>
		/// </summary>
		/// <param name="xmlElement">XmlElement that is to be tested</param>
		/// <returns>true if <paramref name="xmlElement" /> represents a valid RespondWith element; false otherwise.</returns>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="xmlElement" /> is <b>null</b>.</exception>
		public static bool IsValid(XmlElement xmlElement)
		{
			if (xmlElement == null)
				throw new ArgumentNullException("xmlElement");

			// This check accepts only the assertion namespace. A RespondWith element in any other
			// namespace is not recognized, and during request parsing it is skipped.
			return (xmlElement.LocalName.Equals("RespondWith") &&
					(xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion")
					)
				);
		}

		/// <summary>
		/// <para>Gets an XmlElement object that represents this SAML RespondWith element. The XmlElement object will conform
		/// to the SAML RespondWith element schema allowed in SAML requests as specified in the SAML specification.</para>
		/// </summary>
		/// <param name="xmlDocument">The <b>xmlDocument</b> object used to create the <b>RespondWith</b> element. If you
		/// move the resulting XmlElement to a different XmlDocument, an XmlException exception may
		/// occur, indicating that you are in a wrong context.</param>
		/// <returns>An XmlElement object that represents the current SAML RespondWith element.</returns>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="xmlDocument" /> is <b>null</b>.</exception>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if (xmlDocument == null)
				throw new ArgumentNullException("xmlDocument");

			XmlElement returnXmlElement = xmlDocument.CreateElement("saml", "RespondWith", "urn:oasis:names:tc:SAML:1.0:assertion");
			// A null value creates an empty text node, and that serializes as an empty RespondWith
			// element.
			returnXmlElement.AppendChild(xmlDocument.CreateTextNode(m_respondWithValue));
			return returnXmlElement;
		}

		/// <summary>
		/// <para>Gets or sets the value of this RespondWith element.</para>
		/// </summary>
		/// <value>
		/// <para>A string that represents an acceptable format of the response.</para>
		/// </value>
		public string Value
		{
			get => m_respondWithValue;
			set => m_respondWithValue = value;
		}
	}
}
