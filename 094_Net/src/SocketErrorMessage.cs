// Written for the gap: the socket-error message that FtpException takes for a SocketException.
using System.Net.Sockets;

internal static class SocketErrorMessage
{
    /// <summary>The socket's own message with its error code, e.g. "Connection refused (10061).".</summary>
    public static string GetSocketExceptionMessage(SocketException socketException)
    {
        return string.Format("{0} ({1}).", socketException.Message.TrimEnd('.'), socketException.ErrorCode);
    }
}
