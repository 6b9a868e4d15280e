/*
 * Resolves signature references for SAML 1.x requests by finding the protocol Request element
 * whose RequestID attribute matches the reference ID, so signing and validating a request can
 * locate the signed element.
 */
using System.Security.Cryptography;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	internal class RequestSignedXml : PrefixSignedXml
	{
		internal RequestSignedXml()
		{
		}

		internal RequestSignedXml(XmlDocument document) : base(document)
		{
		}

		internal RequestSignedXml(XmlElement elem) : base(elem)
		{
		}

		public override XmlElement GetIdElement(XmlDocument document, string idValue)
		{
			if (document == null)
			{
				return null;
			}

			System.Text.StringBuilder sbXPath = new System.Text.StringBuilder();
			// Matches by local name and namespace URI, so any prefix is found at any depth.
			sbXPath.AppendFormat(@"//*[local-name(.) = '{0}' and namespace-uri(.) = '{1}']",
				new object[] {"Request", "urn:oasis:names:tc:SAML:1.0:protocol"});
			string xPath = sbXPath.ToString();
			XmlNodeList xmlNodeList = document.SelectNodes(xPath);

			// A null idValue skips the search and falls through to the log and null result.
			if (xmlNodeList != null && idValue != null)
			{
				foreach (XmlNode node in xmlNodeList)
				{
					XmlElement candidate = node as XmlElement;

					// Ordinal, case-sensitive match on the unqualified RequestID attribute; if IDs
					// are duplicated, the first element in document order wins.
					if (candidate != null && candidate.HasAttribute("RequestID", string.Empty) &&
						string.Equals(candidate.GetAttribute("RequestID", string.Empty), idValue, System.StringComparison.Ordinal))
					{
						return candidate;
					}
				}
			}

			ComponentPro.Saml.Diagnostics.SamlTrace.Log(ComponentPro.Saml.Diagnostics.LogLevel.Verbose, "No XML element was found with a message ID of {0} in the document {1}",
				new object[] { idValue, document.OuterXml });
			return null;
		}
	}
}
