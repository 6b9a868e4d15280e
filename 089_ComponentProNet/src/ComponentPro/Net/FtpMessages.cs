/*
 * Holds fixed English message texts for FTP errors and state reports, as compile-time string
 * constants in one internal class with no behaviour. Entries containing {0} are format templates
 * that take exactly one argument through String.Format; the rest are used as they are. Elsewhere
 * the same wording also appears as plain literals, as in StringUtils and the parameterless
 * FtpException constructor, so editing a constant here does not change those copies.
 */
namespace ComponentPro.Net
{
	/// <summary>
	/// Every member is a const, so the texts are read through the class name and are fixed when the
	/// assembly is compiled.
	/// </summary>
	internal class FtpMessages
	{
		public const string ExistenceCheckNotSupported = "This FTP file system does not support necessary commands to determine whether this FTP item exists or not.";
		public const string NullProxy = "Cannot set null proxy.";
		public const string UnknownListingType = "Unknown listing type.";
		public const string DifferentPort = "Cannot accept a different port in the address.";
		public const string ResponseTooLong = "FTP response is too long.";
		/// <summary>
		/// Template with one slot inside the parentheses; StringUtils.ExtractResponseText fills it
		/// through a literal copy of this text.
		/// </summary>
		public const string InvalidResponse = "Invalid FTP response ({0}).";
		public const string InvalidCode = "Invalid FTP code.";
		public const string DisposedDuringOperation = "Ftp object was disposed while an operation was in progress.";
		public const string Disposed = "Ftp object was disposed.";
		public const string AbortTimeout = "Abort timeout exceeded.";
		public const string Timeout = "Timeout exceeded.";
		public const string ActiveModeTimeout = "The server was probably unable to establish the active mode data connection in the desired time.";
		public const string OperationAborted = "The operation was aborted.";
		public const string InvalidTransferType = "Invalid transfer type.";
		public const string InvalidItemType = "Invalid item type.";
		public const string InvalidItemFormat = "Invalid item format.";
		public const string InvalidProxyType = "Invalid proxy type.";
		/// <summary>
		/// StringUtils throws this wording as a literal when an endpoint is not an IPEndPoint, both
		/// when building PORT/EPRT text and when reading an EPSV reply.
		/// </summary>
		public const string NonTcpSocket = "Cannot transfer data with the FTP control channel running over a non-TCP socket.";
		public const string UnexpectedSuccessDuringUpload = "Unexpected success response was received from the server even though the upload is still in progress.";
		public const string NotConnected = "Not connected to the server.";
		public const string AlreadyConnected = "Already connected to the server.";
		/// <summary>
		/// Takes one argument, placed between the single quotes before the word state.
		/// </summary>
		public const string CannotFlush = "Cannot flush control connection because the Ftp object is in '{0}' state.";
		public const string PreviousResponseNotReceived = "The response for previous command was not received. The previous command was probably timed out. You may want to reconnect or call the Flush method to clear the current Sending or Reading state.";
		public const string NoResponseExpected = "No response from the server is expected.";
		public const string Locked = "Cannot do another operation because the Ftp object is locked by another operation which is still in progress.";
		public const string NotLocked = "Ftp object is not locked.";
		/// <summary>
		/// Same text as InvalidTransferType above, so an exception built from either reads
		/// identically.
		/// </summary>
		public const string TransferTypeInvalid = "Invalid transfer type.";
		/// <summary>
		/// One argument, the FTP command name; StringUtils uses a literal copy with names such as
		/// SIZE, MDTM, MLST, XCRC, STOU or the passive-mode command passed in.
		/// </summary>
		public const string UnableToParseResponse = "Unable to parse server response to {0} command.";
		/// <summary>
		/// Matches the literal message of the parameterless FtpException constructor.
		/// </summary>
		public const string Unclassifiable = "Unclassifiable FTP error.";
		public const string ConnectionClosed = "The server has closed the connection.";
		public const string ReceiveError = "Error while receiving response from the server.";
		public const string SendError = "Error while sending request to the server.";
		public const string TransferError = "Error while transferring data.";
		public const string SeekNotSupported = "This stream does not support seek operations.";
		public const string ReadNotSupported = "This stream does not support reading.";
		public const string WriteNotSupported = "This stream does not support writing.";
		public const string StreamClosed = "Stream is closed.";
		/// <summary>
		/// One argument, inserted after the words does not support.
		/// </summary>
		public const string WebRequestNotSupported = "FtpWebRequest does not support {0}.";
		public const string UnsupportedVerb = "Unsupported verb-type.";
		public const string CannotSendWithVerb = "Cannot send data with this verb-type.";
		public const string PropertyWhilePending = "Cannot set the property while operation is pending.";
		public const string OperationNotSupported = "The requested operation is not supported.";
		public const string NotLoggedOn = "Not logged on.";
		public const string UnsupportedBlockDescriptor = "Unsupported block descriptor.";
		public const string NoWelcomeMessage = "The server does not response with the welcome message in the desired time. Please make sure the host is an ordinary FTP or explicitly secured FTP/SSL server.";
		public const string ImplicitToExplicitServer = "You are trying to connect to an ordinary FTP or explicitly secured FTP/SSL server using implicit FTP/SSL. Please try again with the explicit security mode instead.";
		public const string SslThroughProxy = "It's not possible to establish a connection over TLS/SSL through an FTP proxy server.";
		public const string SslNotInUse = "TLS/SSL is not currently in use.";
		public const string ReinitializeNotSupported = "Reinitialize is not supported by this server at this time.";
		public const string IncomingDataDuringUpload = "Incoming data detected during upload.";
		public const string SecureServerToServerNotSupported = "One or both servers do not support secure server-to-server transfers.";
		public const string SshServerNotSupported = "You are trying to connect to an SSH server that is not supported by UltimateFtp. Please use UltimateSftp or UltimateSsh instead. They are available at http://www.vendor.example/sftp/ and http://www.vendor.example/ssh/";
		public const string SeekBeforeBeginning = "Cannot seek before the beginning of the file.";
		public const string NoTumbleweedServer = "No Tumbleweed server detected.";
		public const string TumbleweedBug = "Tumbleweed bug detected, cannot continue.";
		/// <summary>
		/// One argument, placed before the word checksum.
		/// </summary>
		public const string ChecksumNotSupported = "The {0} checksum is not supported.";
		public const string NameSearchConditionOnly = "The function only accepts NameSearchCondition for the searchCondition parameter.";
		public const string ActiveModeNotSupported = "Active mode not supported on this socket type.";
	}
}
