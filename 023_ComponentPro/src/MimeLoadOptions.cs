/*
 * Bit flags on a 64-bit base: each member is 1L shifted left by the number in its name, so any set
 * of them combines with bitwise OR into one long.
 */
using System;

[Flags]
internal enum MimeLoadOptions : long {
    Flag0 = (1L << 0),
    Flag1 = (1L << 1),
    Flag2 = (1L << 2),
    Flag3 = (1L << 3),
    Flag4 = (1L << 4),
    Flag5 = (1L << 5),
    Flag6 = (1L << 6),
    Flag7 = (1L << 7),
    Flag8 = (1L << 8),
    Flag9 = (1L << 9),
    Flag10 = (1L << 10),
    Flag11 = (1L << 11),
    Flag12 = (1L << 12),
    Flag13 = (1L << 13),
    Flag14 = (1L << 14),
    Flag15 = (1L << 15),
    Flag16 = (1L << 16),
    Flag17 = (1L << 17),
    Flag18 = (1L << 18),
    Flag20 = (1L << 20),
    Flag24 = (1L << 24),
    Flag25 = (1L << 25),
    Flag26 = (1L << 26),
}
