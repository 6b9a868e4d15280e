/*
 * Flags: A is 0 and B to E are bits 1, 2, 4 and 8.
 */
using System;

#nullable disable
namespace ComponentPro.Word
{
    [Flags]
    internal enum c_R3A
    {
        A = 0,
        B = 1,
        C = 2,
        D = 4,
        E = 8,
    }
}
