/*
 * Resolves signature reference IDs in SAML 2.0 metadata for SignedXml by matching any element in
 * the metadata namespace whose ID attribute equals the given value.
 */
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml.XPath;
using System.Text;

namespace ComponentPro.Saml
{
    internal class MetadataSignedXml : SignedXml
    {
        public MetadataSignedXml()
            : base()
        {
        }

        public MetadataSignedXml(XmlDocument xmlDocument)
            : base(xmlDocument)
        {
        }

        public MetadataSignedXml(XmlElement element)
            : base(element)
        {
        }

        public override XmlElement GetIdElement(XmlDocument doc, string id)
        {
            if (doc == null) return null;
            StringBuilder sb = new StringBuilder();
            string wantedNameSpaceUri = "urn:oasis:names:tc:SAML:2.0:metadata";
            // No local name is tested, so the first element in document order with the metadata
            // namespace and that ID is returned. A miss returns null without logging.
            sb.AppendFormat("//*[namespace-uri(.) = '{0}' and @{1}={2}]", wantedNameSpaceUri, "ID", ToXPathLiteral(id));

            string query = sb.ToString();
            XmlElement idElement = (XmlElement)doc.SelectSingleNode(query);

            return idElement;
        }

        private static string ToXPathLiteral(string value)
        {
            if (value == null) value = string.Empty;
            // Example: abc has no apostrophe and becomes 'abc'; it's becomes "it's".
            if (value.IndexOf('\'') < 0) return "'" + value + "'";
            if (value.IndexOf('"') < 0) return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }
}
