using System;

#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// Despite the Flags attribute, several members are not single bits, for example A=11 and F=31.
    /// OR-ing members or using HasFlag does not identify one member uniquely.
    /// </summary>
    [Flags]
    internal enum VariantType
    {
        A = 11, // 0x0000000B
        B = 22, // 0x00000016
        C = 3,
        D = 2,
        E = 19, // 0x00000013
        F = 31, // 0x0000001F
        G = 30, // 0x0000001E
        H = 64, // 0x00000040
        J = 65, // 0x00000041
        K = 4096, // 0x00001000
        M = 12, // 0x0000000C
        L = 5,
        N = 0,
        O = 1,
        P = 71, // 0x00000047
        Q = 4126, // 0x0000101E
        R = 4127, // 0x0000101F
        S = 4108, // 0x0000100C
    }
}
