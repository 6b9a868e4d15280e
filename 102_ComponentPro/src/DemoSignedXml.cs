/*
 * Resolves signature reference ids for SAML 1.0 assertions: the constructors only pass through to
 * PrefixSignedXml, and GetIdElement maps an id to the Assertion element whose AssertionID
 * attribute equals it. A null document, no match or more than one match all yield null, and a null
 * id is matched as an empty string.
 */
using System.Text;
using System.Xml;

using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

internal class DemoSignedXml : PrefixSignedXml
{
	public DemoSignedXml()
		: base()
	{ }

	public DemoSignedXml(XmlDocument document)
		: base(document)
	{ }

	public DemoSignedXml(XmlElement element)
		: base(element)
	{ }

	public override XmlElement GetIdElement(XmlDocument document, string id)
	{
		if (document == null)
			return null;
		// check to see if it's a standard ID reference
		StringBuilder builder = new StringBuilder();
		// The XPath matches by local name and namespace URI, so any prefix works, and keeps only
		// Assertion elements that carry AssertionID.
		builder.AppendFormat("//*[local-name(.) = '{0}' and namespace-uri(.) = '{1}' and @{2}]", "Assertion", "urn:oasis:names:tc:SAML:1.0:assertion", "AssertionID");
		string query = builder.ToString();
		XmlNodeList nodeList = document.SelectNodes(query);
		XmlElement element = null;
		if (nodeList != null) {
			foreach (XmlNode node in nodeList) {
				XmlElement candidate = node as XmlElement;
				// If an ID repeats, no element is returned.
				if (candidate != null && candidate.GetAttribute("AssertionID") == (id ?? string.Empty)) {
					// A second match returns at once, before the not-found log below, so
					// duplicates are not logged.
					if (element != null)
						return null;
					element = candidate;
				}
			}
		}
		// Only reached with no match at all; the whole document is written to the error log.
		if (element == null) {
			SamlTrace.Log(LogLevel.Error, "No XML element was found with an assertion ID of {0} in the document {1}", id, document.OuterXml);
			return null;
		}
		return element;
	}
}
