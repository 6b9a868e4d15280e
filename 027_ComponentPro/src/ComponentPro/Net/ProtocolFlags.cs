/*
 * Flag set whose member names give the bit each one holds, with None as 0; members combine with
 * bitwise OR.
 */
using System;

namespace ComponentPro.Net
{
	[Flags]
	internal enum ProtocolFlags
	{
		None = 0,
		Bit0 = 1,
		Bit16 = 65536,
		Bit17 = 131072
	}
}
