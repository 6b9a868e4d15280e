/// <summary>
/// Message kinds numbered 1 through 6; no member is 0.
/// </summary>
internal enum MessageKind
{
    Kind1 = 1,
    Kind2,
    Kind3,
    Kind4,
    Kind5,
    Kind6
}
