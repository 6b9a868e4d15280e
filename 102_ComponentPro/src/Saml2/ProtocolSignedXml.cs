/*
 * Resolves same-document signature references for SAML 2.0 protocol messages on top of
 * PrefixSignedXml. GetIdElement first looks for a protocol-namespace element with the requested ID
 * and, failing that, for an assertion-namespace element with it. In either step, an ID matched by
 * more than one element yields null, so the reference stays unresolved.
 */
using System.Xml;
using System.Security.Cryptography.Xml;

namespace ComponentPro.Saml2
{
    internal class ProtocolSignedXml : ComponentPro.Saml.PrefixSignedXml
    {
        public ProtocolSignedXml()
            : base()
        {
        }

        public ProtocolSignedXml(XmlDocument xmlDocument)
            : base(xmlDocument)
        {
        }

        public ProtocolSignedXml(XmlElement element)
            : base(element)
        {
        }

        /// <summary>
        /// Return the element which is referenced by the given ID attribute.
        /// </summary>
        public override XmlElement GetIdElement(XmlDocument doc, string id)
        {
            if (doc == null) return null;
            string query = string.Format("//*[namespace-uri(.) = '{0}' and @{1}={2}]", "urn:oasis:names:tc:SAML:2.0:protocol", "ID", ToXPathLiteral(id));

            XmlNodeList matches = doc.SelectNodes(query);
            // Two or more elements carrying the same ID make the target ambiguous, so null is
            // returned instead of picking one.
            if (matches.Count > 1) return null;
            XmlElement idElement = matches.Count == 1 ? (XmlElement)matches[0] : null;

            if (idElement == null)
            {

                // The assertion search runs only if the document holds at least one
                // protocol-namespace element.
                XmlElement r = (XmlElement)doc.SelectSingleNode("//*[namespace-uri(.) = 'urn:oasis:names:tc:SAML:2.0:protocol']");
                if (r != null)
                {
                    query = string.Format("//*[namespace-uri(.) = '{0}' and @{1}={2}]", "urn:oasis:names:tc:SAML:2.0:assertion", "ID", ToXPathLiteral(id));
                    XmlNodeList assertionMatches = r.SelectNodes(query);
                    if (assertionMatches.Count > 1) return null;
                    idElement = assertionMatches.Count == 1 ? (XmlElement)assertionMatches[0] : null;
                }
            }
            if (idElement == null)
            {   ComponentPro.Saml.Util.Write("ID '{0}' is not present in the XML element.", id);

            }
            return idElement;
        }

        private static string ToXPathLiteral(string value)
        {
            if (value == null) value = string.Empty;
            if (value.IndexOf('\'') < 0) return "'" + value + "'";
            if (value.IndexOf('"') < 0) return "\"" + value + "\"";
            // Values holding both quote kinds are split around each apostrophe: it's "x" becomes
            // concat('it',"'",'s "x"').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }
}
