/*
 * Enum with three int codes: A is 0, B is 1 and C is 255.
 */
#nullable disable
namespace ComponentPro.Word
{
    internal enum BlipUsage
    {
        A,
        B,
        C = 255, // 0x000000FF
    }
}
