/// <summary>
/// Entry kinds, and a three-value ComparisonResult whose Equal is 0.
/// </summary>
enum ItemKind
{
    None = 0,
    File = 1,
    Directory = 2,
    Volume = 3
}

enum ComparisonResult
{
    Equal = 0,
    Newer = 1,
    Older = 2
}
