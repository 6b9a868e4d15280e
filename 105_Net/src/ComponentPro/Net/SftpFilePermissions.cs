/*
 * POSIX permission bits as combinable flags; each value equals its standard mode bit.
 */
using System;

namespace ComponentPro.Net
{
    /// <summary>POSIX permissions of an SFTP item.</summary>
    [Flags]
    public enum SftpFilePermissions
    {
        OthersExecute = 1,
        OthersWrite = 2,
        OthersRead = 4,
        GroupExecute = 8,
        GroupWrite = 16,
        GroupRead = 32,
        OwnerExecute = 64,
        /// <summary>
        /// Example: OwnerRead|OwnerWrite|GroupRead|OthersRead = 256+128+32+4 = 420, octal 644.
        /// </summary>
        OwnerWrite = 128,
        OwnerRead = 256,
        Sticky = 512,
        SetGid = 1024,
        SetUid = 2048,
    }
}
