// Written from its callers: the node XML reader under the names the nodes' c_XT1/c_JU1 overrides call (c_D1A,
// c_F1A), each handed on to the reader's own member; XmlDocumentDeserializer, which WordDocument creates to open its XML format.
using System;
using System.Drawing;
using System.Xml;

namespace ComponentPro.Word
{
    partial class DefaultXmlDeserializer
    {
        bool c_D1A.c_YT1(string name) { return HasAttribute(name); }
        string c_D1A.c_YHE(string name) { return ReadString(name); }
        int c_D1A.c_LW1(string name) { return ReadInt32(name); }
        float c_D1A.c_RW1(string name) { return ReadSingle(name); }
        bool c_D1A.c_SHE(string name) { return ReadBoolean(name); }
        Enum c_D1A.c_AU1(string name, Type type) { return ReadEnum(name, type); }
        Color c_D1A.c_RLP(string name) { return ReadColor(name); }

        string c_F1A.c_KU1 { get { return LocalName; } }
        XmlNodeType c_F1A.c_FX1 { get { return NodeType; } }
        string c_F1A.c_RLW(string name) { return GetAttribute(name); }
        bool c_F1A.c_YPW(Type enumType, out Enum value) { return TryReadEnumType(enumType, out value); }
        bool c_F1A.c_EV4(object value) { return ReadObject(value); }
        object c_F1A.c_EV4(Type type) { return ReadObject(type); }
        string c_F1A.c_EY3() { return BaseReader.ReadString(); }
        byte[] c_F1A.c_MU1() { return ReadBase64(); }
        XmlReader c_F1A.c_DX1 { get { return BaseReader; } }
        c_D1A c_F1A.c_Q34 { get { return Deserializer; } }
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
