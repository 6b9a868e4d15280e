/*
 * Flag set whose member names give the bit each one holds; bits 2 to 7 have no member.
 */
using System;

namespace ComponentPro.Net
{
	[Flags]
	internal enum SessionOptions
	{
		None = 0,
		Bit0 = 1,
		Bit1 = 2,
		Bit8 = 256,
		Bit9 = 512,
		Bit10 = 1024,
		Bit11 = 2048,
		Bit12 = 4096,
		Bit13 = 8192
	}
}
