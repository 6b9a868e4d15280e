/// <summary>
/// Three reply kinds numbered 0, 1 and 2.
/// </summary>
internal enum ReplyKind
{
    Kind0,
    Kind1,
    Kind2
}
