/// <summary>
/// Query option bits that combine with bitwise OR; Standard is zero, meaning no option set.
/// </summary>
internal enum NativeQueryOptions
{
	Reserved=-16777216,
	Standard=0,
	NoNetbt=128,
	ReturnMessage=512,
	WireOnly=256,
	TreatAsFqdn=4096,
	NoLocalName=32,
	BypassCache=8,
	AcceptTruncatedResponse=1,
	UseTcpOnly=2,
	NoRecursion=4,
	NoWireQuery=16,
	NoHostsFile=64,
	DontResetTtlValues=1048576,
}
