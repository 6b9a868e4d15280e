namespace ComponentPro.Net.Dns
{
	//
	// This enumerator represents the valid DNS resource record QTYPE and TYPE 
	// values, used by the ComponentPro Dns component. 
	public enum DnsRecordType
	{
		// mail routing information 
		MX = 15
	}
}
