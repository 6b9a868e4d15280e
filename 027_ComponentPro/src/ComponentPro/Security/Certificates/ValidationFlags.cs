/*
 * Validation flag set whose member names give their bit positions, plus composite masks for groups
 * of bits.
 */
using System;

namespace ComponentPro.Security.Certificates
{
	[Flags]
	internal enum ValidationFlags
	{
		None = 0,
		Bit0 = 1,
		Bit1 = 2,
		Bit2 = 4,
		/// <summary>
		/// 7 is the OR of Bit0, Bit1 and Bit2, so one mask tests all three.
		/// </summary>
		Bits0To2 = 7,
		Bit3 = 8,
		Bit4 = 16,
		Bit5 = 32,
		Bit7 = 128,
		Bit8 = 256,
		Bit9 = 512,
		Bit10 = 1024,
		Bit11 = 2048,
		/// <summary>
		/// 3840, or 0xF00, is the OR of Bit8 through Bit11.
		/// </summary>
		Bits8To11 = 3840,
		Bit15 = 32768,
		Bit14 = 16384,
		Bit28 = 268435456,
		Bit29 = 536870912,
		Bit30 = 1073741824
	}
}
