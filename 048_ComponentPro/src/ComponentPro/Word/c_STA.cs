/*
 * Four codes: A is 0, and B to D are 3 to 5.
 */
#nullable disable
namespace ComponentPro.Word
{
    internal enum c_STA
    {
        A = 0,
        B = 3,
        C = 4,
        D = 5,
    }
}
