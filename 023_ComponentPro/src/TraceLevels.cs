/*
 * Bit flags from None (0) through Verbose (16), each level a distinct power of two.
 */
using System;

[Flags]
internal enum TraceLevels {
    None = 0,
    Critical = 1,
    Error = 2,
    Warning = 4,
    Information = 8,
    Verbose = 16,
}
