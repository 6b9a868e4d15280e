/// <summary>
/// Holds the fixed error and status message texts of the FTP code as compile-time string constants
/// in one internal class, read by name with no state or computation. Entries containing {0} are
/// composite format strings that need string.Format with one argument; any literal brace added to
/// such an entry would have to be doubled, or formatting throws FormatException. Entries without a
/// placeholder can be used as they stand.
/// </summary>
internal class Messages
{
	public const string MsgNoFileExistsProperty = "This FTP file system does not support necessary commands to determine whether this FTP item exists or not.";
	public const string MsgProxyIsNull = "Cannot set null proxy.";
	public const string MsgUnsupportedListType = "Unknown listing type.";
	public const string MsgInvalidDataPortIpAddressOrPort = "Cannot accept a different port in the address.";
	public const string MsgResponseTooLong = "FTP response is too long.";
	/// <summary>
	/// The {0} slot takes one argument through string.Format; for example, formatting with "xyz"
	/// yields "Invalid FTP response (xyz).", so the value lands inside the parentheses.
	/// </summary>
	public const string MsgInvalidResponseFull = "Invalid FTP response ({0}).";
	public const string MsgInvalidReplyCode = "Invalid FTP code.";
	public const string MsgDisposed = "Ftp object was disposed while an operation was in progress.";
	public const string MsgObjDisposed = "Ftp object was disposed.";
	public const string MsgAbortTimeout = "Abort timeout exceeded.";
	public const string MsgTimeout = "Timeout exceeded.";
	public const string MsgNoActiveModeConnectionTimeout = "The server was probably unable to establish the active mode data connection in the desired time.";
	public const string MsgOperationAborted = "The operation was aborted.";
	public const string MsgInvalidTransferType = "Invalid transfer type.";
	public const string MsgInvalidItemType = "Invalid item type.";
	public const string MsgInvalidItemFormat = "Invalid item format.";
	public const string MsgInvalidProxyType = "Invalid proxy type.";
	public const string MsgSecureChannelDataTransfersDisabled = "Cannot transfer data with the FTP control channel running over a non-TCP socket.";
	public const string MsgUnexpectedTransferEndResponse = "Unexpected success response was received from the server even though the upload is still in progress.";
	public const string MsgNotConnected = "Not connected to the server.";
	public const string MsgAlreadyConnected = "Already connected to the server.";
	/// <summary>
	/// {0} takes one formatted value, which the text places inside single quotes and presents as a
	/// state name; the other sentence stays fixed.
	/// </summary>
	public const string MsgCantSilentFlushObject = "Cannot flush control connection because the Ftp object is in '{0}' state.";
	public const string MsgCantFlushTheObject = "The response for the previous command was not received. The previous command was probably timed out. You may want to reconnect or call the Flush method to clear the current Sending or Reading state.";
	public const string MsgNoResponseAvailable = "No response from the server is expected.";
	public const string MsgObjectLocked = "Cannot do another operation because the Ftp object is locked by another operation which is still in progress.";
	public const string MsgObjectNotLocked = "Ftp object is not locked.";
	/// <summary>
	/// Same text as MsgInvalidTransferType, so a wording change made to one of the two is not
	/// picked up by the other.
	/// </summary>
	public const string MsgInvalidTransferTypeMessage = "Invalid transfer type.";
	/// <summary>
	/// {0} takes the command name the text refers to; formatting with "PWD" gives "Unable to parse
	/// server response to PWD command."
	/// </summary>
	public const string MsgCannotParseResponse = "Unable to parse server response to {0} command.";
	public const string MsgUnknownErrorType = "Unclassifiable FTP error.";
	public const string MsgCtrlChannelForciblyClosed = "The server has closed the connection.";
	public const string MsgCtrlChannelReceiveError = "Error while receiving response from the server.";
	public const string MsgCtrlChannelSendingError = "Error while sending request to the server.";
	public const string MsgTransferError = "Error while transferring data.";
	public const string MsgStreamSeekForbidden = "This stream does not support seek operations.";
	public const string MsgStreamReadForbidden = "This stream does not support reading.";
	public const string MsgStreamWriteForbidden = "This stream does not support writing.";
	public const string MsgStreamInfoClosed = "Stream is closed.";
	/// <summary>
	/// FtpWebRequest builds its ContentLength message from this same text written inline, formatted
	/// with "ContentLength" as the argument, so editing this constant alone does not change what
	/// FtpWebRequest throws.
	/// </summary>
	public const string MsgNotSupportedProperty = "FtpWebRequest does not support {0}.";
	/// <summary>
	/// FtpWebRequest.Method throws ArgumentException with this same text written inline rather than
	/// this constant, so the two must be edited together to stay alike.
	/// </summary>
	public const string MsgUnsupportedVerb = "Unsupported verb-type.";
	/// <summary>
	/// FtpWebRequest repeats this text inline in its upload and download verb checks, in the Begin
	/// methods as well as GetRequestStream and GetResponse.
	/// </summary>
	public const string MsgSendDataYetUnsupportedVerb = "Cannot send data with this verb-type.";
	/// <summary>
	/// Matches the literal FtpWebRequest throws when Credentials, Headers or Method is set while an
	/// asynchronous result is still held.
	/// </summary>
	public const string MsgUnsupportedOperation = "Cannot set the property while operation is pending.";
	public const string MsgUnsupportedCommand = "The requested operation is not supported.";
	public const string MsgNotLoggedOn = "Not logged on.";
	public const string MsgBlockDescriptorNotSupported = "Unsupported block descriptor.";
	public const string MsgNoWelcomeMessageServerDetected = "The server does not response with the welcome message in the desired time. Please make sure the host is an ordinary FTP or explicitly secured FTP/SSL server.";
	public const string MsgImplictiFtpSslDetected = "You are trying to connect to an ordinary FTP or explicitly secured FTP/SSL server using implicit FTP/SSL. Please try again with the explicit security mode instead.";
	public const string MsgD2PFtpsServer = "It's not possible to establish a connection over TLS/SSL through an FTP proxy server.";
	public const string MsgTlsSslNotInUse = "TLS/SSL is not currently in use.";
	public const string MsgReinitializeNotSupported = "Reinitialize is not supported by this server at this time.";
	public const string MsgIncomingDataDetected = "Incoming data detected during upload.";
	public const string MsgSecureServerToServerFtpErrorMessage = "One or both servers do not support secure server-to-server transfers.";
	public const string MsgSftpServerMessage = "You are trying to connect to an SSH server that is not supported by UltimateFtp. Please use UltimateSftp or UltimateSsh instead. They are available at http://www.vendor.example/sftp/ and http://www.vendor.example/ssh/";
	public const string MsgSeekBeforeFile = "Cannot seek before the beginning of the file.";
	public const string MsgTumbleweedServerDetected = "No Tumbleweed server detected.";
	public const string MsgTumbleweedMlsdDataChannel = "Tumbleweed bug detected, cannot continue.";
	/// <summary>
	/// {0} takes one value, which the text presents as the name of a checksum kind; formatting with
	/// "ABC" gives "The ABC checksum is not supported."
	/// </summary>
	public const string MsgInvalidChecksumSupportError = "The {0} checksum is not supported.";
	public const string MsgOnlyNameSearchConditionSupported = "The function only accepts NameSearchCondition for the searchCondition parameter.";
	public const string MsgActiveModeNotSupported = "Active mode not supported on this socket type.";
}
