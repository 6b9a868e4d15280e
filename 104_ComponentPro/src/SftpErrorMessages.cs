/*
 * Fixed message texts for SFTP errors, kept in one static class so that every caller shares the
 * same wording.
 */
using System.Runtime.CompilerServices;

using ComponentPro;

internal static class SftpErrorMessages {
    /// <summary>
    /// The Connect and Authenticate texts send callers to other overloads of those methods rather
    /// than naming the wrong argument.
    /// </summary>
    public const string WrongConnectionParameters = "Wrong connection parameters. Please see parameters of other Connect methods.";
    public const string WrongAuthenticationParameters = "Wrong authentication parameters. Please see parameters of other Authenticate methods.";
    public const string DisposedDuringOperation = "Sftp object was disposed while an operation was in progress.";
    public const string PrivateKeyOrPasswordRequired = "Either private key or password must be specified.";
    public const string NotConnected = "Not connected to the server.";
    public const string NotAuthenticated = "Not authenticated to the server.";
    public const string AlreadyConnecting = "Already connecting to the server.";
    public const string AlreadyAuthenticated = "Already authenticated to the server.";
    public const string GssapiTargetHostRequired = "Target host name needs to be specified for GSSAPI authentication.";
    public const string UnclassifiableError = "Unclassifiable SFTP error.";
    public const string ConnectionClosed = "The server has closed the connection.";
    public const string SingleItemNameReplyExpected = "A name reply with a single item was expected.";
    /// <summary>
    /// Contains a {0} placeholder that string.Format fills in; used as plain text, it would show
    /// the braces literally. UnsupportedReply and InvalidMessageLength work the same way.
    /// </summary>
    public const string UnexpectedReply = "Unexpected reply {0} was received.";
    public const string UnsupportedReply = "Unsupported reply {0} was received.";
    public const string UnknownRequestReply = "Reply for an unknown request was received.";
    public const string InvalidMessageLength = "Message with invalid length {0} was received.";
    public const string NoSuchDirectory = "No such directory.";
    public const string NoSuchFile = "No such file.";
    public const string SingleFileRawNameNotSupported = "Server doesn't support retrieving ListRawName for single file, use GetItemInfo method instead.";
    /// <summary>
    /// Same text as the IOException thrown by SftpStream.Seek, which writes the string inline
    /// rather than using this constant.
    /// </summary>
    public const string SeekBeforeBeginning = "An attempt was made to move the position before the beginning of the stream.";
    public const string OperationNotSupported = "The requested operation is not supported.";
    public const string WsFtpWorkaroundFailed = "Cannot apply a workaround for the WS_FTP SFTPv3 bug that transmits wrong number of bytes for directory listing.";
}
