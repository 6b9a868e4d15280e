/// <summary>
/// Header kinds stored as a 16-bit unsigned value; None is 0.
/// </summary>
enum HeaderKind : ushort
{
    None = 0,
    Local = 1,
    Central = 2
}
