/*
 * Two codes, 1 and 2, so a default value of 0 matches neither.
 */
#nullable disable
namespace ComponentPro.Word
{
    internal enum c_O7A
    {
        A = 1,
        B = 2,
    }
}
