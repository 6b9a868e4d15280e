/*
 * Unknown is -1, below versions numbered 0 to 3, so the default value is Version0.
 */
using ComponentPro.Net;

internal enum ProtocolVersion
{
	Unknown = -1,
	Version0,
	Version1,
	Version2,
	Version3
}
