/*
 * The first three enums mirror, by name and value, the lowest members of the public
 * FileExistsResolveAction, RecursionMode and TimeComparisonGranularity enums; RecursionKind adds
 * Mode3 to Mode7.
 */
namespace ComponentPro.IO
{
    enum ResolveActionKind
    {
        Confirm = 0,
        Skip = 1,
        Overwrite = 2
    }

    enum RecursionKind
    {
        None = 0,
        Recursive = 1,
        SubFoldersMatchingSearchCondition = 2,
        Mode3 = 3,
        Mode4 = 4,
        Mode5 = 5,
        Mode6 = 6,
        Mode7 = 7
    }

    enum GranularityKind
    {
        None = 0,
        Seconds = 1,
        TwoSeconds = 2
    }

    enum TriStateKind
    {
        First = 0,
        Second = 1,
        Third = 2
    }
}
