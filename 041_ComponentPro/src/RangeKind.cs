/// <summary>
/// Explicit values run 0 to 4; Start is the zero default.
/// </summary>
internal enum RangeKind
{
    Start = 0,
    Value = 1,
    Unknown = 2,
    Other = 3,
    Error = 4
}
