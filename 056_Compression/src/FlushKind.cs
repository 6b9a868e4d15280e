/// <summary>
/// Shares NoFlush and PartialFlush values with FlushType, but Finish is 2 here and 4 there.
/// </summary>
enum FlushKind
{
    NoFlush = 0,
    PartialFlush = 1,
    Finish = 2
}
