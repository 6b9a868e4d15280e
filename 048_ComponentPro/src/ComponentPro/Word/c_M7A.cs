/*
 * Enum with five int codes, A to E, set to 1 through 5.
 */
#nullable disable
namespace ComponentPro.Word
{
    internal enum c_M7A
    {
        A = 1,
        B = 2,
        C = 3,
        D = 4,
        E = 5,
    }
}
