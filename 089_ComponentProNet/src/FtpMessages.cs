/// <summary>
/// Holds the message strings for FTP errors as compile-time constants, which the compiler copies
/// into each place that uses them. A few contain a {0} slot and must be filled with string.Format
/// before use. Some of the same texts are also written out as separate literals in FtpWebRequest.
/// </summary>
internal class FtpMessages
{
	public const string ItemExistenceNotSupported = "This FTP file system does not support necessary commands to determine whether this FTP item exists or not.";

	public const string NullProxy = "Cannot set null proxy.";

	public const string UnknownListingType = "Unknown listing type.";

	public const string DifferentPortNotAccepted = "Cannot accept a different port in the address.";

	public const string ResponseTooLong = "FTP response is too long.";

	/// <summary>
	/// The {0} slot must be filled through string.Format with one argument. Without that, the
	/// braces appear literally in the message.
	/// </summary>
	public const string InvalidResponse = "Invalid FTP response ({0}).";

	public const string InvalidCode = "Invalid FTP code.";

	public const string DisposedDuringOperation = "Ftp object was disposed while an operation was in progress.";

	public const string ObjectDisposed = "Ftp object was disposed.";

	public const string AbortTimeoutExceeded = "Abort timeout exceeded.";

	public const string TimeoutExceeded = "Timeout exceeded.";

	public const string ActiveModeConnectionTimeout = "The server was probably unable to establish the active mode data connection in the desired time.";

	public const string OperationAborted = "The operation was aborted.";

	public const string InvalidTransferType = "Invalid transfer type.";

	public const string InvalidItemType = "Invalid item type.";

	public const string InvalidItemFormat = "Invalid item format.";

	public const string InvalidProxyType = "Invalid proxy type.";

	public const string NonTcpControlChannel = "Cannot transfer data with the FTP control channel running over a non-TCP socket.";

	public const string UnexpectedUploadSuccess = "Unexpected success response was received from the server even though the upload is still in progress.";

	public const string NotConnected = "Not connected to the server.";

	public const string AlreadyConnected = "Already connected to the server.";

	/// <summary>
	/// The {0} slot takes the name of the current state, for example "Cannot flush control
	/// connection because the Ftp object is in 'Sending' state."
	/// </summary>
	public const string CannotFlushInState = "Cannot flush control connection because the Ftp object is in '{0}' state.";

	public const string PreviousResponseNotReceived = "The response for the previous command was not received. The previous command was probably timed out. You may want to reconnect or call the Flush method to clear the current Sending or Reading state.";

	public const string NoResponseExpected = "No response from the server is expected.";

	public const string ObjectLocked = "Cannot do another operation because the Ftp object is locked by another operation which is still in progress.";

	public const string ObjectNotLocked = "Ftp object is not locked.";

	/// <summary>
	/// Has exactly the same text as InvalidTransferType. The two are separate constants, so editing
	/// one does not change the other.
	/// </summary>
	public const string InvalidTransferTypeValue = "Invalid transfer type.";

	/// <summary>
	/// The {0} slot takes the name of the command whose reply could not be parsed.
	/// </summary>
	public const string UnparsableResponse = "Unable to parse server response to {0} command.";

	public const string UnclassifiableError = "Unclassifiable FTP error.";

	public const string ServerClosedConnection = "The server has closed the connection.";

	public const string ReceiveError = "Error while receiving response from the server.";

	public const string SendError = "Error while sending request to the server.";

	public const string TransferError = "Error while transferring data.";

	public const string SeekNotSupported = "This stream does not support seek operations.";

	public const string ReadNotSupported = "This stream does not support reading.";

	public const string WriteNotSupported = "This stream does not support writing.";

	public const string StreamClosed = "Stream is closed.";

	/// <summary>
	/// FtpWebRequest.ContentLength builds this same text from its own literal, not from this
	/// constant. Editing the text here does not change the message that property throws.
	/// </summary>
	public const string WebRequestNotSupported = "FtpWebRequest does not support {0}.";

	/// <summary>
	/// The Method setter of FtpWebRequest throws this text from its own literal, so the two copies
	/// must be edited together to stay alike.
	/// </summary>
	public const string UnsupportedVerb = "Unsupported verb-type.";

	/// <summary>
	/// The same text appears as a literal in FtpWebRequest's GetRequestStream,
	/// BeginGetRequestStream and GetResponse, which do not read this constant.
	/// </summary>
	public const string CannotSendDataWithVerb = "Cannot send data with this verb-type.";

	/// <summary>
	/// EnsureNoPendingOperation in FtpWebRequest throws a literal with the same wording rather than
	/// this constant.
	/// </summary>
	public const string PropertyWhileOperationPending = "Cannot set the property while operation is pending.";

	public const string OperationNotSupported = "The requested operation is not supported.";

	public const string NotLoggedOn = "Not logged on.";

	public const string UnsupportedBlockDescriptor = "Unsupported block descriptor.";

	public const string NoWelcomeMessage = "The server does not response with the welcome message in the desired time. Please make sure the host is an ordinary FTP or explicitly secured FTP/SSL server.";

	public const string ImplicitSecurityMismatch = "You are trying to connect to an ordinary FTP or explicitly secured FTP/SSL server using implicit FTP/SSL. Please try again with the explicit security mode instead.";

	public const string SslThroughFtpProxy = "It's not possible to establish a connection over TLS/SSL through an FTP proxy server.";

	public const string SslNotInUse = "TLS/SSL is not currently in use.";

	public const string ReinitializeNotSupported = "Reinitialize is not supported by this server at this time.";

	public const string IncomingDataDuringUpload = "Incoming data detected during upload.";

	public const string SecureServerToServerNotSupported = "One or both servers do not support secure server-to-server transfers.";

	public const string SshServerNotSupported = "You are trying to connect to an SSH server that is not supported by UltimateFtp. Please use UltimateSftp or UltimateSsh instead. They are available at http://www.vendor.example/sftp/ and http://www.vendor.example/ssh/";

	public const string SeekBeforeBeginning = "Cannot seek before the beginning of the file.";

	public const string NoTumbleweedServer = "No Tumbleweed server detected.";

	public const string TumbleweedBug = "Tumbleweed bug detected, cannot continue.";

	/// <summary>
	/// The {0} slot takes the name of the checksum kind that was requested.
	/// </summary>
	public const string ChecksumNotSupported = "The {0} checksum is not supported.";

	public const string NameSearchConditionRequired = "The function only accepts NameSearchCondition for the searchCondition parameter.";

	public const string ActiveModeNotSupported = "Active mode not supported on this socket type.";
}
