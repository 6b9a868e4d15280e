/*
 * Long-based flag set: zero plus the single bits 1, 2, 4, 8 and 16.
 */
using System;

[Flags]
internal enum c_FYH : long
{
    c_A1 = 0L,
    c_WNE = 1L,
    c_P3H = 2L,
    c_T9H = 4L,
    c_U9H = 8L,
    c_AAJ = 0x10L
}
