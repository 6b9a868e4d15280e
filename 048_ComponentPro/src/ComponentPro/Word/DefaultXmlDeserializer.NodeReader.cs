// Written from its callers: the node XML reader under the names the nodes' c_XT1/c_JU1 overrides call (INodeAttributeReader,
// INodeXmlReader), each handed on to the reader's own member; XmlDocumentDeserializer, which WordDocument creates to open its XML format.
using System;
using System.Drawing;
using System.Xml;

namespace ComponentPro.Word
{
    partial class DefaultXmlDeserializer
    {
        bool INodeAttributeReader.c_YT1(string name) { return HasAttribute(name); }
        string INodeAttributeReader.c_YHE(string name) { return ReadString(name); }
        int INodeAttributeReader.c_LW1(string name) { return ReadInt32(name); }
        float INodeAttributeReader.c_RW1(string name) { return ReadSingle(name); }
        bool INodeAttributeReader.c_SHE(string name) { return ReadBoolean(name); }
        Enum INodeAttributeReader.c_AU1(string name, Type type) { return ReadEnum(name, type); }
        Color INodeAttributeReader.c_RLP(string name) { return ReadColor(name); }

        string INodeXmlReader.c_KU1 { get { return LocalName; } }
        XmlNodeType INodeXmlReader.c_FX1 { get { return NodeType; } }
        string INodeXmlReader.c_RLW(string name) { return GetAttribute(name); }
        bool INodeXmlReader.c_YPW(Type enumType, out Enum value) { return TryReadEnumType(enumType, out value); }
        bool INodeXmlReader.c_EV4(object value) { return ReadObject(value); }
        object INodeXmlReader.c_EV4(Type type) { return ReadObject(type); }
        string INodeXmlReader.c_EY3() { return BaseReader.ReadString(); }
        byte[] INodeXmlReader.c_MU1() { return ReadBase64(); }
        XmlReader INodeXmlReader.c_DX1 { get { return BaseReader; } }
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
