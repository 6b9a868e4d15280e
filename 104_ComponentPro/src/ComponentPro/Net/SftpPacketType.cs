/*
 * Byte codes for SFTP packet kinds, in three groups: 1 to 23, 101 to 105, and the extended pair
 * 200 and 201.
 */
using ComponentPro;

namespace ComponentPro.Net
{
    internal enum SftpPacketType : byte
    {
	FXP_INIT = 0x01,
	FXP_VERSION = 0x02,
	FXP_OPEN = 0x03,
	FXP_CLOSE = 0x04,
	FXP_READ = 0x05,
	FXP_WRITE = 0x06,
	FXP_LSTAT = 0x07,
	FXP_FSTAT = 0x08,
	FXP_SETSTAT = 0x09,
	FXP_FSETSTAT = 0x0A,
	FXP_OPENDIR = 0x0B,
	FXP_READDIR = 0x0C,
	FXP_REMOVE = 0x0D,
	FXP_MKDIR = 0x0E,
	FXP_RMDIR = 0x0F,
	FXP_REALPATH = 0x10,
	FXP_STAT = 0x11,
	FXP_RENAME = 0x12,
	FXP_READLINK = 0x13,
	FXP_SYMLINK = 0x14,
	FXP_LINK = 0x15,
	FXP_BLOCK = 0x16,
	FXP_UNBLOCK = 0x17,
	FXP_STATUS = 0x65,
	FXP_HANDLE = 0x66,
	FXP_DATA = 0x67,
	FXP_NAME = 0x68,
	FXP_ATTRS = 0x69,
	FXP_EXTENDED = 0xC8,
	FXP_EXTENDED_REPLY = 0xC9
    }
}
