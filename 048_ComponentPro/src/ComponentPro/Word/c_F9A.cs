#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// The values run 448 to 471 and then jump to 507 to 511. Values in the gap are not named.
    /// </summary>
    internal enum c_F9A
    {
        A = 448, // 0x000001C0
        B = 449, // 0x000001C1
        C = 450, // 0x000001C2
        D = 451, // 0x000001C3
        E = 452, // 0x000001C4
        F = 453, // 0x000001C5
        G = 454, // 0x000001C6
        H = 455, // 0x000001C7
        J = 456, // 0x000001C8
        K = 457, // 0x000001C9
        M = 458, // 0x000001CA
        L = 459, // 0x000001CB
        N = 460, // 0x000001CC
        O = 461, // 0x000001CD
        P = 462, // 0x000001CE
        Q = 463, // 0x000001CF
        R = 464, // 0x000001D0
        S = 465, // 0x000001D1
        T = 466, // 0x000001D2
        U = 467, // 0x000001D3
        V = 468, // 0x000001D4
        W = 469, // 0x000001D5
        X = 470, // 0x000001D6
        Y = 471, // 0x000001D7
        Z = 507, // 0x000001FB
        AA = 508, // 0x000001FC
        BA = 509, // 0x000001FD
        CA = 510, // 0x000001FE
        DA = 511, // 0x000001FF
    }
}
