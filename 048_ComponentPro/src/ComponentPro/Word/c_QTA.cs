/*
 * Three codes, 1, 2 and 4; c_GUA holds one of them.
 */
#nullable disable
namespace ComponentPro.Word
{
    internal enum c_QTA
    {
        A = 1,
        B = 2,
        C = 4,
    }
}
