/*
 * Enum with five int codes, A to E, set to 0 through 4.
 */
#nullable disable
namespace ComponentPro.Word
{
    internal enum LineAlignment
    {
        A = 0,
        B = 1,
        C = 2,
        D = 3,
        E = 4,
    }
}
