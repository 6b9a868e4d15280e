/*
 * Defines binary and ASCII transfer modes, and flags that choose which item details to fetch.
 */
using System;
using System.Text;

namespace ComponentPro.IO
{
    public enum FileTransferType
    {
        Binary,
        Ascii
    }

    [Flags]
    public enum GetItemInfoParts
    {
        None = 0,
        Length = 2,
        Time = 4,

        /// <summary>
        /// All is 255, so it includes both Length and Time.
        /// </summary>
        All = 255
    }
}
