/*
 * Converts between an attribute's XML element content and plain text. Parse HTML-decodes the
 * element's InnerXml, so "a &amp; b" becomes "a & b" and any child markup comes back as text.
 * ToXml wraps the value's ToString result in a text node, which the XML writer escapes on output.
 */
using System;
using System.Xml;

namespace ComponentPro.Saml
{
    /// <summary>
    /// Parses a XmlElement's InnerXml as the value of SAML attribute; encode/decode any HTML content. 
    /// </summary>
    public class SimpleTextAttributeValueParser : IAttributeValueParser
    {
        public object Parse(XmlElement parentElement)
        {
            if (parentElement == null)
                throw new ArgumentNullException(nameof(parentElement));

            return System.Web.HttpUtility.HtmlDecode(parentElement.InnerXml);
        }

        public XmlNode ToXml(XmlDocument document, object attributeValue)
        {
            if (attributeValue == null)
                throw new ArgumentNullException(nameof(attributeValue));

            if (document == null)
                throw new ArgumentNullException(nameof(document));

            return document.CreateTextNode(attributeValue.ToString());
        }
    }
}
