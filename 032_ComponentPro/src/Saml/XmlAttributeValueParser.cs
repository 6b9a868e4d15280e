using System.Xml;


namespace ComponentPro.Saml
{
    /// <summary>
    /// Parses a XmlNodeList as the value of SAML attribute.
    /// </summary>
    public class XmlAttributeValueParser : IAttributeValueParser
    {
        public object Parse(XmlElement parentElement)
        {
            // An empty element yields null rather than an empty list.
            if (parentElement.ChildNodes.Count == 0)
            {
                return null;
            }

            // If a single XmlElement is found, return that node only.
            if (parentElement.ChildNodes.Count == 1 && parentElement.ChildNodes[0] is XmlElement)
            {
                // A lone text child is not unwrapped; it falls through and is returned inside the
                // node list.
                return parentElement.ChildNodes[0];
            }

            return parentElement.ChildNodes;
        }

        public XmlNode ToXml(XmlDocument document, object attributeValue)
        {
            // Checked before XmlNodeList; a single node is imported deeply and returned detached,
            // for the caller to insert.
            if (attributeValue is XmlNode)
            {
                return document.ImportNode((XmlNode)attributeValue, true);
            }

            if (attributeValue is XmlNodeList)
            {
                XmlDocumentFragment fragment = document.CreateDocumentFragment();
                foreach (XmlNode node in (XmlNodeList)attributeValue)
                {
                    fragment.AppendChild(document.ImportNode(node, true));
                }

                // The imported nodes are collected in a detached document fragment, for the caller
                // to insert.
                return fragment;
            }

            // A null value fails here with a NullReferenceException from GetType, not a
            // SamlException.
            throw new SamlException(string.Format("The attribute value type {0} cannot be serialized.", attributeValue.GetType().FullName));
        }
    }
}
