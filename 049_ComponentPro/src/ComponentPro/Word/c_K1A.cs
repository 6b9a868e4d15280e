using System.Collections.Generic;

namespace ComponentPro.Word
{
    /// <summary>
    /// The named parts a serializable node hands to the serializer (c_SNH: "styles", "sections", "cell-format",
    /// ...), in the order they were given. c_F74 asks the node to hand them again (SerializableNode.c_LU1) before
    /// they are next read; a new store starts with it set.
    /// </summary>
    internal class c_K1A
    {
        internal bool c_F74 = true;
        private readonly List<KeyValuePair<string, object>> parts = new List<KeyValuePair<string, object>>();

        internal void c_SNH(string name, object value)
        {
            for (int i = 0; i < parts.Count; i++)
            {
                if (parts[i].Key == name)
                {
                    parts[i] = new KeyValuePair<string, object>(name, value);
                    return;
                }
            }
            parts.Add(new KeyValuePair<string, object>(name, value));
        }
    }
}
