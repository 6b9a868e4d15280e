/// <summary>
/// Constant message texts for SFTP failures: wrong connection or authentication parameters, missing
/// key or password, connection and authentication state, disposal during an operation, bad or
/// unexpected server replies, missing files or directories, seeking before a stream's start,
/// unsupported operations and a failed WS_FTP listing workaround. Three of them, UnexpectedReply,
/// UnsupportedReply and InvalidMessageLength, contain a {0} placeholder and need a format call to
/// fill in the reply or length; used directly, they would show the literal {0}. The rest are
/// complete sentences used as given.
/// </summary>
internal static class SftpMessages
{
	public const string WrongConnectionParameters = "Wrong connection parameters. Please see parameters of other Connect methods.";

	public const string WrongAuthenticationParameters = "Wrong authentication parameters. Please see parameters of other Authenticate methods.";

	public const string ObjectDisposed = "Sftp object was disposed while an operation was in progress.";

	public const string KeyOrPasswordRequired = "Either private key or password must be specified.";

	public const string NotConnected = "Not connected to the server.";

	public const string NotAuthenticated = "Not authenticated to the server.";

	public const string AlreadyConnecting = "Already connecting to the server.";

	public const string AlreadyAuthenticated = "Already authenticated to the server.";

	public const string GssapiHostRequired = "Target host name needs to be specified for GSSAPI authentication.";

	public const string UnclassifiableError = "Unclassifiable SFTP error.";

	public const string ConnectionClosedByServer = "The server has closed the connection.";

	public const string SingleNameExpected = "A name reply with a single item was expected.";

	public const string UnexpectedReply = "Unexpected reply {0} was received.";

	public const string UnsupportedReply = "Unsupported reply {0} was received.";

	public const string UnknownRequestReply = "Reply for an unknown request was received.";

	public const string InvalidMessageLength = "Message with invalid length {0} was received.";

	public const string NoSuchDirectory = "No such directory.";

	public const string NoSuchFile = "No such file.";

	public const string ListRawNameNotSupported = "Server doesn't support retrieving ListRawName for single file, use GetItemInfo method instead.";

	public const string SeekBeforeBegin = "An attempt was made to move the position before the beginning of the stream.";

	public const string OperationNotSupported = "The requested operation is not supported.";

	public const string WsFtpListingWorkaroundFailed = "Cannot apply a workaround for the WS_FTP SFTPv3 bug that transmits wrong number of bytes for directory listing.";
}
