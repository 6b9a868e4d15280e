/// <summary>
/// Message texts for socket, TLS/SSL handshake, certificate verification, chain and timeout errors.
/// Entries containing {0} or {1} are composite format templates meant for String.Format, and
/// several texts also appear elsewhere as identical string literals rather than as references to
/// these constants.
/// </summary>
internal static class c_JHM
{
    /// <summary>
    /// The same text is thrown as a literal by c_VNC's configuration setter, so editing it here
    /// does not change that message.
    /// </summary>
    public const string c_S9K = "Cannot change parameters that are being used for a socket at the moment.";

    /// <summary>
    /// Template; {0} completes the End method name, as in c_JWM.
    /// </summary>
    public const string c_A3 = "End{0} was already called for this operation.";

    /// <summary>
    /// c_U9, c_V9 and c_W9 match the literals thrown by c_VNC's Socket constructor when the socket
    /// is not a stream, not blocking or not TCP, checked in that order.
    /// </summary>
    public const string c_U9 = "Only stream sockets are supported.";

    public const string c_V9 = "Non-blocking sockets are not supported.";

    public const string c_W9 = "Only TCP sockets are supported.";

    public const string c_FWM = "Unable to listen on a secured socket.";

    /// <summary>
    /// c_BWM and c_G0C match the texts c_VNC throws from c_YNC when a channel already exists and
    /// from c_AOC when none exists.
    /// </summary>
    public const string c_BWM = "Socket is already secured.";

    public const string c_G0C = "Socket has not been secured yet.";

    /// <summary>
    /// Matches what c_VNC.c_YNC throws when c_ZYD is c_N4, c_VPM is not c_ETH and c_UPM is null or
    /// empty.
    /// </summary>
    public const string c_CWM = "Certificate policy set to request client certificate, but no accepted certificate authorities were specified.";

    /// <summary>
    /// Duplicated as a literal in c_B5C.c_XV, where a non-placeholder entry already exists for the
    /// key.
    /// </summary>
    public const string c_SVM = "This session was already added into session cache.";

    public const string c_GWM = "An exception in secure communication has occurred.";

    public const string c_NLM = "Disallowed TLS/SSL protocol version.";

    public const string c_SAA = "Unsupported TLS/SSL protocol version.";

    public const string c_TLM = "Unsupported cipher suite.";

    public const string c_UNM = "Unsupported MAC algorithm.";

    public const string c_UOM = "Unsupported entity.";

    public const string c_SPM = "At least one of available TLS/SSL protocol versions must be specified.";

    public const string c_TPM = "At least one of available TLS/SSL cipher suites must be specified.";

    public const string c_OUM = "Received Finished, but the preceding ChangeCipherSpec was missing.";

    public const string c_EUM = "Received unknown handshake message.";

    /// <summary>
    /// Single-placeholder template, as are c_M6K, c_LUM, c_PUM, c_FVM and c_TSM.
    /// </summary>
    public const string c_OMM = "Invalid {0} message.";

    public const string c_PMM = "Message with invalid SessionID.";

    public const string c_DNM = "Invalid Finished verify data.";

    public const string c_MLM = "Client provided no supported cipher.";

    public const string c_LLM = "Client only supports the deprecated SSL 2.0 protocol";

    public const string c_M6K = "Received unexpected {0}.";

    public const string c_MRM = "Received unencrypted application data.";

    public const string c_HWM = "Received unsupported and deprecated SSL 2.0 message.";

    public const string c_SSC = "Secure connection was closed by the remote connection end.";

    public const string c_RRM = "Socket was closed.";

    public const string c_JWM = "Invalid argument for End{0} method.";

    public const string c_UTM = "An exception occurred in certificate verifier.";

    public const string c_BVM = "An exception occurred in certificate request handler.";

    /// <summary>
    /// c_VTM through c_DUM follow the rejection names in c_BHM, Bad through Other; c_BUM is the
    /// only one that takes arguments.
    /// </summary>
    public const string c_VTM = "Server certificate was rejected by the verifier because it is bad.";

    public const string c_WTM = "Server certificate was rejected by the verifier because it is unsupported.";

    public const string c_XTM = "Server certificate was rejected by the verifier because it is revoked.";

    public const string c_YTM = "Server certificate was rejected by the verifier because it has expired.";

    public const string c_ZTM = "Server certificate was rejected by the verifier because of an unknown certificate authority.";

    /// <summary>
    /// Two placeholders: {0} takes the certificate's common name and {1} the hostname, in that
    /// order.
    /// </summary>
    public const string c_BUM = "Server certificate was rejected by the verifier because the certificate's common name '{0}' does not match the hostname '{1}'.";

    public const string c_DUM = "Server certificate was rejected by the verifier because of other problem.";

    /// <summary>
    /// Counterpart in wording to c_BHM.RevocationCheckFailed.
    /// </summary>
    public const string c_CUM = "Unable to perform revocation check of the server certificate.";

    public const string c_LUM = "Received {0} from a client.";

    public const string c_PUM = "Received {0} from a server.";

    public const string c_UUM = "Received ServerHelloDone, but the certificate was not received from the server.";

    public const string c_QUM = "Received unexpected Certificate while negotiating anonymous cipher.";

    public const string c_SUM = "Received ServerHelloDone, but another handshake is already pending.";

    public const string c_VUM = "Unable to verify ServerKeyExchange signature.";

    public const string c_FVM = "The remote connection end has reported a fatal error '{0}'.";

    public const string c_TSM = "The local connection end has encountered a fatal error '{0}'.";

    public const string c_AVM = "ServerKeyExchange message was not sent by the server.";

    public const string c_ZUM = "Invalid key length for exportable cipher.";

    public const string c_SRM = "Silent unprotect is not possible at the moment, because sending or receiving is in progress.";

    public const string c_D5 = "The operation was not completed within the specified time limit.";

    /// <summary>
    /// Matches the text c_VNC.c_D5 throws for timeout values below -1.
    /// </summary>
    public const string c_VAA = "Timeout is out of range of valid values.";

    public const string c_RHM = "The chain is empty.";

    public const string c_SHM = "The first certificate in the chain does not have an associated private key.";

    public const string c_KWM = "The operation is not supported on the undelying socket type.";
}
