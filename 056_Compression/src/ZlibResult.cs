/// <summary>
/// Zlib return codes: zero or positive for statuses, negative for errors.
/// </summary>
enum ZlibResult
{
    Ok = 0,
    StreamEnd = 1,
    NeedDictionary = 2,
    Errno = -1,
    StreamError = -2,
    DataError = -3,
    MemoryError = -4,
    BufferError = -5,
    VersionError = -6
}
