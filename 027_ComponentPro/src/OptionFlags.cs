/*
 * 64-bit flag set in which Option1 to Option5 hold bits 0 to 4 and None is 0.
 */
using System;

[Flags]
internal enum OptionFlags : long
{
	None = 0,
	Option1 = 1,
	Option2 = 2,
	Option3 = 4,
	Option4 = 8,
	Option5 = 16
}
