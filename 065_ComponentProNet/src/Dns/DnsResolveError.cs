using ComponentPro.Net.Dns;

namespace ComponentPro.Net.Dns
{
	//
	// This enumerator represents the valid error codes.

	internal enum DnsResolveError
	{
		/// <summary>
		/// Numbering starts at 1. Zero is not defined here.
		/// </summary>
		RESOLVE_NO_AVAIL_NS = 1,
		RESOLVE_NO_NS_RESPONSE = 2,
		RESOLVE_NOT_AUTHORATIVE = 3,
		RESOLVE_INVALID_RESPONSE = 4
	}
}
