// Written from its callers (the c_EU1 overrides of the nodes): the attribute writer of the node XML serializer.
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>
    /// Writes a node's values as attributes of its element (c_FU1: name and value).
    /// </summary>
    internal interface INodeAttributeWriter
    {
        void c_FU1(string name, float value);

        void c_FU1(string name, double value);

        void c_FU1(string name, int value);

        void c_FU1(string name, string value);

        void c_FU1(string name, Enum value);

        void c_FU1(string name, bool value);

        void c_FU1(string name, Color value);

        void c_FU1(string name, DateTime value);
    }
}
