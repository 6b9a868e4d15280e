/// <summary>
/// Three timeout kinds numbered 0, 1 and 2.
/// </summary>
internal enum TimeoutKind
{
    Kind0,
    Kind1,
    Kind2
}
