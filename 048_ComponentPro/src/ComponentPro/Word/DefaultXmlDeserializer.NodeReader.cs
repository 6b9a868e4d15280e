// Written from its callers: the node XML reader under the names the nodes' c_XT1/c_JU1 overrides call (INodeAttributeReader,
// INodeXmlReader) where they differ from the reader's own members, which implement the others; XmlDocumentDeserializer,
// which WordDocument creates to open its XML format.
using System;
using System.Xml;

namespace ComponentPro.Word
{
    partial class DefaultXmlDeserializer
    {
        string INodeAttributeReader.c_YHE(string name) { return ReadString(name); }

        string INodeXmlReader.c_RLW(string name) { return GetAttribute(name); }
        bool INodeXmlReader.c_YPW(Type enumType, out Enum value) { return TryReadEnumType(enumType, out value); }
        string INodeXmlReader.ReadElementText() { return BaseReader.ReadString(); }
        INodeAttributeReader INodeXmlReader.c_Q34 { get { return Deserializer; } }
    }

    /// <summary>
    /// Reads a document (or any serializable node) from the root element of the XML format.
    /// </summary>
    internal class XmlDocumentDeserializer : DefaultXmlDeserializer
    {
        internal XmlDocumentDeserializer(XmlReader reader) : base(reader)
        {
        }

        internal void c_FPC(SerializableNode node)
        {
            Deserialize(node);
        }
    }
}
