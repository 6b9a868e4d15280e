/// <summary>
/// Flush requests, numbered from 0 (NoFlush) to 4 (Finish).
/// </summary>
enum FlushType 
{
    NoFlush = 0,
    PartialFlush = 1,
    SyncFlush = 2,
    FullFlush = 3,
    Finish = 4
}
