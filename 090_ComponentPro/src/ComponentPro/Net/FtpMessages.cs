/*
 * Holds the fixed English message texts that the FTP code passes to exceptions, so a failure is
 * worded the same wherever it is reported. Every member is an internal compile-time constant, so
 * its text is copied into each place that uses it when the code is built. A few texts contain a
 * {0} placeholder and must be passed through String.Format with one argument before they are
 * thrown; the rest are used as they stand.
 */
namespace ComponentPro.Net
{
    /// <summary>
    /// Only constants, so nothing ever creates an instance; members are read as FtpMessages.Name.
    /// </summary>
    internal class FtpMessages
    {
		internal const string SysNotCompatible = "This FTP file system does not support necessary commands to determine whether this FTP item exists or not.";
		internal const string NullProxy = "Cannot set null proxy.";
		internal const string UnknownListingType = "Unknown listing type.";
		internal const string InvalidPasvMode = "Cannot accept a different port in the address.";
		/// <summary>
		/// The control socket reader throws this same wording when more than 65536 decoded
		/// characters pile up in its line buffer.
		/// </summary>
		internal const string TooLongResponse = "FTP response is too long.";
        /// <summary>
        /// {0} gets a short marker telling which parse check failed: the control socket passes "A"
        /// when a reply's fourth character is neither a space nor a dash, and "B" followed by the
        /// CR LF index when a first line is shorter than four characters.
        /// </summary>
        internal const string InvalidResponse = "Invalid FTP response ({0}).";
        internal const string InvalidCode = "Invalid FTP code.";
		/// <summary>
		/// Pending and Disposed both describe a disposed Ftp object; the first covers disposal
		/// while an operation was still running.
		/// </summary>
		internal const string Pending = "Ftp object was disposed while an operation was in progress.";
		internal const string Disposed = "Ftp object was disposed.";
		internal const string AbortTimeout = "Abort timeout exceeded.";
		internal const string TimeoutExceeded = "Timeout exceeded.";
		internal const string DidntConnect = "The server was probably unable to establish the active mode data connection in the desired time.";
		internal const string OperationAborted = "The operation was aborted.";
		internal const string InvalidFtpVerb = "Invalid transfer type.";
		internal const string InvalidFtpItemType = "Invalid item type.";
		internal const string InvalidFtpItemFormat = "Invalid item format.";
		internal const string InvalidFtpProxy = "Invalid proxy type.";
		internal const string CccNotSupported = "Cannot transfer data with the FTP control channel running over a non-TCP socket.";
		internal const string UnexpectedTransferSuccessSR = "Unexpected success response was received from the server even though the upload is still in progress.";
		internal const string FtpNotConnected = "Not connected to the server.";
		internal const string FtpAlreadyConnected = "Already connected to the server.";
		/// <summary>
		/// {0} is filled with the name of the state that blocked the flush.
		/// </summary>
		internal const string FtpBadStateFlushing = "Cannot flush control connection because the Ftp object is in '{0}' state.";
		/// <summary>
		/// Both flushing texts point the caller to reconnecting or calling Flush to leave a Sending
		/// or Reading state.
		/// </summary>
		internal const string FtpFlushingNotIgnored = "The response for the previous command was not received. The previous command was probably timed out. You may want to reconnect or call the Flush method to clear the current Sending or Reading state.";
		internal const string FtpNoResponseExpected = "No response from the server is expected.";
		internal const string FtpBusy = "Cannot do another operation because the Ftp object is locked by another operation which is still in progress.";
		internal const string FtpNotBusy = "Ftp object is not locked.";
		internal const string FtpInvalidVerbType = "Invalid transfer type.";
		/// <summary>
		/// {0} goes where the command name sits in the sentence.
		/// </summary>
		internal const string FtpCannotParseResponse = "Unable to parse server response to {0} command.";
		internal const string InvalidResponseUnclassified = "Unclassifiable FTP error.";
		internal const string ConnectionLost = "The server has closed the connection.";
		internal const string ResponseError = "Error while receiving response from the server.";
		internal const string RequestError = "Error while sending request to the server.";
		internal const string TransferError = "Error while transferring data.";
		/// <summary>
		/// The three stream texts match the NotSupportedException thrown by FtpTransferStream for
		/// seeking, reading and writing.
		/// </summary>
		internal const string Unseekable = "This stream does not support seek operations.";
		internal const string Unreadable = "This stream does not support reading.";
		internal const string Unwritable = "This stream does not support writing.";
		internal const string StreamClosed = "Stream is closed.";
		/// <summary>
		/// {0} is the one format argument this text takes.
		/// </summary>
		internal const string DataInStream = "FtpWebRequest does not support {0}.";
		internal const string UnknownVerb = "Unsupported verb-type.";
		internal const string NoDataToSend = "Cannot send data with this verb-type.";
		internal const string PropertyBusy = "Cannot set the property while operation is pending.";
		internal const string UnsupportedOperation = "The requested operation is not supported.";
		internal const string NotLoggedOn = "Not logged on.";
		internal const string UnsupportedBlockHeader = "Unsupported block descriptor.";
		/// <summary>
		/// Texts with the NonSecurity_ prefix report a mismatch between the chosen TLS/SSL mode and
		/// what the server or proxy actually does.
		/// </summary>
		internal const string NonSecurity_FirstMessageTimedOut = "The server does not response with the welcome message in the desired time. Please make sure the host is an ordinary FTP or explicitly secured FTP/SSL server.";
		internal const string NonSecurity_WrongSslConnection = "You are trying to connect to an ordinary FTP or explicitly secured FTP/SSL server using implicit FTP/SSL. Please try again with the explicit security mode instead.";
		internal const string NonSecurity_TunnelingNotSupported = "It's not possible to establish a connection over TLS/SSL through an FTP proxy server.";
		internal const string NonSecurity_NotSecured = "TLS/SSL is not currently in use.";
        internal const string Ftp_ReinitializeNotSupported = "Reinitialize is not supported by this server at this time.";
        internal const string Ftp_UnexpectedIncomingDataDuringUpload = "Incoming data detected during upload.";
        internal const string Ftp_SecureFxpSessionNotNegotiable = "One or both servers do not support secure server-to-server transfers.";
        internal const string Sftp_NotSupportedHere = "You are trying to connect to an SSH server that is not supported by UltimateFtp. Please use UltimateSftp or UltimateSsh instead. They are available at http://www.vendor-site.example/sftp/ and http://www.vendor-site.example/ssh/";
        internal const string Ftp_NegativeStreamSeek = "Cannot seek before the beginning of the file.";
        internal const string Ftp_WftpdNotDetected = "No Tumbleweed server detected.";
        internal const string Ftp_WftpdSpoiledTheMood = "Tumbleweed bug detected, cannot continue.";
        /// <summary>
        /// {0} takes the name of the checksum algorithm that was asked for.
        /// </summary>
        internal const string Ftp_InvalidChecksumAlgorithm = "The {0} checksum is not supported.";
		internal const string InvalidNameSearchCondition = "The function only accepts NameSearchCondition for the searchCondition parameter.";
    }
}
