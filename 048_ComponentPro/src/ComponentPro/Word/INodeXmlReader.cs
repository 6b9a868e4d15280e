using System;
using System.Xml;

#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// This is a read cursor over XML. c_FX1 gives the node type at the current position, and c_DX1
    /// exposes the XmlReader underneath.
    /// </summary>
    internal interface INodeXmlReader
    {
        string c_KU1 { get; }

        XmlNodeType c_FX1 { get; }

        string c_RLW(string name);

        /// <summary>
        /// Reports through its return value whether the current content could be read as a member
        /// of enumType. When it returns true, the value is in the out parameter.
        /// </summary>
        bool c_YPW(Type enumType, out Enum value);

        bool c_EV4(object value);

        object c_EV4(Type type);

        string c_EY3();

        byte[] c_MU1();

        XmlReader c_DX1 { get; }

        INodeAttributeReader c_Q34 { get; }
    }
}
