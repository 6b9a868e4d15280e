/*
 * Enum with two int codes: A is 0 and B is 254.
 */
#nullable disable
namespace ComponentPro.Word
{
    internal enum BlipCompression
    {
        A = 0,
        B = 254, // 0x000000FE
    }
}
