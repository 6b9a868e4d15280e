/*
 * Holds the fixed English texts for TLS/SSL socket errors. Entries containing {0} or {1} are
 * composite format strings meant for string.Format, and the private constructor keeps the class
 * from being instantiated.
 */
namespace ComponentPro.Net
{
	internal class SslMessages
	{
		public const string CannotListen = "Unable to listen on a secured socket.";

		public const string SecureCommunicationError = "An exception in secure communication has occurred.";

		public const string Ssl2MessageReceived = "Received unsupported and deprecated SSL 2.0 message.";

		/// <summary>
		/// {0} takes the method name that follows End, so "Receive" gives "Invalid argument for
		/// EndReceive method."
		/// </summary>
		public const string InvalidEndArgument = "Invalid argument for End{0} method.";

		/// <summary>
		/// This matches the literal that the TlsSocket.Parameters setter throws while the current
		/// configuration reports Handshaking.
		/// </summary>
		public const string ParametersInUse = "Cannot change parameters that are being used for a socket at the moment.";

		/// <summary>
		/// The {0} rule is the same as for InvalidEndArgument: "Send" gives "EndSend was already
		/// called for this operation."
		/// </summary>
		public const string EndAlreadyCalled = "End{0} was already called for this operation.";

		/// <summary>
		/// TlsSocket's Socket constructor throws this text and the next two as string literals, not
		/// through these constants, so editing them here leaves those messages unchanged.
		/// </summary>
		public const string OnlyStreamSockets = "Only stream sockets are supported.";

		public const string NonBlockingNotSupported = "Non-blocking sockets are not supported.";

		public const string OnlyTcpSockets = "Only TCP sockets are supported.";

		/// <summary>
		/// TlsSocket.Secure and Unprotect throw this text and the next one as literals when called
		/// in the wrong state.
		/// </summary>
		public const string AlreadySecured = "Socket is already secured.";

		public const string NotSecured = "Socket has not been secured yet.";

		/// <summary>
		/// This has the same wording as the literal TlsSocket.Secure throws when a server requests
		/// client certificates and the authority list is null or empty.
		/// </summary>
		public const string NoAcceptedAuthorities = "Certificate policy set to request client certificate, but no accepted certificate authorities were specified.";

		/// <summary>
		/// TlsSession.Set throws this text as a literal when the key already holds a session whose
		/// Id is not null.
		/// </summary>
		public const string SessionAlreadyCached = "This session was already added into session cache.";

		public const string CertificateRequestException = "An exception occurred in certificate request handler.";

		public const string VerifierException = "An exception occurred in certificate verifier.";

		public const string CertificateBad = "Server certificate was rejected by the verifier because it is bad.";

		public const string CertificateUnsupported = "Server certificate was rejected by the verifier because it is unsupported.";

		public const string CertificateRevoked = "Server certificate was rejected by the verifier because it is revoked.";

		public const string CertificateExpired = "Server certificate was rejected by the verifier because it has expired.";

		public const string CertificateUnknownAuthority = "Server certificate was rejected by the verifier because of an unknown certificate authority.";

		/// <summary>
		/// {0} is the certificate's common name and {1} is the hostname it was compared with, in
		/// that order.
		/// </summary>
		public const string CertificateNameMismatch = "Server certificate was rejected by the verifier because the certificate's common name '{0}' does not match the hostname '{1}'.";

		public const string CertificateOtherProblem = "Server certificate was rejected by the verifier because of other problem.";

		public const string RevocationCheckFailed = "Unable to perform revocation check of the server certificate.";

		/// <summary>
		/// {0} is filled with the error reported by the peer.
		/// </summary>
		public const string FatalAlert = "Fatal error '{0}' has been reported by the remote connection end.";

		public const string NoPrivateKey = "The first certificate in the chain does not have an associated private key.";

		/// <summary>
		/// UnexpectedMessage, ReceivedFromClient, ReceivedFromServer and InvalidMessage each take
		/// one argument in {0} that names the message.
		/// </summary>
		public const string UnexpectedMessage = "Received unexpected {0}.";

		public const string ReceivedFromClient = "Received {0} from a client.";

		public const string ReceivedFromServer = "Received {0} from a server.";

		public const string InvalidKeyExchangeSignature = "Unable to verify ServerKeyExchange signature.";

		public const string UnexpectedCertificate = "Received unexpected Certificate while negotiating anonymous cipher.";

		public const string HandshakePending = "Received ServerHelloDone, but another handshake is already pending.";

		public const string MissingServerCertificate = "Received ServerHelloDone, but the certificate was not received from the server.";

		public const string MissingServerKeyExchange = "ServerKeyExchange message was not sent by the server.";

		public const string InvalidExportKeyLength = "Invalid key length for exportable cipher.";

		public const string UnencryptedData = "Received unencrypted application data.";

		public const string UnknownHandshakeMessage = "Received unknown handshake message.";

		public const string MissingChangeCipherSpec = "Received Finished, but the preceding ChangeCipherSpec was missing.";

		public const string InvalidFinished = "Invalid Finished verify data.";

		public const string InvalidMessage = "Invalid {0} message.";

		public const string InvalidSessionId = "Message with invalid SessionID.";

		public const string NoSupportedCipher = "Client provided no supported cipher.";

		public const string ClientOnlySsl2 = "Client only supports the deprecated SSL 2.0 protocol";

		public const string DisallowedVersion = "Disallowed TLS/SSL protocol version.";

		public const string UnsupportedVersion = "Unsupported TLS/SSL protocol version.";

		public const string UnsupportedCipher = "Unsupported cipher suite.";

		public const string UnsupportedMac = "Unsupported MAC algorithm.";

		public const string UnsupportedEntity = "Unsupported entity.";

		public const string OperationNotSupported = "The operation is not supported on the undelying socket type.";

		public const string NoProtocolSpecified = "At least one of available TLS/SSL protocol versions must be specified.";

		public const string NoCipherSpecified = "At least one of available TLS/SSL cipher suites must be specified.";

		/// <summary>
		/// The TlsSocket.Timeout setter uses this same text as a literal when a value below -1 is
		/// set.
		/// </summary>
		public const string TimeoutOutOfRange = "Timeout is out of range of valid values.";

		public const string Timeout = "The operation was not completed within the specified time limit.";

		public const string ClosedByRemote = "Secure connection was closed by the remote connection end.";

		public const string SocketClosed = "Socket was closed.";

		public const string EmptyChain = "The chain is empty.";

		public const string UnprotectInProgress = "Silent unprotect is not possible at the moment, because sending or receiving is in progress.";

		private SslMessages()
		{
		}
	}
}
