/*
 * Bit flags in which every member is a single bit whose position matches the number in its name,
 * e.g. Flag28 is 0x10000000; declaration order has no effect on the values.
 */
using System;

[Flags]
internal enum ClientFlags {
    Flag17 = 0x00020000,
    Flag5 = 0x00000020,
    Flag10 = 0x00000400,
    Flag4 = 0x00000010,
    Flag0 = 0x00000001,
    Flag16 = 0x00010000,
    Flag21 = 0x00200000,
    Flag19 = 0x00080000,
    Flag3 = 0x00000008,
    Flag9 = 0x00000200,
    Flag8 = 0x00000100,
    Flag6 = 0x00000040,
    Flag14 = 0x00004000,
    Flag23 = 0x00800000,
    Flag1 = 0x00000002,
    Flag12 = 0x00001000,
    Flag11 = 0x00000800,
    Flag28 = 0x10000000,
    Flag2 = 0x00000004,
    Flag13 = 0x00002000,
    Flag7 = 0x00000080,
    Flag15 = 0x00008000,
    Flag18 = 0x00040000,
}
