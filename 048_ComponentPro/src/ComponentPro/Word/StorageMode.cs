using System;

#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// M and L are 0, the same as A, so they cannot be told apart. E=48 equals F|G.
    /// </summary>
    [Flags]
    internal enum StorageMode : int
    {
        A = 0,
        B = 1,
        C = 2,
        D = 64, // 0x00000040
        E = 48, // 0x00000030
        F = 32, // 0x00000020
        G = 16, // 0x00000010
        /// <summary>
        /// These high single bits can be combined with the low values.
        /// </summary>
        H = 262144, // 0x00040000
        J = 4096, // 0x00001000
        K = 131072, // 0x00020000
        M = 0,
        L = 0,
        N = 65536, // 0x00010000
        O = 1048576, // 0x00100000
        P = 2097152, // 0x00200000
        Q = 134217728, // 0x08000000
        R = 4194304, // 0x00400000
        S = 67108864, // 0x04000000
    }
}
