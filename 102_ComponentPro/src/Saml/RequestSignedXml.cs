/*
 * Resolves signature reference IDs for SignedXml inside SAML 1.0 protocol messages by finding the
 * Request element whose RequestID matches, and writes a message through Util.Write when it is
 * absent.
 */
using System.Xml;
using System.Text;
using System.Security.Cryptography.Xml;

namespace ComponentPro.Saml
{
    internal class RequestSignedXml : SignedXml
    {
        internal RequestSignedXml()
            : base()
        {
        }

        internal RequestSignedXml(XmlDocument xmlDocument)
            : base(xmlDocument)
        {
        }

        internal RequestSignedXml(XmlElement element)
            : base(element)
        {
        }

        /// <summary>
        /// Searches the XML document for the request element with the given request ID.
        /// </summary>
        public override XmlElement GetIdElement(XmlDocument doc, string id)
        {
            if (doc == null) return null;
            StringBuilder sb = new StringBuilder();
            // SelectSingleNode returns the first match in document order, so a repeated RequestID
            // resolves to the earliest Request element. Local name, namespace and attribute must
            // all match.
            sb.AppendFormat("//*[local-name(.) = '{0}' and namespace-uri(.) = '{1}' and @{2}={3}]", "Request", "urn:oasis:names:tc:SAML:1.0:protocol", "RequestID", ToXPathLiteral(id));

            string query = sb.ToString();
            XmlElement idElement = (XmlElement)doc.SelectSingleNode(query);

            if (idElement == null)
            {

                Util.Write("Signed request XML does not have an request ID of " + id);

            }
            return idElement;
        }

        private static string ToXPathLiteral(string value)
        {
            if (value == null) value = string.Empty;
            if (value.IndexOf('\'') < 0) return "'" + value + "'";
            if (value.IndexOf('"') < 0) return "\"" + value + "\"";
            // When both quote kinds are present, each apostrophe is split out: x'y"z becomes
            // concat('x',"'",'y"z').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }
}
