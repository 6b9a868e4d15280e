/// <summary>
/// Error texts used for SCP failures. The two with {0} are format strings that expect one file name
/// argument.
/// </summary>
internal static class ScpMessages
{
    public const string NotConnected = "Not connected to the server.";
    public const string AlreadyConnecting = "Already connecting to the server.";
    public const string UnclassifiableError = "Unclassifiable SCP error.";
    public const string MissingCredentials = "Either private key or password must be specified.";
    public const string AlreadyAuthenticated = "Already authenticated to the server.";
    public const string NotAuthenticated = "Not authenticated to the server.";
    public const string UnknownStreamLength = "Unable to determine input stream length.";
    public const string ConnectionClosed = "The server has closed the connection.";
    public const string DisposedDuringOperation = "Scp object was disposed while an operation was in progress.";
    public const string UnparsableResponse = "Unparsable server response.";
    public const string FilePathExpected = "File path was expected, but directory path was specified.";
    public const string LocalFileChanged = "Local file changed while uploading.";
    public const string InvalidRemoteFileName = "File name '{0}' cannot be used in the remote filesystem.";
    public const string InvalidLocalFileName = "File name '{0}' cannot be used in the local filesystem.";
    public const string MissingName = "Missing file or directory name.";
}

namespace ComponentPro.Net
{
    #region ScpExceptionStatus

    /// <summary>
    /// Represents the exception status. 
    /// </summary>
    public enum ScpExceptionStatus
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
        /// Indicates that an error occurred when trying to establish a connection with the SCP server.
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
        /// Indicates that the data sent by the server is different from the SCP protocol. For example, the client is trying to connect to a SCP server but the port specified is incorrect and the specified port is not a SCP port.
        /// </summary>
        ServerProtocolViolation,

        /// <summary>
        /// Indicates that the operation has timed out.
        /// </summary>
        Timeout,

        /// <summary>
        /// Indicates an asynchronous transmission error.
        /// </summary>
        AsyncError,

        /// <summary>
        /// Indicates an error that is not covered by the other statuses.
        /// </summary>
        OperationFailure
    }
    #endregion ScpExceptionStatus

    #region ScpTransferState

    /// <summary>
    /// Represents the state of a Scp object.
    /// </summary>
    public enum ScpTransferState
    {
        /// <summary>
        /// Indicates that the Scp object is not busy.
        /// </summary>
        None,
        /// <summary>
        /// Indicates that a file is being uploaded to the remote server.
        /// </summary>
        Uploading,
        /// <summary>
        /// Indicates that the file is being downloaded to the local machine.
        /// </summary>
        Downloading
    }

    #endregion ScpTransferState
}
