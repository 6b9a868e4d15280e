/*
 * 64-bit flag set holding bits 0 through 3.
 */
using System;

namespace ComponentPro.Security.Cryptography.Pkcs
{
    [Flags]
    internal enum SignerFlags : long
    {
        Bit0 = 1,
        Bit1 = 2,
        Bit2 = 4,
        Bit3 = 8
    }
}
