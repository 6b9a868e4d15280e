using System;

/// <summary>
/// Error texts used for SFTP failures. The entries with {0} are format strings that take one
/// argument.
/// </summary>
internal static class SftpMessages
{
    public const string WrongConnectionParameters = "Wrong connection parameters. This method is intentionally for internal use only. Please use other Connect methods.";
    public const string DisposedDuringOperation = "Sftp object was disposed while an operation was in progress.";
    public const string MissingCredentials = "Either private key or password must be specified.";
    public const string NotConnected = "Not connected to the server.";
    public const string NotAuthenticated = "Not authenticated to the server.";
    public const string AlreadyConnecting = "Already connecting to the server.";
    public const string AlreadyAuthenticated = "Already authenticated to the server.";
    public const string MissingGssapiTargetHost = "Target host name needs to be specified for GSSAPI authentication.";
    public const string UnclassifiableError = "Unclassifiable SFTP error.";
    public const string ConnectionClosed = "The server has closed the connection.";
    public const string SingleNameItemExpected = "A name reply with a single item was expected.";
    public const string UnexpectedReply = "Unexpected reply {0} was received.";
    public const string UnsupportedReply = "Unsupported reply {0} was received.";
    public const string UnknownRequestReply = "Reply for an unknown request was received.";
    public const string InvalidMessageLength = "Message with invalid length {0} was received.";
    public const string NoSuchDirectory = "No such directory.";
    public const string NoSuchFile = "No such file.";
    public const string ListRawNameUnsupported = "Server doesn't support retrieving ListRawName for single file, use GetFileInfo method instead.";
    /// <summary>
    /// This is thrown by SftpStream.Seek when the computed position would be negative.
    /// </summary>
    public const string SeekBeforeBegin = "An attempt was made to move the position before the beginning of the stream.";
    public const string OperationNotSupported = "The requested operation is not supported.";
    public const string WsFtpWorkaroundUnavailable = "Cannot apply a workaround for the WS_FTP SFTPv3 bug that transmits wrong number of bytes for directory listing.";
}

namespace ComponentPro.Net
{
    #region delegates

    /// <summary>
    /// Represents the method that will handle the SftpListItemReceived event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A SftpListItemReceivedEventArgs that contains the event data.</param>
    public delegate void SftpListItemReceivedEventHandler(object sender, SftpListItemReceivedEventArgs e);

    #endregion delegates

    #region SftpExceptionStatus

    /// <summary>
    /// Represents the exception status. 
    /// </summary>
    public enum SftpExceptionStatus
    {
        /// <summary>
        /// Indicates that there was a connection failure.
        /// </summary>
        ConnectionFailed,

        /// <summary>
        /// Indicates that the connection has been closed by the server.
        /// </summary>
        ConnectionClosed,

        /// <summary>
        /// Indicates that a socket error has occurred.
        /// </summary>
        SocketError,

        /// <summary>
        /// Indicates the specified server is unknown.
        /// </summary>
        UnknownHost,

        /// <summary>
        /// Indicates that an error occurred when trying to establish a connection with the SFTP server.
        ///  For example, key-odd.
        /// </summary>
        ProtocolError,

        /// <summary>
        /// Indicates the specified proxy server is unknown.
        /// </summary>
        UnknownProxyHost,

        /// <summary>
        /// Indicates that an unknown error occurred.
        /// </summary>
        UnknownError,

        /// <summary>
        /// Indicates that the data sent by the server is invalid.
        /// </summary>
        InvalidResponse,

        /// <summary>
        /// Indicates that the operation has timed out.
        /// </summary>
        Timeout,

        /// <summary>
        /// Indicates that the requested operation cannot be completed.
        /// </summary>
        OperationFailed,

        /// <summary>
        /// Indicates that the requested operation is not supported.
        /// </summary>
        Unsupported
    }

    #endregion SftpExceptionStatus

    #region SftpFileType

    /// <summary>
    /// Represents the file type.
    /// </summary>
    public enum SftpFileType
    {
        /// <summary>
        /// Indicates that the file type is unknown.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Indicates that the file type is character device.
        /// </summary>
        CharacterDevice = 0x2000,
        /// <summary>
        /// Indicates that the file type is directory.
        /// </summary>
        Directory = 0x4000,
        /// <summary>
        /// Indicates that the file type is block device.
        /// </summary>
        BlockDevice = 0x6000,
        /// <summary>
        /// Indicates that the file type is regular file.
        /// </summary>
        RegularFile = 0x8000,
        /// <summary>
        /// Indicates that the file type is symbolic link.
        /// </summary>
        Symlink = 0xa000,
        /// <summary>
        /// Indicates that the file type is sock stream.
        /// </summary>
        Socket = 0xc000,
    }

    #endregion SftpFileType

    #region SftpFilePermissions

    /// <summary>
    /// Represents the file access privilege.
    /// </summary>
    [Flags]
    public enum SftpFilePermissions
    {
        /// <summary>
        /// When set, indicates that others have execute permission.
        /// </summary>
        OthersExecute = 0x0001,
        /// <summary>
        /// When set, indicates that others have write permission.
        /// </summary>
        OthersWrite = 0x0002,
        /// <summary>
        /// When set, indicates that others have read permission.
        /// </summary>
        OthersRead = 0x0004,

        /// <summary>
        /// When set, indicates that the group has execute permission.
        /// </summary>
        GroupExecute = 0x0008,
        /// <summary>
        /// When set, indicates that the group has write permission.
        /// </summary>
        GroupWrite = 0x0010,
        /// <summary>
        /// When set, indicates that the group has read permission.
        /// </summary>
        GroupRead = 0x0020,

        /// <summary>
        /// When set, indicates that the owner has execute permission.
        /// </summary>
        OwnerExecute = 0x0040,
        /// <summary>
        /// When set, indicates that the owner has write permission.
        /// </summary>
        OwnerWrite = 0x0080,
        /// <summary>
        /// When set, indicates that the owner has read permission.
        /// </summary>
        OwnerRead = 0x0100,

        /// <summary>
        /// Indicates that the sticky bit is set.
        /// </summary>
        Sticky = 0x0200,
        /// <summary>
        /// When set, indicates that the group ID will be set on execution. 
        /// </summary>
        SetGid = 0x0400,
        /// <summary>
        /// When set, indicates that the UID will be set on execution. 
        /// </summary>
        SetUid = 0x0800,
    }

    #endregion SftpFilePermissions
}
