// Written from its callers (the c_GU1 overrides of the nodes): the element writer of the node XML serializer.
namespace ComponentPro.Word
{
    /// <summary>
    /// Writes a node's child elements: binary data as base64 (c_HU1) or text (c_DY3).
    /// </summary>
    internal interface INodeElementWriter
    {
        void c_HU1(string name, byte[] value);

        void c_DY3(string name, string value);
    }
}
