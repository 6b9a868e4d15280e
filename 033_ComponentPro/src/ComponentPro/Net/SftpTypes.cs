/*
 * Declares the enums and constants shared by the SFTP and SCP code: packet types, attribute flags,
 * status codes, permission and file-type bits, exception categories and message texts. Several
 * numbered enums are matched against protocol values or cast directly, so their members must keep
 * their numbers. SftpException relies on SftpErrorCode members 1–8 matching SshFxStatus 1–8.
 * IByteSource describes a minimal read source.
 */
using System;
using System.ComponentModel;

namespace ComponentPro.Net {
    /// <summary>
    /// Type byte of each SFTP packet: 1 to 23 are client requests, 101 to 105 are server replies,
    /// and 200 and 201 are extended messages.
    /// </summary>
    internal enum SftpPacketType : byte {
        Init = 1,                       // 0x01 = 1
        Version = 2,                    // 0x02 = 2
        Open = 3,                       // 0x03 = 3
        Close = 4,                      // 0x04 = 4
        Read = 5,                       // 0x05 = 5
        Write = 6,                      // 0x06 = 6
        Lstat = 7,                      // 0x07 = 7
        Fstat = 8,                      // 0x08 = 8
        Setstat = 9,                    // 0x09 = 9
        Fsetstat = 10,                  // 0x0a = 10
        Opendir = 11,                   // 0x0b = 11
        Readdir = 12,                   // 0x0c = 12
        Remove = 13,                    // 0x0d = 13
        Mkdir = 14,                     // 0x0e = 14
        Rmdir = 15,                     // 0x0f = 15
        Realpath = 16,                  // 0x10 = 16
        Stat = 17,                      // 0x11 = 17
        Rename = 18,                    // 0x12 = 18
        Readlink = 19,                  // 0x13 = 19
        Symlink = 20,                   // 0x14 = 20
        SetExtended = 21,               // 0x15 = 21
        Block = 22,                     // 0x16 = 22
        Unblock = 23,                   // 0x17 = 23

        Status = 101,                   // 0x65 = 101
        Handle = 102,                   // 0x66 = 102
        Data = 103,                     // 0x67 = 103
        Name = 104,                     // 0x68 = 104
        Attributes = 105,               // 0x69 = 105

        // Extended
        Unsupported = 200,              // 0xc8 = 200
        FileData = 201,                 // 0xc9 = 201
    }

    internal enum SshFileXferCharsetType {
        Unknown = 0,
        Utf8 = 1
    }

    /// <summary>
    /// Hidden from the property grid and IntelliSense. Members take implicit values from 0, so
    /// inserting one in the middle renumbers every member after it.
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    public enum SftpServerBrand {
        Unknown,
        OpenSsh,
        GlobalScapeOld,
        WeOnlyDo1,
        WeOnlyDo2,
        ShellFtp,
        BitVise34,
        WsFtp,
        CoreFTP,
        JScape,
        ModSftp,
        GlobalScapeNew,
        BitVise5,
        VShell,
        AxwaySecureTransport,
        PSFTPd,
        Titan,
        Tectica,
        CproField17
    }

    /// <summary>
    /// AcModTime and AccessTime share bit 3. Default leaves out Acl, SubsecondTimes and Extended,
    /// while All includes them. Extended is the top bit, 0x80000000, which needs the uint base
    /// type.
    /// </summary>
    internal enum SshFileXferAttrFlags : uint {
        None = 0,
        SizeOrAllocSize = (1 << 0),
        UidGid = (1 << 1),
        Perms = (1 << 2),
        AcModTime = (1 << 3),
        AccessTime = (1 << 3),
        CreateTime = (1 << 4),
        ModifyTime = (1 << 5),
        Acl = (1 << 6),
        OwnerGroup = (1 << 7),
        SubsecondTimes = (1 << 8),
        Extended = 0x80000000,

        Default = SizeOrAllocSize | UidGid | Perms | AcModTime | CreateTime | ModifyTime | OwnerGroup,
        All = SizeOrAllocSize | UidGid | Perms | AcModTime | CreateTime | ModifyTime | Acl | OwnerGroup | SubsecondTimes | Extended
    }

    /// <summary>
    /// Item type codes 1 to 5, held as uint values.
    /// </summary>
    internal enum SshFileXferType : uint {
        Regular = 1,
        Directory = 2,
        Symlink = 3,
        Special = 4,
        Unknown = 5
    }

    /// <summary>
    /// Single-byte SCP markers: 0, 1 and 2 are response codes, and the rest are the ASCII letters
    /// that start file, directory, end-of-directory and time lines.
    /// </summary>
    internal enum ScpMessageType : byte {
        Ok = 0,
        Warning = 1,
        Error = 2,
        File = (byte)'C',
        Directory = (byte)'D',
        EndDirectory = (byte)'E',
        Time = (byte)'T'
    }

    /// <summary>
    /// Bits follow the low 12 bits of a POSIX mode. For example, OwnerRead | OwnerWrite | GroupRead
    /// | OthersRead is 256 + 128 + 32 + 4 = 420, octal 644.
    /// </summary>
    [Flags]
    public enum SftpFilePermissions {
        OthersExecute = (1 << 0),
        OthersWrite = (1 << 1),
        OthersRead = (1 << 2),
        GroupExecute = (1 << 3),
        GroupWrite = (1 << 4),
        GroupRead = (1 << 5),
        OwnerExecute = (1 << 6),
        OwnerWrite = (1 << 7),
        OwnerRead = (1 << 8),
        Sticky = (1 << 9),
        SetGid = (1 << 10),
        SetUid = (1 << 11),
    }

    /// <summary>
    /// Values equal the POSIX file-type field of a mode, the bits under mask 0xF000; for example, a
    /// directory is 0x4000. Unknown is 0.
    /// </summary>
    public enum SftpFileType {
        Unknown,
        CharacterDevice = 0x2000,
        Directory = 0x4000,
        BlockDevice = 0x6000,
        RegularFile = 0x8000,
        Symlink = 0xA000,
        Socket = 0xC000,
    }

    /// <summary>
    /// ConfigureException maps each member to a NetworkExceptionStatus by name; Unsupported has no
    /// case there and becomes UnknownError.
    /// </summary>
    public enum SftpExceptionStatus {
        ConnectionFailed,
        ConnectionClosed,
        SocketError,
        UnknownHost,
        ProtocolError,
        UnknownProxyHost,
        UnknownError,
        InvalidResponse,
        Timeout,
        OperationFailed,
        Unsupported,
    }

    /// <summary>
    /// Numeric values matter here: GetErrorCode casts a protocol code straight to this type, so
    /// EndOfFile through UnsupportedOperation must stay at 1 to 8.
    /// </summary>
    public enum SftpErrorCode {
        UnknownError,
        EndOfFile,
        NoSuchFile,
        PermissionDenied,
        Failure,
        BadMessage,
        NoConnection,
        ConnectionLost,
        UnsupportedOperation,
    }

    public enum ScpExceptionStatus {
        ConnectionFailed,
        ConnectionClosed,
        SocketError,
        UnknownHost,
        ProtocolError,
        UnknownProxyHost,
        UnknownError,
        InvalidResponse,
        Timeout,
        AsyncError,
        OperationFailed,
    }

    /// <summary>
    /// Status codes carried in SFTP status replies. Codes 9 to 13 have no SftpErrorCode of their
    /// own and are folded by GetErrorCode.
    /// </summary>
    internal enum SshFxStatus : uint {
        Ok = 0,
        Eof = 1,
        NoSuchFile = 2,
        PermissionDenied = 3,
        Failure = 4,
        BadMessage = 5,
        NoConnection = 6,
        ConnectionLost = 7,
        OpUnsupported = 8,
        InvalidHandle = 9,
        NoSuchPath = 10,
        FileAlreadyExists = 11,
        WriteProtect = 12,
        NoMedia = 13,
    }

    /// <summary>
    /// Fixed message texts; the three containing {0} are format strings that need one argument.
    /// </summary>
    internal static class SftpStreamResources {
        public const string NotConnectedMessage = "Not connected to the server.";

        public const string NotAuthenticatedMessage = "Not authenticated to the server.";

        public const string AlreadyConnectingMessage = "Already connecting to the server.";

        public const string AlreadyAuthenticatedMessage = "Already authenticated to the server.";

        public const string ConnectionArgumentsMessage = "Wrong connection parameters. Please see parameters of other Connect methods.";

        public const string AuthenticationArgumentsMessage = "Wrong authentication parameters. Please see parameters of other Authenticate methods.";

        public const string ObjectDisposedMessage = "Sftp object was disposed while an operation was in progress.";

        public const string DirectoryNotFoundMessage = "No such directory.";

        public const string FileNotFoundMessage = "No such file.";

        public const string CannotSupportSingleFileMessage = "Server doesn't support retrieving ListRawName for single file, use GetItemInfo method instead.";

        public const string SigningKeyNotSpecifiedMessage = "Either private key or password must be specified.";

        public const string GssapiHostNameNotSpecifiedMessage = "Target host name needs to be specified for GSSAPI authentication.";

        public const string UnclassifiableErrorMessage = "Unclassifiable SFTP error.";

        public const string ConnectionClosedMessage = "The server has closed the connection.";

        public const string NameReplyHasSingleItemExpectedMessage = "A name reply with a single item was expected.";

        public const string UnexpectedReplyMessage = "Unexpected reply {0} was received.";

        public const string UnsupportedReplyMessage = "Unsupported reply {0} was received.";

        public const string UnknownRequestMessage = "Reply for an unknown request was received.";

        public const string WrongPacketLengthMessage = "Message with invalid length {0} was received.";

        public const string CannotMoveToInvalidPositionMessage = "An attempt was made to move the position before the beginning of the stream.";

        public const string OperationNotSupportedMessage = "The requested operation is not supported.";

        public const string NotApplicableToWsFtpMessage = "Cannot apply a workaround for the WS_FTP SFTPv3 bug that transmits wrong number of bytes for directory listing.";
    }

    /// <summary>
    /// Combinable flags, with None as 0 for no conditions.
    /// </summary>
    [Flags]
    internal enum SftpPathMode {
        None = 0,
        NoFile = (1 << 0),
        File = (1 << 1),
        NoDirectory = (1 << 2),
        Directory = (1 << 3),
        NoSymlink = (1 << 4),
        Symlink = (1 << 5),
        Exists = (1 << 6),
    }

    /// <summary>
    /// Takes a buffer, an offset and a count and returns an int, the same shape as Stream.Read.
    /// </summary>
    internal interface IByteSource {
        int Read(byte[] data, int offset, int count);
    }
}
