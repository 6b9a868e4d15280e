/*
 * Flush modes as flags: Full (3) contains the Partial bit (1), so a test for Partial also matches
 * Full.
 */
using System;

[Flags]
internal enum FlushMode
{
	None = 0,
	Partial = 1,
	Full = 3
}
