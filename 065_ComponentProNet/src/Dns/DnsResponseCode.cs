/*
 * Names DNS response codes by numeric value; 11 to 15 have no member, so BadVersion at 16 follows
 * NotZone at 10.
 */
using ComponentPro.Net.Dns;

namespace ComponentPro.Net.Dns
{
	//
	// This enumerator represents the DNS response codes (RCODE).
	internal enum DnsResponseCode
	{
		NoError = 0,
		FormatError = 1,
		ServerFailure = 2,
		NameError = 3,
		NotImplemented = 4,
		Refused = 5,
		YxDomain = 6,
		YxRrSet = 7,
		NxRrSet = 8,
		NotAuth = 9,
		NotZone = 10,
		BadVersion = 16,
		BadKey = 17,
		BadTime = 18,
		BadMode = 19,
		BadName = 20,
		BadAlgorithm = 21,
		BadTruncation = 22
	}
}
