/*
 * Response codes of a DNS reply by numeric value; NotZone at 0x0a is followed by a gap up to
 * BadSignature at 0x10.
 */
namespace ComponentPro.Net
{
	internal enum DnsResponseCode
	{
		NoError = 0x0,
		FormatError = 0x1,
		ServerFailure = 0x2,
		NameError = 0x3,
		NotImplemented = 0x4,
		Refused = 0x5,
		YXDomain = 0x6,
        YXRRSet = 0x7,
		NXRRSet = 0x08,
		NotAuthoritative = 0x09,
		NotZone = 0x0a,
		BadSignature = 0x10,
		BadKey = 0x11,
		BadTime = 0x12,
		BadMode = 0x13,
		BadName = 0x14,
		BadAlgorithm = 0x15,
		BadTruncation = 0x16,
	}
}
