namespace ComponentPro.Net {
    /// <summary>
    /// Specifies the status of an error that occurs while querying a remote DNS server.
    /// </summary>
    public enum DnsExceptionStatus {
        /// <summary>
        /// Successfully.
        /// </summary>
        Success=0,
        /// <summary>
        /// Unexpected violent reading message buffer.
        /// </summary>
        MsgBufferError=1,
        /// <summary>
        /// No available Dns servers or no internet connection.
        /// </summary>
        NoAvailableDnsServers=2,
        /// <summary>
        /// An asynchronous error occurred.
        /// </summary>
        AsyncError=3,
        /// <summary>
        /// General failure.
        /// </summary>
        GeneralFailure=-1,
    }
}
