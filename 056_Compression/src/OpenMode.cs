/// <summary>
/// Read (0, the default) or Write mode.
/// </summary>
enum OpenMode
{
    Read = 0,
    Write = 1
}
