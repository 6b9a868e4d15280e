#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// The values run 384 to 412 and then jump to 443 to 447. The gap is never filled, so a value
    /// in between is not a named member.
    /// </summary>
    internal enum c_E9A
    {
        A = 384, // 0x00000180
        B = 385, // 0x00000181
        C = 386, // 0x00000182
        D = 387, // 0x00000183
        E = 388, // 0x00000184
        F = 389, // 0x00000185
        G = 390, // 0x00000186
        H = 391, // 0x00000187
        J = 392, // 0x00000188
        K = 393, // 0x00000189
        M = 394, // 0x0000018A
        L = 395, // 0x0000018B
        N = 396, // 0x0000018C
        O = 397, // 0x0000018D
        P = 398, // 0x0000018E
        Q = 399, // 0x0000018F
        R = 400, // 0x00000190
        S = 401, // 0x00000191
        T = 402, // 0x00000192
        U = 403, // 0x00000193
        V = 404, // 0x00000194
        W = 405, // 0x00000195
        X = 406, // 0x00000196
        Y = 407, // 0x00000197
        Z = 408, // 0x00000198
        AA = 409, // 0x00000199
        BA = 410, // 0x0000019A
        CA = 411, // 0x0000019B
        DA = 412, // 0x0000019C
        EA = 443, // 0x000001BB
        FA = 444, // 0x000001BC
        GA = 445, // 0x000001BD
        HA = 446, // 0x000001BE
        JA = 447, // 0x000001BF
    }
}
