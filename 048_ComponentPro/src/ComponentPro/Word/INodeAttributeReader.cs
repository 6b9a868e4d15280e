// Written from its callers (the c_XT1 overrides of the nodes): the attribute reader of the node XML serializer.
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>
    /// Reads a node's values from the attributes of its element: c_YT1 tells whether one is there.
    /// </summary>
    internal interface INodeAttributeReader
    {
        bool c_YT1(string name);

        string c_YHE(string name);

        int c_LW1(string name);

        float c_RW1(string name);

        bool c_SHE(string name);

        Enum c_AU1(string name, Type type);

        Color c_RLP(string name);
    }
}
