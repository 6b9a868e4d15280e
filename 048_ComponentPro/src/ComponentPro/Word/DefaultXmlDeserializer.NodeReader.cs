// Written from its callers: the node XML reader under the names the nodes' c_XT1/c_JU1 overrides call (INodeAttributeReader,
// INodeXmlReader), each handed on to the reader's own member; XmlDocumentDeserializer, which WordDocument creates to open its XML format.
using System;
using System.Drawing;
using System.Xml;

namespace ComponentPro.Word
{
    partial class DefaultXmlDeserializer
    {
        bool INodeAttributeReader.HasAttribute(string name) { return HasAttribute(name); }
        string INodeAttributeReader.c_YHE(string name) { return ReadString(name); }
        int INodeAttributeReader.ReadInt32(string name) { return ReadInt32(name); }
        float INodeAttributeReader.ReadSingle(string name) { return ReadSingle(name); }
        bool INodeAttributeReader.ReadBoolean(string name) { return ReadBoolean(name); }
        Enum INodeAttributeReader.ReadEnum(string name, Type type) { return ReadEnum(name, type); }
        Color INodeAttributeReader.ReadColor(string name) { return ReadColor(name); }

        string INodeXmlReader.LocalName { get { return LocalName; } }
        XmlNodeType INodeXmlReader.NodeType { get { return NodeType; } }
        string INodeXmlReader.c_RLW(string name) { return GetAttribute(name); }
        bool INodeXmlReader.c_YPW(Type enumType, out Enum value) { return TryReadEnumType(enumType, out value); }
        bool INodeXmlReader.ReadObject(object value) { return ReadObject(value); }
        object INodeXmlReader.ReadObject(Type type) { return ReadObject(type); }
        string INodeXmlReader.ReadElementText() { return BaseReader.ReadString(); }
        byte[] INodeXmlReader.ReadBase64() { return ReadBase64(); }
        XmlReader INodeXmlReader.BaseReader { get { return BaseReader; } }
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
