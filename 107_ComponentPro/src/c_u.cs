/*
 * Flags where c = 3 combines a and b.
 */
using System;

[Flags]
internal enum c_u : int
{
    a = 1,
    b = 2,
    c = 3
}
