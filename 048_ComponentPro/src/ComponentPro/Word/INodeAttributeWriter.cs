// Written from its callers (the c_EU1 overrides of the nodes): the attribute writer of the node XML serializer.
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>
    /// Writes a node's values as attributes of its element (WriteAttribute: name and value).
    /// </summary>
    internal interface INodeAttributeWriter
    {
        void WriteAttribute(string name, float value);

        void WriteAttribute(string name, double value);

        void WriteAttribute(string name, int value);

        void WriteAttribute(string name, string value);

        void WriteAttribute(string name, Enum value);

        void WriteAttribute(string name, bool value);

        void WriteAttribute(string name, Color value);

        void WriteAttribute(string name, DateTime value);
    }
}
