// Written from its callers: the node XML writer under the names the nodes' c_EU1/c_GU1 overrides call (INodeAttributeWriter,
// INodeElementWriter), each handed on to the writer's own member; XmlDocumentSerializer, which WordDocument creates to save its XML format.
using System;
using System.Drawing;
using System.Xml;

namespace ComponentPro.Word
{
    partial class DefaultXmlSerializer
    {
        void INodeAttributeWriter.WriteAttribute(string name, float value) { WriteAttribute(name, value); }
        void INodeAttributeWriter.WriteAttribute(string name, double value) { WriteAttribute(name, value); }
        void INodeAttributeWriter.WriteAttribute(string name, int value) { WriteAttribute(name, value); }
        void INodeAttributeWriter.WriteAttribute(string name, string value) { WriteAttribute(name, value); }
        void INodeAttributeWriter.WriteAttribute(string name, Enum value) { WriteAttribute(name, value); }
        void INodeAttributeWriter.WriteAttribute(string name, bool value) { WriteAttribute(name, value); }
        void INodeAttributeWriter.WriteAttribute(string name, Color value) { WriteAttribute(name, value); }
        void INodeAttributeWriter.WriteAttribute(string name, DateTime value) { WriteAttribute(name, value); }
        void INodeElementWriter.WriteBase64(string name, byte[] value) { WriteBase64(name, value); }
        void INodeElementWriter.WriteElementString(string name, string value) { WriteElementString(name, value); }
    }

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
