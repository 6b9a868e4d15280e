using System.Xml;
using System.Security.Cryptography.Xml;
using System.Web;

namespace ComponentPro.Saml
{
    /// <summary>
    /// Event handler for XmlElement.SetAttribute method.
    /// </summary>
    public delegate void SetAttributeEventHandler(XmlElement element, ref string attrName, ref string attrValue, out bool cancel);

    /// <summary>
    /// Event handler of XmlElement.AppendChild method.
    /// </summary>
    public delegate XmlNode AppendChildEventHandler(XmlElement xmlParent, ref XmlNode newChild, out bool cancel);

    /// <summary>
    /// Event handler for XmlDocument.CreateElement method.
    /// </summary>
    public delegate XmlElement CreateElementEventHandler(XmlDocument doc, ref string prefix, ref string localName, ref string namespaceURI, out bool cancel);
}
