using System;

namespace ComponentPro.Net
{
    /// <summary>Defines the modes of smart path resolving.</summary>
    [Flags]
    public enum SmartPathResolvingMode
    {
        /// <summary>No smart path resolving.</summary>
        None = 0,
        /// <summary>Resolving for CDUP.</summary>
        Cdup = 1,
        /// <summary>Resolving for changing directory.</summary>
        ChangeDirectory = 2,
        /// <summary>Resolving for operations.</summary>
        Operations = 4,
        /// <summary>All modes.</summary>
        All = 255,
    }
}
