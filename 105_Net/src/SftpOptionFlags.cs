/*
 * Seven single-bit flags combinable with bitwise OR; None is zero.
 */
using System;

[Flags]
internal enum SftpOptionFlags
{
	None = 0,
	Option1 = 1,
	Option2 = 2,
	Option3 = 4,
	Option4 = 8,
	Option5 = 0x10,
	Option6 = 0x20,
	Option7 = 0x40
}
