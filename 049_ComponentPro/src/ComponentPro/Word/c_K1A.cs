namespace ComponentPro.Word
{
    /// <summary>
    /// The named parts a serializable node hands to the serializer (c_SNH: "styles", "sections", "cell-format",
    /// ...): the node's NodeSerializationInfo under the names the nodes use. c_F74 (Cleared) asks the node to hand
    /// them again (SerializableNode.c_LU1) before they are next read; a new store starts with it set, and the
    /// writer sets it on each part before writing it.
    /// </summary>
    internal class c_K1A : NodeSerializationInfo
    {
        internal bool c_F74
        {
            get { return Cleared; }
            set { Cleared = value; }
        }

        internal void c_SNH(string name, object value)
        {
            SetStoreValue(name, value);
        }
    }
}
