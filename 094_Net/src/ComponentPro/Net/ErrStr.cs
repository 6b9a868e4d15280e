/*
 * Holds the message texts for exceptions and failures in the FTP code as internal constants, so
 * every caller shares one wording. Entries containing {0} are format strings and must go through
 * string.Format with one argument, as FtpControlConnection does for the short-response message.
 * Being const, each value is copied into the calling code when it is compiled.
 */
namespace ComponentPro.Net {
    /// <summary>
    /// Error messages used by the FTP component.
    /// </summary>
    internal class ErrStr {
        
        internal const string FileExistenceCmdNotSupported = "This FTP file system does not support necessary commands to determine whether this FTP item exists or not.";
        
        internal const string FtpCannotSetNullProxy = "Cannot set null proxy.";
        
        internal const string FtpFileInfo_Parser_UnknownListingType = "Unknown listing type.";
        
        internal const string FtpFromPasvDifferentPortNumber = "Cannot accept a different port in the address.";
        
        /// <summary>
        /// FtpControlConnection throws this when more than 65536 decoded characters are waiting
        /// without a line break.
        /// </summary>
        internal const string FtpResponseTooLong = "FTP response is too long.";
        
        /// <summary>
        /// FtpControlConnection also uses this for an unrecognised fourth character and fills {0}
        /// with "A". For a first line that is too short it fills {0} with "B" and the CRLF
        /// position, so "22\r\n" yields "B2".
        /// </summary>
        internal const string FtpResponseTooShort = "Invalid FTP response ({0}).";
        
        internal const string FtpResponseWithWrongCode = "Invalid FTP code.";
        
        internal const string FtpWasDisposedAsyncTransfer = "Ftp object was disposed while an operation was in progress.";
        
        internal const string FtpWasDisposedAsyncMethod = "Ftp object was disposed.";
        
        internal const string PipeTransferWorker_AbortTimeoutExceeded = "Abort timeout exceeded.";
        
        internal const string PipeTransferWorker_TimeoutExceeded = "Timeout exceeded.";
        
        internal const string PipeTransferWorker_TimeoutWhileRemoteConnecting = "The server was probably unable to establish the active mode data connection in the desired time.";
        
        internal const string PipeTransferWorkerIsAborted = "The operation was aborted.";
        
        /// <summary>
        /// Has exactly the same text as SendCommandTransferTypeWrong, so the message alone does not
        /// show which of the two was raised.
        /// </summary>
        internal const string PipeTransferWorkerIsNull = "Invalid transfer type.";
        
        internal const string PipeWorker_ItemsOnlyUnix = "Invalid item type.";
        
        internal const string PipeWorker_ItemsOnlyWindowsShort = "Invalid item format.";
        
        internal const string PipeWorker_SupportsConnectMethod = "Invalid proxy type.";
        
        internal const string PipeWorker_TCPAsControlConnection = "Cannot transfer data with the FTP control channel running over a non-TCP socket.";
        
        internal const string PipeWorker_UnexpectedSuccessResponse = "Unexpected success response was received from the server even though the upload is still in progress.";
        
        internal const string SendCommand_NotConnected = "Not connected to the server.";
        
        internal const string SendCommand_NotLogged = "Already connected to the server.";
        
        /// <summary>
        /// Format string taking one state value, which the text wraps in quotes.
        /// </summary>
        internal const string SendCommandStreamIsNotZero = "Cannot flush control connection because the Ftp object is in '{0}' state.";
        
        /// <summary>
        /// Has no placeholder, unlike the entry above it, so it can be thrown as is.
        /// </summary>
        internal const string SendCommandStreamIsNotZero2 = "The response for the previous command was not received. The previous command was probably timed out. You may want to reconnect or call the Flush method to clear the current Sending or Reading state.";
        
        internal const string SendCommandTransFlagIsTrue1 = "No response from the server is expected.";
        
        internal const string SendCommandTransFlagIsTrue2 = "Cannot do another operation because the Ftp object is locked by another operation which is still in progress.";
        
        internal const string SendCommandTransFlagIsTrue3 = "Ftp object is not locked.";
        
        internal const string SendCommandTransferTypeWrong = "Invalid transfer type.";
        
        /// <summary>
        /// Format string; {0} takes the command whose reply failed to parse.
        /// </summary>
        internal const string ServerParseException = "Unable to parse server response to {0} command.";
        
        internal const string SocketException_Unclassifiable = "Unclassifiable FTP error.";
        
        /// <summary>
        /// FtpControlConnection uses this for a zero-byte receive after a readable poll, and for a
        /// TLS exception whose status is ConnectionClosed.
        /// </summary>
        internal const string SocketExceptionClosed = "The server has closed the connection.";
        
        internal const string SocketExceptionReceive = "Error while receiving response from the server.";
        
        internal const string SocketExceptionSend = "Error while sending request to the server.";
        
        internal const string SocketExceptionTransfer = "Error while transferring data.";
        
        internal const string StreamCannotSeek = "This stream does not support seek operations.";
        
        internal const string StreamDoesNotSupportReading = "This stream does not support reading.";
        
        internal const string StreamDoesNotSupportWriting = "This stream does not support writing.";
        
        internal const string StreamIsClosed = "Stream is closed.";
        
        /// <summary>
        /// Format string with one placeholder for the item that is not supported.
        /// </summary>
        internal const string WebReqMethodNotImplemented = "FtpWebRequest does not support {0}.";
        
        internal const string WebReqVerbTypeUnsupported = "Unsupported verb-type.";
        
        internal const string WebReqVerbTypeWrongState = "Cannot send data with this verb-type.";
        
        internal const string WebReqWrongAction = "Cannot set the property while operation is pending.";
        
        internal const string WebReqWrongKeepAliveType = "The requested operation is not supported.";
        
        internal const string WebRequest_ConnectUnable = "Not logged on.";
        
        internal const string WebRequest_ItemParseException = "Unsupported block descriptor.";
        
        internal const string WelcomeResponseTimeout = "The server does not response with the welcome message in the desired time. Please make sure the host is an ordinary FTP or explicitly secured FTP/SSL server.";
        
        internal const string WelcomeResponseTimeout2 = "You are trying to connect to an ordinary FTP or explicitly secured FTP/SSL server using implicit FTP/SSL. Please try again with the explicit security mode instead.";
        
        internal const string WelcomeResponseWhenFtpProxyWithSsl = "It's not possible to establish a connection over TLS/SSL through an FTP proxy server.";
        
        internal const string _TLS_notActive = "TLS/SSL is not currently in use.";
        
        internal const string _TLS_ReInitNotSupported_resending = "Reinitialize is not supported by this server at this time.";
        
        internal const string _TLS_ResumingImpossibleWhileReceiving = "Incoming data detected during upload.";
        
        internal const string _TLS_RFC2228andDCSCandPBSZandProBuffer = "One or both servers do not support secure server-to-server transfers.";
        
        /// <summary>
        /// FtpControlConnection throws its own inline text for a first line starting with "SSH-",
        /// so a change here does not reach that message.
        /// </summary>
        internal const string WrongSSH = "You are trying to connect to an SSH server that is not supported by UltimateFtp. Please use UltimateSftp or UltimateSsh instead. They are available at http://www.componentpro.com/sftp/ and http://www.componentpro.com/ssh/";
        
        internal const string X10 = "Cannot seek before the beginning of the file.";
        
        internal const string X14 = "No Tumbleweed server detected.";
        
        internal const string X15 = "Tumbleweed bug detected, cannot continue.";
        
        /// <summary>
        /// Format string; {0} takes the checksum name.
        /// </summary>
        internal const string UnsupportedChecksum = "The {0} checksum is not supported.";
        
        internal const string FtpFileSystem_SearchNeedsNameSearchCondition = "The function only accepts NameSearchCondition for the searchCondition parameter.";
    }
}
