/*
 * Eight values whose names carry only their positions, zero through seven.
 */
namespace ComponentPro.IO
{
    internal enum MatchKind : int { First, Second, Third, Fourth, Fifth, Sixth, Seventh, Eighth }
}
