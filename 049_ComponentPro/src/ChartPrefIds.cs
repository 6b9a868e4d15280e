/// <summary>
/// Named negative integer constants, -1 to -4, for chart pref identifiers.
/// </summary>
sealed class ChartPrefIds
{
    public const int NotYetImplemented = -1;
    public const int DefinedNames = -2;
    public const int ObjectPool = -3;
    public const int CompObj = -4;
}
