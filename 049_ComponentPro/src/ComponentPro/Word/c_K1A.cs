namespace ComponentPro.Word
{
    /// <summary>
    /// The named parts a serializable node hands to the serializer (SetStoreValue: "styles", "sections", "cell-format",
    /// ...): the node's NodeSerializationInfo under the names the nodes use. Cleared (Cleared) asks the node to hand
    /// them again (SerializableNode.c_LU1) before they are next read; a new store starts with it set, and the
    /// writer sets it on each part before writing it.
    /// </summary>
    internal class c_K1A : NodeSerializationInfo
    {
    }
}
