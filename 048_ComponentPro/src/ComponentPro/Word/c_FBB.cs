#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// A to D are consecutive from 260. E stands apart at 511.
    /// </summary>
    internal enum c_FBB
    {
        A = 260, // 0x00000104
        B = 261, // 0x00000105
        C = 262, // 0x00000106
        D = 263, // 0x00000107
        E = 511, // 0x000001FF
    }
}
