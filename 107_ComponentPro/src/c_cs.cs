/// <summary>
/// Values 1 through 15; c_ek passes b, c and k to c_cu.
/// </summary>
internal enum c_cs : int
{
    a = 1,
    b,
    c,
    d,
    e,
    f,
    g,
    h,
    i,
    j,
    k,
    l,
    m,
    n,
    o
}
