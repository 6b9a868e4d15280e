/*
 * Native counterpart of the public DnsRecordType, holding the same MX value of 15.
 */
namespace ComponentPro.Net
{
	internal enum NativeDnsRecordType
	{
		MX = 15,
	}
}
