/*
 * Flags: A is 0, B to F are single bits, and G sets bits 30, 1 and 0.
 */
using System;

#nullable disable
namespace ComponentPro.Word
{
    [Flags]
    internal enum c_FAB
    {
        A = 0,
        B = 1,
        C = 2,
        D = 4,
        E = 8,
        F = 16, // 0x00000010
        G = 1073741827, // 0x40000003
    }
}
