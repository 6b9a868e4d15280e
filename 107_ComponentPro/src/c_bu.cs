/// <summary>
/// a to j run 0 to 9; k repeats 9, then l to o are 10 to 13.
/// </summary>
internal enum c_bu : uint
{
    a,
    b,
    c,
    d,
    e,
    f,
    g,
    h,
    i,
    j,
    k = 9,
    l,
    m,
    n,
    o
}
