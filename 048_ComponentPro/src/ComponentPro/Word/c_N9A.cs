#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// The values run 896 to 904 and then jump to 953 to 959.
    /// </summary>
    internal enum c_N9A
    {
        A = 896, // 0x00000380
        B = 897, // 0x00000381
        C = 898, // 0x00000382
        D = 899, // 0x00000383
        E = 900, // 0x00000384
        F = 901, // 0x00000385
        G = 902, // 0x00000386
        H = 903, // 0x00000387
        J = 904, // 0x00000388
        K = 953, // 0x000003B9
        M = 954, // 0x000003BA
        L = 955, // 0x000003BB
        N = 956, // 0x000003BC
        O = 957, // 0x000003BD
        P = 958, // 0x000003BE
        Q = 959, // 0x000003BF
    }
}
