// Written from its callers (the DOCX readers DocxDocumentReader and writers DocxPackageWriter/c_HXA/DocxPartWriter): the XML helpers of the DOCX parts, the base of the DOCX package writer.
using System.Collections.Generic;
using System.Xml;

internal class DocxXmlHelper
{
    internal const string RelationshipNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

    /// <summary>The node itself or its first descendant element with the local name, or null.</summary>
    internal static XmlNode FindElement(XmlNode node, string localName)
    {
        if (node == null) return null;
        if (node.NodeType == XmlNodeType.Element && node.LocalName == localName) return node;
        foreach (XmlNode child in node.ChildNodes)
        {
            XmlNode found = FindElement(child, localName);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>The attribute with the local name (and namespace, when one is given) of the element with the local name, or null.</summary>
    internal static XmlAttribute FindElementAttribute(XmlNode node, string elementName, string attributeName, string namespaceUri)
    {
        XmlNode element = FindElement(node, elementName);
        if (element == null || element.Attributes == null) return null;
        foreach (XmlAttribute attribute in element.Attributes)
            if (attribute.LocalName == attributeName && (namespaceUri == null || attribute.NamespaceURI == namespaceUri)) return attribute;
        return null;
    }

    /// <summary>The relationship id of the image a picture bullet shows, or null.</summary>
    internal static string GetPictureBulletImageId(XmlNode bulletNode)
    {
        XmlAttribute id = FindElementAttribute(bulletNode, "imagedata", "id", RelationshipNamespace);
        return id == null ? null : id.Value;
    }

    /// <summary>The relationship ids the node and its descendants refer to, in document order.</summary>
    internal static List<string> GetRelationshipIds(XmlNode node)
    {
        List<string> ids = new List<string>();
        Collect(node, ids);
        return ids;
    }

    private static void Collect(XmlNode node, List<string> ids)
    {
        if (node == null) return;
        if (node.Attributes != null)
            foreach (XmlAttribute attribute in node.Attributes)
                if (attribute.NamespaceURI == RelationshipNamespace) ids.Add(attribute.Value);
        foreach (XmlNode child in node.ChildNodes) Collect(child, ids);
    }
}
