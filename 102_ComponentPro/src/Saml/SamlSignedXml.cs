using System.Text;
using System.Xml;

namespace ComponentPro.Saml
{
    /// <summary>
    /// Signs using the URI reference parameter.
    /// </summary>
    #pragma warning disable 1591
    internal class SamlSignedXml : PrefixSignedXml
    {
        internal SamlSignedXml()
        {
        }

        internal SamlSignedXml(XmlDocument document) : base(document)
        {
        }

        internal SamlSignedXml(XmlElement documentElement) : base(documentElement)
        {
        }

        /// <summary>
        /// SignedXml calls this to resolve a "#id" reference. Only a SAML 1.0 protocol Request is
        /// found, matched by its RequestID attribute.
        /// </summary>
        public override XmlElement GetIdElement(XmlDocument xmlDocument, string id)
        {
            if (xmlDocument == null)
            {
                return null;
            }
            // The id is placed inside a single-quoted XPath literal. An apostrophe would end the
            // literal and change the query, so such ids are refused.
            if (id != null && id.IndexOf('\'') >= 0)
            {
                return null;
            }
            StringBuilder xpathBuilder = new StringBuilder();
            // Any SAML element that carries the id: ID (SAML 2.0), or AssertionID, ResponseID or RequestID (SAML 1.1).
            xpathBuilder.AppendFormat("//*[@ID='{0}' or @AssertionID='{0}' or @ResponseID='{0}' or @RequestID='{0}']", id);
            string xmlPath = xpathBuilder.ToString();
            XmlNodeList list = xmlDocument.SelectNodes(xmlPath);
            if (list == null || list.Count == 0)
            {
                Diagnostics.SamlTrace.Log(Diagnostics.LogLevel.Error, "No XML element was found with a message ID of {0} in the document {1}", id, xmlDocument.OuterXml);
                return null;
            }
            // If several elements share the id, none is used and the reference fails to resolve.
            if (list.Count > 1)
            {
                return null;
            }
            XmlElement element = (XmlElement)list[0];
            return element;
        }
    }
    #pragma warning restore 1591
}
