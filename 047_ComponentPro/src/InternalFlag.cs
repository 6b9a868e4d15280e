/*
 * Marks one flag bit: Set is 16, which is bit 4, and None is 0.
 */
using System;

[Serializable]
internal enum InternalFlag
{
	Set = 16,
	None = 0
}
