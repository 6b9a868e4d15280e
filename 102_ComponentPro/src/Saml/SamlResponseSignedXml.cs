using System.Text;
using System.Xml;

namespace ComponentPro.Saml
{
    /// <summary>
    /// Signs using the URI reference parameter.  This class is different than the <see cref="SamlSignedXml"/>
    /// class because it looks up the SAML Response element instead of the SAML Request element.
    /// </summary>
    internal class SamlResponseSignedXml : PrefixSignedXml
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SamlResponseSignedXml()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="document">The XML document.</param>
        public SamlResponseSignedXml(XmlDocument document) : base(document)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="documentElement">The XML document element.</param>
        public SamlResponseSignedXml(XmlElement documentElement) : base(documentElement)
        {
        }

        /// <summary>
        /// Gets the identifier element.
        /// </summary>
        /// <param name="xmlDocument">The XML document.</param>
        /// <param name="id">The identifier.</param>
        /// <returns>
        /// The XML element that corresponds to the SAML Response element with the given identifier.
        /// </returns>
        public override XmlElement GetIdElement(XmlDocument xmlDocument, string id)
        {
            // With no document there is nothing to search, and SignedXml then cannot resolve the
            // reference.
            if (xmlDocument == null)
            {
                return null;
            }
            if (id != null && id.IndexOf('\'') >= 0)
            {
                return null;
            }
            StringBuilder xpathBuilder = new StringBuilder();
            // local-name() and namespace-uri() make the match independent of the prefix. Only a
            // Response carrying ResponseID is found, never a Request.
            xpathBuilder.AppendFormat("//*[local-name(.) = '{0}' and namespace-uri(.) = '{1}' and @{2}='{3}']", "Response", "urn:oasis:names:tc:SAML:1.0:protocol", "ResponseID", id);
            string xmlPath = xpathBuilder.ToString();
            XmlNodeList list = xmlDocument.SelectNodes(xmlPath);
            // When nothing matches, the whole document is logged at Error level and null is
            // returned, so the signature reference fails to resolve.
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
}
