#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// The values run 832 to 837 and then jump to 889 to 895.
    /// </summary>
    internal enum c_L9A
    {
        A = 832, // 0x00000340
        B = 833, // 0x00000341
        C = 834, // 0x00000342
        D = 835, // 0x00000343
        E = 836, // 0x00000344
        F = 837, // 0x00000345
        G = 889, // 0x00000379
        H = 890, // 0x0000037A
        J = 891, // 0x0000037B
        K = 892, // 0x0000037C
        M = 893, // 0x0000037D
        L = 894, // 0x0000037E
        N = 895, // 0x0000037F
    }
}
