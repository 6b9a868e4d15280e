using System;

namespace ComponentPro.IO.FileSystem
{
    /// <summary>
    /// The NodeType enumeration of flags that defines the types of nodes.
    /// </summary>
    [Flags]
    public enum NodeType
    {
        None = 0,
        File = 2,
        Directory = 4,
        Link = 8,
        /// <summary>
        /// All is -1, which sets every bit, so it matches any combination of types.
        /// </summary>
        All = -1
    }
}
