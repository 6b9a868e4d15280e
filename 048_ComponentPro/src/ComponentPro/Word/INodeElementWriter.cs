// Written from its callers (the c_GU1 overrides of the nodes): the element writer of the node XML serializer.
namespace ComponentPro.Word
{
    /// <summary>
    /// Writes a node's child elements: binary data as base64 (WriteBase64) or text (WriteElementString).
    /// </summary>
    internal interface INodeElementWriter
    {
        void WriteBase64(string name, byte[] value);

        void WriteElementString(string name, string value);
    }
}
