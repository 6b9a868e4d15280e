/*
 * Four codes A to D starting at 1, so default(StyleKind) matches none.
 */
#nullable disable
namespace ComponentPro.Word
{
    internal enum StyleKind
    {
        A = 1,
        B = 2,
        C = 3,
        D = 4,
    }
}
