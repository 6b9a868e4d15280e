/*
 * Holds the fixed message texts that the secure shell code uses when it reports errors. They are
 * grouped by protocol area: packets and channels, port forwarding, connection and handshake, key
 * exchange, authentication and password change, GSSAPI, packet framing, and compression. Each
 * member is a compile-time string constant, so every reference is replaced by the literal text
 * where it is compiled. Texts containing {0} or {1} are composite format strings that a caller
 * must fill through string.Format or a similar call; the rest are complete as they stand.
 */
using System;

namespace ComponentPro.Net.Secure.SecureShell
{
	internal class ExceptionMessage
	{
		/// <summary>
		/// The {0} slot takes one argument; formatting this text with no arguments throws
		/// FormatException instead of producing a message.
		/// </summary>
		public const string UnexpectedMessage = "Unexpected packet {0}.";

		public const string UnSupportedMessage = "Unsupported packet {0}.";

		public const string WindowOverflow = "Window overflow.";

		/// <summary>
		/// Needs two arguments; with "refused" and "no such host" the result reads "Cannot open
		/// channel; refused. no such host." because the separators are already in the text.
		/// </summary>
		public const string ChannelOpenFailure = "Cannot open channel; {0}. {1}.";

		public const string ChannelOpenOnlyForSession = "This method can only open session channels.";

		public const string ChannelClosed = "The channel has been closed.";

		public const string ChannelRequestFailure = "The request has failed.";

		public const string ChannelNotConnected = "The channel is not connected.";

		public const string ForwarderPortBusy = "The specified port is already forwarder.";

		public const string ForwarderInvalidHandle = "The specified forwarding handle is no longer valid.";

		public const string ForwarderPortLocalFailure = "Unable to start port forwarding.";

		public const string ForwarderPortRemoteFailure = "Unable to start port forwarding.";

		public const string ConnectionCloseInProgress = "Cannot change parameters that are being used for a session.";

		public const string ConnectionRemoteClosed = "The connection was closed by the server.";

		public const string ConnectionAborted = "The connection was aborted.";

		public const string ConnectionLost = "The connection was lost.";

		public const string ConnectionFailed = "The SSH connection failed.";

		public const string InappropriateState = "Cannot perform requested operation in current session state.";

		public const string ChannelUnknown = "Packet for non-existent channel received.";

		public const string NotImplementedService = "Requested service is not implemented.";

		/// <summary>
		/// Takes one argument, inserted before the word "message"; without it string.Format throws.
		/// </summary>
		public const string SessionMessageException = "Unexpected {0} message received.";

		public const string ExceptionSimultaneousNewKeys = "Duplicate SSH_MSG_NEWKEYS received.";

		public const string AlreadyConnected = "The session has already been connected.";

		public const string ProtocolVersion = "Unsupported protocol version.";

		public const string ExceptionWelcomeLineTooLong = "Welcome message is too long.";

		public const string NoCommonAlgorithms = "The client and the server have no common algorithms.";

		public const string KeyExchangeFailed = "Key exchange failed.";

		public const string ExceptionServerKeyRejected = "The server key was rejected by the client.";

		public const string ExceptionAlreadyAuthenticated = "Already authenticated.";

		public const string ExceptionNoAuthenticationProcess = "Authentication is already in progress.";

		public const string PasswordMustChange = "The user must change the password first.";

		/// <summary>
		/// The {0} slot sits inside single quotes, so an argument such as password,publickey
		/// appears as 'password,publickey' in the final text.
		/// </summary>
		public const string AuthenticatoinNotAttempted = "No suitable authentication method is supported. Supported methods: '{0}'.";

		public const string AuthenticationMethodNotSupported = "Authentication method not supported. Supported methods: '{0}'.";

		public const string ExceptionKeyboardInteractiveFailed = "Interactive authentication announced but rejected.";

		public const string ExceptionAuthenticationPartlyFailed = "Authentication was partially successful, but server requires additional authentication with: '{0}'.";

		/// <summary>
		/// Takes two arguments, the prompt text for {0} and a pass number for {1}; with "Password:"
		/// and 2 the text contains "(pass 2)".
		/// </summary>
		public const string ExceptionAuthenticationPromptCannotBeAnswered = "Authentication prompt '{0}' (pass {1}) cannot be answered programmatically. Use KeyboardInteractiveAuthentication event instead.";

		public const string ExceptionNoKeyboardInteractiveAnswerer = "Interactive authentication cannot continue due to missing request handler.";

		public const string ExceptionAuthenticationCancelled = "Authentication canceled.";

		public const string ExceptionNoPassword = "Either private key or password must be specified.";

		public const string PacketWriteFail = "Error while sending packet.";

		public const string DataReceiveFailed = "Error while receiving data.";

		public const string ExceptionHostKeyAlgorithmMistmatch = "Host key algorithm mismatch.";

		public const string ErrorSingatureValidation = "Server signature is not valid.";

		public const string MissingAlgorithm = "Missing algorithm.";

		public const string KeyWrongType = "Either RSA or DSS has to be specified.";

		public const string UnsupportedHash = "Unsupported hash algorithm.";

		public const string FormatException = "Invalid Base-64 encoding.";

		public const string AuthenticationBadPassword = "A supplied password or user name is incorrect.";

		public const string AuthenticationBadResponse = "Supplied information not accepted by the server.";

		public const string AuthenticationBadPublicKey = "A public key corresponding to the supplied private key was not accepted by the server or the user name is incorrect.";

		public const string PasswordChangeRejectedPasswordPolicy = "The password was not changed because the new password was not acceptable.";

		public const string PasswordChangeFailed = "The password has not been changed. Either password changing was not supported, or the old password was bad.";

		public const string PasswordChangeOtherAuthenticationFailure = "Password was changed but authentication was failed for another reason.";

		public const string GssApiInvalidMechanism = "Unsupported GSSAPI mechanism.";

		public const string HostNameRequired = "The target hostname needs to be specified.";

		public const string NoSupportedAlgorithms = "None of the specified GSSAPI algorithms is supported.";

		public const string ExceptionGssApiAuthenticationRejected = "GSSAPI authentication refused by the server.";

		public const string ExceptionGssApiAuthenticationFailed = "GSSAPI authentication failed.";

		public const string DecoderBadState = "Invalid decoder state.";

		/// <summary>
		/// {0} takes the byte count; a count of 40000 yields "Received a packet that is too long -
		/// 40000 bytes."
		/// </summary>
		public const string PacketTooLong = "Received a packet that is too long - {0} bytes.";

		public const string PacketSendTooLong = "Attempt to send a packet that is too long - {0} bytes.";

		public const string InvalidPacket = "Received invalid packet.";

		public const string MacInvalid = "Message authentication code is invalid.";

		public const string IoTimeout = "The operation was not completed within the specified time limit.";

		public const string ExceptionBadHandshakeFtp = "You are trying to connect to an FTP or FTP/SSL server that is not supported by UltimateSftp and UltimateSsh. Please use UltimateFtp instead. It is available at http://www.vendor.example/ftp/";

		/// <summary>
		/// Has no placeholders, so it can be passed directly as exception text without formatting.
		/// </summary>
		public const string ExceptionBadHandshakeConnectionClosedRemotelly = "The connection was closed by the server. Make sure you are connecting to an SSH or SFTP server.";

		public const string ExceptionBadHandshakeTimeout = "Timeout exceeded while waiting for welcome message. Make sure you are connecting to an SSH or SFTP server.";

		public const string CompressionUnknownException = "Unsupported compression stream.";

		public const string CompressionCompress = "Error while compressing data.";

		public const string CompressionDecompress = "Error while decompressing data.";

		public const string CompressionDecrypt = "Error while decrypting data.";

		/// <summary>
		/// The private constructor keeps the class from being instantiated, so members are reached
		/// only through the type name.
		/// </summary>
		private ExceptionMessage()
		{
		}
	}
}
