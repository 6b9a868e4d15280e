/*
 * Short-backed flags with two bits: A is 8 and B is 2048.
 */
using System;

#nullable disable
namespace ComponentPro.Word
{
    [Flags]
    internal enum c_G4 : short
    {
        A = 8,
        B = 2048, // 0x0800
    }
}
