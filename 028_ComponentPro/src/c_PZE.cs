/*
 * Long-based flag set of the bits 1, 2, 4 and 8.
 */
using System;

[Flags]
internal enum c_PZE : long
{
    c_DGK = 1L,
    c_HGK = 2L,
    c_QZE = 4L,
    c_ZFE = 8L
}
