namespace ComponentPro.Net.Dns
{
	/// <summary>
	/// Represents the status of a DNS exception.
	/// </summary>
	public enum DnsExceptionStatus
	{
		/// <summary>
		/// No error.
		/// </summary>
		Success = 0,
		/// <summary>
		/// No DNS servers are available.
		/// </summary>
		NoAvailableDnsServers = 1,
		/// <summary>
		/// Unable to connect to the DNS servers.
		/// </summary>
		UnableToConnectToDnsServers = 2,
		/// <summary>
		/// General failure.
		/// </summary>
		GeneralFailure = -1
	}
}
