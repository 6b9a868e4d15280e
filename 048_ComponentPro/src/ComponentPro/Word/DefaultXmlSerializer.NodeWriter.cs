// Written from its callers: XmlDocumentSerializer, which WordDocument creates to save its XML format. The node XML writer
// implements the names the nodes' c_EU1/c_GU1 overrides call (INodeAttributeWriter, INodeElementWriter) with its own members.
using System.Drawing;
using System.Xml;

namespace ComponentPro.Word
{
    /// <summary>
    /// Writes a document (or any serializable node) as the root element of the XML format.
    /// </summary>
    internal class XmlDocumentSerializer : DefaultXmlSerializer
    {
        internal XmlDocumentSerializer(XmlWriter writer) : base(writer)
        {
        }

        internal void c_HPC(SerializableNode node)
        {
            Serialize(node);
        }

        // Writes an image that has no stored bytes (Background's picture) as a base64 "image" element.
        internal void c_CWW(Image image)
        {
            WriteImage(image);
        }
    }
}
