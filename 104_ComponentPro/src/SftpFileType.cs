/*
 * Item kinds numbered from 1. No member is 0, the default value.
 */
using ComponentPro;

internal enum SftpFileType : uint
{
    Regular = 0x1U,
    Directory = 0x2U,
    Symlink = 0x3U,
    Special = 0x4U,
    Unknown = 0x5U
}
