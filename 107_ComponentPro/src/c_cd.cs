/// <summary>
/// Values 0 through 5, with a as the default zero.
/// </summary>
internal enum c_cd : int
{
    a,
    b,
    c,
    d,
    e,
    f
}
