/// <summary>
/// Request kinds 1 and 2; no member is 0.
/// </summary>
internal enum RequestKind
{
    Kind1 = 1,
    Kind2
}
