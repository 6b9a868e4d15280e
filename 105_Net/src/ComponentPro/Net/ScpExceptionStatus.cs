namespace ComponentPro.Net
{
    /// <summary>The reason why an SCP exception was thrown.</summary>
    public enum ScpExceptionStatus
    {
        /// <summary>Connection establishment failed because of a network error.</summary>
        ConnectionFailed = 0,
        /// <summary>Connection has been closed because of a network error.</summary>
        ConnectionClosed = 1,
        /// <summary>Connection establishment failed because of a socket-level error.</summary>
        SocketError = 2,
        /// <summary>The destination host name was not found.</summary>
        UnknownHost = 3,
        /// <summary>Protocol violation or incorrect protocol command usage.</summary>
        ProtocolError = 4,
        /// <summary>The proxy host name was not found.</summary>
        UnknownProxyHost = 5,
        /// <summary>An unknown error occurred.</summary>
        UnknownError = 6,
        /// <summary>The remote host returned invalid data.</summary>
        InvalidResponse = 7,
        /// <summary>The operation timed out.</summary>
        Timeout = 8,
        /// <summary>An asynchronous operation failed.</summary>
        AsyncError = 9,
        /// <summary>The operation failed.</summary>
        OperationFailed = 10,
    }
}
