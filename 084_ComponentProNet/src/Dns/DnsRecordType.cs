namespace ComponentPro.Net.Dns {
    /// <summary>
    /// Specifies the type of a DNS record.
    /// </summary>
    public enum DnsRecordType {
        /// <summary>Mail exchanger record (as defined in RFC 974)</summary>
        MX = 15
    }
}
