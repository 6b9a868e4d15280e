/*
 * Enum with four int codes, A to D, numbered 0 to 3.
 */
#nullable disable
namespace ComponentPro.Word
{
    internal enum JustificationCode
    {
        A,
        B,
        C,
        D,
    }
}
