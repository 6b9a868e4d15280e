namespace ComponentPro.Net.Dns {
    /// <summary>
    /// Success stays 0 and GeneralFailure -1, matching the email validator status convention; any
    /// new DNS codes should take positive values.
    /// </summary>
    public enum DnsExceptionStatus {
        /// <summary>Success status. Used to resolve generic exception assignment to the specific exception type.</summary>
        Success = 0,

        /// <summary>No available DNS servers - it's not possible to connect to the server and query DNS.</summary>
        NoAvailableDnsServers = 1,

        /// <summary>Unable to connect to DNS server.</summary>
        UnableToConnectToDnsServers = 2,

        /// <summary>A general failure occurred.</summary>
        GeneralFailure = -1
    }
}
