#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// The values are not contiguous: 770 and 829 are skipped, and the range jumps from 774 to 826.
    /// </summary>
    internal enum c_M9A
    {
        A = 769, // 0x00000301
        B = 771, // 0x00000303
        C = 772, // 0x00000304
        D = 773, // 0x00000305
        E = 774, // 0x00000306
        F = 826, // 0x0000033A
        G = 827, // 0x0000033B
        H = 828, // 0x0000033C
        J = 830, // 0x0000033E
        K = 831, // 0x0000033F
    }
}
