/*
 * Failure reasons for proxy socket operations; with no explicit values the members number from
 * zero in order, so inserting one renumbers every later member.
 */
namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Contains states for proxy socket exceptions.
    /// </summary>
    public enum ProxySocketExceptionStatus
    {
        ConnectionFailed,
        ConnectionClosed,
        SocketError,
        UnknownHost,
        ProtocolError,
        UnknownProxyHost,
        ReceiveFailure,
        UnknownError,
        InvalidResponse,
        AsyncError,
        NotConnected,
        SendRetryTimeout,
        Timeout,
    }
}
