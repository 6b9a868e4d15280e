/*
 * Flag enums for node content access and node kinds; NodeType.All is -1, so every bit is set.
 */
using System;
namespace ComponentPro.IO.FileSystem
{
    [Flags]
    public enum NodeContentAccess
    {
        Read = 1,
        Write = 2,
        ReadWrite = 3
    }
    [Flags]
    public enum NodeType
    {
        None = 0,
        File = 2,
        Directory = 4,
        Link = 8,
        All = -1
    }
}
