using System;

namespace ComponentPro.IO
{
    /// <summary>
    /// Gets information about a file transfer or properties, or directory listing.
    /// </summary>
    [Flags]
    public enum GetFileInfoParts
    {
        /// <summary>
        /// Default value to indicate to get none of the file property and information values.
        /// </summary>
        None    = 0x00,

        /// <summary>
        /// Length (size) attribute. Not updated during directory listing.
        /// </summary>
        Length  = 0x02,

        /// <summary>
        /// Last Write time attribute.
        /// </summary>
        Time    = 0x04,

        /// <summary>
        /// Length and Last Write.
        /// </summary>
        All     = 0xFF,
    }
}
