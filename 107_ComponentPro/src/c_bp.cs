/// <summary>
/// Byte-backed values 1 through 5 in declared order.
/// </summary>
internal enum c_bp : byte
{
    a = 1,
    b,
    c,
    d,
    e
}
