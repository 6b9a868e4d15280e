using System;
using System.Xml;

#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// This is a read cursor over XML. NodeType gives the node type at the current position, and BaseReader
    /// exposes the XmlReader underneath.
    /// </summary>
    internal interface INodeXmlReader
    {
        string LocalName { get; }

        XmlNodeType NodeType { get; }

        string c_RLW(string name);

        /// <summary>
        /// Reports through its return value whether the current content could be read as a member
        /// of enumType. When it returns true, the value is in the out parameter.
        /// </summary>
        bool c_YPW(Type enumType, out Enum value);

        bool ReadObject(object value);

        object ReadObject(Type type);

        string ReadElementText();

        byte[] ReadBase64();

        XmlReader BaseReader { get; }

        INodeAttributeReader c_Q34 { get; }
    }
}
