using ComponentPro.Net.Dns;

namespace ComponentPro.Net.Dns
{
	//
	// This enumerator represents the options for selecting the data returned 
	// when parsing a DNS record
	internal enum DnsRecordDataFormat
	{
		//
		// Return just the IP addresses
		// 
		IP_ADDRESS = 0,
		/// <summary>
		/// The values are not contiguous, since 3 is not used.
		/// </summary>
		FQDN_ADDRESS = 1,
		//
		// Return just the raw data
		//
		BINARY = 2,
		/// <summary>
		/// Values 4 and 5 have no comment explaining their meaning.
		/// </summary>
		BUFFER = 4,
		BUFFER_STRING = 5
	}

}
