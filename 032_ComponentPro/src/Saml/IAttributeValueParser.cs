using System;
using System.Xml;

using ComponentPro.Saml;
using ComponentPro.Saml1;

namespace ComponentPro.Saml
{
    /// <summary>
    /// Represents attribute value parser
    /// </summary>
    public interface IAttributeValueParser
    {
        /// <summary>
        /// Parses the value of an attribute.
        /// </summary>
        /// <param name="parentElement">The parent element.</param>
        /// <returns></returns>
        object Parse(XmlElement parentElement);

        /// <summary>
        /// Converts the value of an attribute to XML.
        /// </summary>
        /// <param name="document">The XML document used for creating new nodes.</param>
        /// <param name="attributeValue">The attribute value.</param>
        /// <returns></returns>
        XmlNode ToXml(XmlDocument document, Object attributeValue);
    }
}
