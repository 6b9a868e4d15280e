/*
 * How a DNS server is picked; FirstAvailable is zero and so the default.
 */
using System;

namespace ComponentPro.Net
{
	internal enum DnsServerSelection
	{
		FirstAvailable = 0,

		Random = 1,
	}
}
