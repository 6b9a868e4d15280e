using System.Net;
using ComponentPro.Net;

namespace ComponentPro.Net.Dns {
	/// <summary>
	/// Lists the types of exception that can be thrown during a Dns request.
	/// </summary>
	public enum DnsExceptionStatus {
		/// <summary>
		/// Operation completed successfully.
		/// </summary>
		Success = 0,
		/// <summary>
		/// No DNS servers available.
		/// </summary>
		NoAvailableDnsServers,
		/// <summary>
		/// Unable to connect to all the DNS servers.
		/// </summary>
		UnableToConnectToDnsServers,
		/// <summary>
		/// A general failure has occurred.
		/// </summary>
		GeneralFailure = -1
	}

	/// <summary>
	/// Lists the DNS record types.
	/// </summary>
	public enum DnsRecordType {
		/// <summary>
		/// Mail exchange record.
		/// </summary>
		MX = 15
	}
}

/// <summary>
/// Transport for DNS queries. Udp is zero, so an unset field means UDP.
/// </summary>
internal enum DnsProtocol {
	Udp = 0,
	Tcp
}
