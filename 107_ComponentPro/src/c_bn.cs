/*
 * Flags a to g are single bits 1 to 64; h = 127 is all seven.
 */
using System;

[Flags]
internal enum c_bn : uint
{
    a = 1,
    b = 2,
    c = 4,
    d = 8,
    e = 16,
    f = 32,
    g = 64,
    h = 127
}
