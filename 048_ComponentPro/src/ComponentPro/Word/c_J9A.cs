#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// The values run 640 to 648 and then jump to 700 to 703.
    /// </summary>
    internal enum c_J9A
    {
        A = 640, // 0x00000280
        B = 641, // 0x00000281
        C = 642, // 0x00000282
        D = 643, // 0x00000283
        E = 644, // 0x00000284
        F = 645, // 0x00000285
        G = 646, // 0x00000286
        H = 647, // 0x00000287
        J = 648, // 0x00000288
        K = 700, // 0x000002BC
        M = 701, // 0x000002BD
        L = 702, // 0x000002BE
        N = 703, // 0x000002BF
    }
}
