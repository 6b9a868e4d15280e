/// <summary>
/// Response kinds as integers, with None at zero as the default.
/// </summary>
internal enum ResponseKind : int
{
None = 0,
Partial = 1,
Complete = 2,
}
