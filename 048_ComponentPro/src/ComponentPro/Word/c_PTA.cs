/*
 * Enum with three int codes, A to C, set to 0 through 2.
 */
#nullable disable
namespace ComponentPro.Word
{
    internal enum c_PTA
    {
        A = 0,
        B = 1,
        C = 2,
    }
}
