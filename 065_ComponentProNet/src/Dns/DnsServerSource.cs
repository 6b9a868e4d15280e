using ComponentPro.Net.Dns;

namespace ComponentPro.Net.Dns
{
	//
	// This enumerator represents the sources the DNS servers are read from.

	internal enum DnsServerSource { 
			/// <summary>
			/// Zero is the default value of this enum.
			/// </summary>
			NetworkParameters = 0, 
			AdapterInfo = 1
		}
}
