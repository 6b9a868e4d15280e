/*
 * Four codes, A to D, holding 1, 2, 4 and 8.
 */
#nullable disable
namespace ComponentPro.Word
{
    internal enum c_SUA
    {
        A = 1,
        B = 2,
        C = 4,
        D = 8,
    }
}
