#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// The values run 576 to 587 and then jump to 639.
    /// </summary>
    internal enum c_H9A
    {
        A = 576, // 0x00000240
        B = 577, // 0x00000241
        C = 578, // 0x00000242
        D = 579, // 0x00000243
        E = 580, // 0x00000244
        F = 581, // 0x00000245
        G = 582, // 0x00000246
        H = 583, // 0x00000247
        J = 584, // 0x00000248
        K = 585, // 0x00000249
        M = 586, // 0x0000024A
        L = 587, // 0x0000024B
        N = 639, // 0x0000027F
    }
}
