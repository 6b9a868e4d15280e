// Written from its callers (the c_XT1 overrides of the nodes): the attribute reader of the node XML serializer.
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>
    /// Reads a node's values from the attributes of its element: HasAttribute tells whether one is there.
    /// </summary>
    internal interface INodeAttributeReader
    {
        bool HasAttribute(string name);

        string c_YHE(string name);

        int ReadInt32(string name);

        float ReadSingle(string name);

        bool ReadBoolean(string name);

        Enum ReadEnum(string name, Type type);

        Color ReadColor(string name);
    }
}
