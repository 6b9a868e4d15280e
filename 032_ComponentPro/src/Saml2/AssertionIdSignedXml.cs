using System;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// PrefixSignedXml.
	/// </summary>
	internal class AssertionIdSignedXml : Saml.PrefixSignedXml
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AssertionIdSignedXml"/> class.
		/// </summary>
		public AssertionIdSignedXml()
				: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AssertionIdSignedXml"/> class.
		/// </summary>
		/// <param name="document"> XML document.</param>
		public AssertionIdSignedXml(XmlDocument document)
				: base(document)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AssertionIdSignedXml"/> class.
		/// </summary>
		/// <param name="elem"> XML element.</param>
		public AssertionIdSignedXml(XmlElement elem)
				: base(elem)
		{
		}

		/// <summary>
		/// Gets ID element.
		/// </summary>
		/// <param name="document"> XML document.</param>
		/// <param name="idValue"> id value.</param>
		/// <returns>ID element.</returns>
		public override XmlElement GetIdElement(XmlDocument document, string idValue)
		{
			if (document == null)
				return null;

			// An ID containing a single quote cannot be placed inside the quoted XPath literal, so
			// null is returned instead.
			if (idValue != null && idValue.IndexOf('\'') >= 0)
				return null;

			System.Text.StringBuilder xPath = new System.Text.StringBuilder();
			xPath.AppendFormat("//*[local-name(.) = '{0}' and namespace-uri(.) = '{1}' and @{2}='{3}']",
												 "Assertion", Saml.SamlConst.ASSERTION_NS,
												 "ID", idValue);
			string query = xPath.ToString();
			XmlNodeList nl = document.SelectNodes(query);

			// A missing match gives null after logging, and the whole document is included in that
			// log line.
			if (nl == null || nl.Count == 0)
			{
				SamlTrace.Log(LogLevel.Verbose, "No XML element was found with an assertion ID of {0} in the document {1}",
					idValue, document.OuterXml);

				return null;
			}

			// When more than one Assertion shares the ID, the first in document order is returned.
			XmlElement idElement = (XmlElement)nl[0];

			return idElement;
		}
	}
}
