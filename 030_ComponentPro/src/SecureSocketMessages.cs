/// <summary>
/// Holds the fixed English error texts raised by the secure socket code, as compile-time constants.
/// They are grouped roughly by socket setup, session caching, protocol negotiation, handshake
/// checks, certificate verification and timeouts. Texts with composite-format placeholders must go
/// through string.Format with a matching number of arguments; the rest are used as they stand.
/// </summary>
internal static class SecureSocketMessages
{
    public const string CannotChangeParametersInUse = "Cannot change parameters that are being used for a socket at the moment.";
    /// <summary>
    /// Format with the operation name: "Receive" gives "EndReceive was already called for this
    /// operation."
    /// </summary>
    public const string EndAlreadyCalled = "End{0} was already called for this operation.";
    public const string OnlyStreamSockets = "Only stream sockets are supported.";
    public const string NonBlockingNotSupported = "Non-blocking sockets are not supported.";
    public const string OnlyTcpSockets = "Only TCP sockets are supported.";
    public const string CannotListenOnSecuredSocket = "Unable to listen on a secured socket.";
    public const string SocketAlreadySecured = "Socket is already secured.";
    public const string SocketNotSecured = "Socket has not been secured yet.";
    public const string NoAcceptedAuthorities = "Certificate policy set to request client certificate, but no accepted certificate authorities were specified.";
    public const string SessionAlreadyCached = "This session was already added into session cache.";
    public const string InvalidSessionCacheObject = "The session cache contains an invalid object.";
    public const string SecureCommunicationError = "An exception in secure communication has occured.";
    public const string DisallowedProtocolVersion = "Disallowed TLS/SSL protocol version.";
    public const string UnsupportedProtocolVersion = "Unsupported TLS/SSL protocol version.";
    public const string UnsupportedCipherSuite = "Unsupported cipher suite.";
    public const string UnsupportedMacAlgorithm = "Unsupported MAC algorithm.";
    public const string UnsupportedEntity = "Unsupported entity.";
    public const string NoProtocolVersionSpecified = "At least one of available TLS/SSL protocol versions must be specified.";
    public const string NoCipherSuiteSpecified = "At least one of available TLS/SSL cipher suites must be specified.";
    public const string MissingChangeCipherSpec = "Received Finished, but the preceeding ChangeCipherSpec was missing.";
    public const string UnknownHandshakeMessage = "Received unknown handshake message.";
    /// <summary>
    /// Takes one argument, the message name that goes before the word "message".
    /// </summary>
    public const string InvalidMessage = "Invalid {0} message.";
    public const string InvalidSessionId = "Message with invalid SessionID.";
    public const string InvalidFinishedData = "Invalid Finished verify data.";
    public const string NoSupportedCipher = "Client provided no supported cipher.";
    public const string ClientSupportsOnlySsl20 = "Client only supports the deprecated SSL 2.0 protocol";
    /// <summary>
    /// Takes one argument naming what arrived.
    /// </summary>
    public const string UnexpectedMessage = "Received unexpected {0}.";
    public const string UnencryptedApplicationData = "Received unencrypted application data.";
    public const string UnsupportedSsl20Message = "Received unsupported and deprecated SSL 2.0 message.";
    public const string ClosedByRemoteEnd = "Secure connection was closed by the remote connection end.";
    public const string SocketClosed = "Socket was closed.";
    /// <summary>
    /// As in EndAlreadyCalled, {0} completes the End method name.
    /// </summary>
    public const string InvalidEndArgument = "Invalid argument for End{0} method.";
    public const string VerifierException = "An exception occured in certificate verifier.";
    public const string RequestHandlerException = "An exception occured in certificate request handler.";
    /// <summary>
    /// The ServerCertificate texts from here through ServerCertificateOtherProblem pair by name
    /// with the CertificateVerificationResult failure values BadCertificate,
    /// UnsupportedCertificate, CertificateRevoked, CertificateExpired, UnknownCA and Other.
    /// </summary>
    public const string ServerCertificateBad = "Server certificate was rejected by the verifier because it is bad.";
    public const string ServerCertificateUnsupported = "Server certificate was rejected by the verifier because it is unsupported.";
    public const string ServerCertificateRevoked = "Server certificate was rejected by the verifier because it is revoked.";
    public const string ServerCertificateExpired = "Server certificate was rejected by the verifier because it has expired.";
    public const string ServerCertificateUnknownAuthority = "Server certificate was rejected by the verifier because of an unknown certificate authority.";
    /// <summary>
    /// Needs two arguments in this order: the certificate's common name, then the hostname it was
    /// compared with.
    /// </summary>
    public const string ServerCertificateNameMismatch = "Server certificate was rejected by the verifier because the certificate's common name '{0}' does not match the hostname '{1}'.";
    public const string ServerCertificateOtherProblem = "Server certificate was rejected by the verifier because of other problem.";
    /// <summary>
    /// {0} takes the name of what was received. This text and the next differ only in which end
    /// sent it.
    /// </summary>
    public const string ReceivedFromClient = "Received {0} from a client.";
    public const string ReceivedFromServer = "Received {0} from a server.";
    public const string ServerCertificateNotReceived = "Received ServerHelloDone, but the certificate was not received from the server.";
    public const string UnexpectedCertificateForAnonymous = "Received unexpected Certificate while negotiating anonymous cipher.";
    public const string HandshakeAlreadyPending = "Received ServerHelloDone, but another handshake is already pending.";
    public const string ServerKeyExchangeSignatureInvalid = "Unable to verify ServerKeyExchange signature.";
    /// <summary>
    /// {0} takes the fatal error reported by the remote end.
    /// </summary>
    public const string RemoteFatalError = "Fatal error '{0}' has been reported by the remote connection end.";
    public const string ServerKeyExchangeNotSent = "ServerKeyExchange message was not sent by the server.";
    public const string InvalidExportableKeyLength = "Invalid key length for exportable cipher.";
    public const string SilentUnprotectNotPossible = "Silent unprotect is not possible at the moment, because sending or receiving is in progress.";
    public const string OperationTimedOut = "The operation was not completed within the specified time limit.";
    public const string TimeoutOutOfRange = "Timeout is out of range of valid values.";
    public const string ChainIsEmpty = "The chain is empty.";
    public const string ChainWithoutPrivateKey = "The first certificate in the chain does not have an associated private key.";
    public const string OperationNotSupported = "The operation is not supported on the undelying socket type.";
}
