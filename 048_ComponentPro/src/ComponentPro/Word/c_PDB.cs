/*
 * Eight codes run from A at -1 to H at 6.
 */
#nullable disable
namespace ComponentPro.Word
{
    internal enum c_PDB
    {
        A = -1,
        B = 0,
        C = 1,
        D = 2,
        E = 3,
        F = 4,
        G = 5,
        H = 6,
    }
}
