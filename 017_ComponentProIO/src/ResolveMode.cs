
/*
 * Three values whose names carry only their positions, zero to two.
 */
namespace ComponentPro.IO
{
    internal enum ResolveMode
    {
        First,
        Second,
        Third
    }
}
