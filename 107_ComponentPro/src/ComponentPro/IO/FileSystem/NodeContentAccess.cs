using System;
using ComponentPro.IO.FileSystem;

namespace ComponentPro.IO.FileSystem
{
    /// <summary>
    /// The NodeContentAccess is a flags enumeration that specifies the access
    /// that is required to work with a node's content.
    /// </summary>	
    [Flags]
    public enum NodeContentAccess
    {
        /// <summary>
        /// These flags can be combined.
        /// </summary>
        Read = 1,
        Write = 2,
        /// <summary>
        /// ReadWrite equals Read and Write combined.
        /// </summary>
        ReadWrite = 3
    }
}
