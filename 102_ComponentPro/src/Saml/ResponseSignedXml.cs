/*
 * Supplies SignedXml with the SAML 1.0 Response element whose ResponseID attribute equals the
 * referenced ID, so a signature over a response can locate its target. Misses are logged and
 * return null.
 */
using System.Xml;
using System.Text;
using System.Security.Cryptography.Xml;

namespace ComponentPro.Saml
{
    internal class ResponseSignedXml : SignedXml
    {
        public ResponseSignedXml()
            : base()
        {
        }

        public ResponseSignedXml(XmlDocument xmlDocument)
            : base(xmlDocument)
        {
        }

        public ResponseSignedXml(XmlElement element)
            : base(element)
        {
        }

        public override XmlElement GetIdElement(XmlDocument doc, string id)
        {
            if (doc == null) return null;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("//*[local-name(.) = '{0}' and namespace-uri(.) = '{1}' and @{2}={3}]", "Response", "urn:oasis:names:tc:SAML:1.0:protocol", "ResponseID", ToXPathLiteral(id));

            string query = sb.ToString();
            // When several Response elements share the ID, the first in document order wins. A
            // null document never reaches the query.
            XmlElement idElement = (XmlElement)doc.SelectSingleNode(query);

            if (idElement == null)
            {

                Util.Write("Signed response XML does not contain a response ID of " + id);

            }
            return idElement;
        }

        private static string ToXPathLiteral(string value)
        {
            if (value == null) value = string.Empty;
            // Double quotes are chosen only when the value holds an apostrophe but no double
            // quote; for example, a'b becomes "a'b".
            if (value.IndexOf('\'') < 0) return "'" + value + "'";
            if (value.IndexOf('"') < 0) return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }
}
