using ComponentPro.Net.Dns;

namespace ComponentPro.Net.Dns
{
	//
	// This enumerator represents the DNS resource record QTYPE values
	// that are queried, as specified by RFC 1035. 
	internal enum DnsQueryType
	{
		// mail routing information 
        MX = 15
	}
}
