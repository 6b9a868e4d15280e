/*
 * Resolves same-document signature references for SAML 2.0 assertions. SignedXml calls
 * GetIdElement with the fragment ID of a Reference, and this override answers only with an
 * Assertion element in the assertion namespace whose ID matches.
 */
using System.Xml;
using System.Text;
using System.Security.Cryptography.Xml;

namespace ComponentPro.Saml2
{
    internal class AssertionSignedXml : SignedXml
    {
        public AssertionSignedXml()
            : base()
        {
        }

        public AssertionSignedXml(XmlDocument xmlDocument)
            : base(xmlDocument)
        {
        }

        public AssertionSignedXml(XmlElement element)
            : base(element)
        {
        }

        public override XmlElement GetIdElement(XmlDocument doc, string id)
        {
            if (doc == null) return null;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("//*[local-name(.) = '{0}' and namespace-uri(.) = '{1}' and @{2}={3}]", "Assertion", "urn:oasis:names:tc:SAML:2.0:assertion", "ID", ToXPathLiteral(id));

            string query = sb.ToString();
            // SelectSingleNode returns the first match in document order, so if two assertions
            // share the ID, the earlier one is used.
            XmlElement idElement = (XmlElement)doc.SelectSingleNode(query);
            if (idElement == null) Core.Trace("Assertion ID '{0}' is not present", id);

            return idElement;
        }

        private static string ToXPathLiteral(string value)
        {
            if (value == null) value = string.Empty;
            // Quoting the ID keeps it from ending the XPath string early. When the ID holds both
            // quote kinds, a'b"c becomes concat('a',"'",'b"c').
            if (value.IndexOf('\'') < 0) return "'" + value + "'";
            if (value.IndexOf('"') < 0) return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }
}
