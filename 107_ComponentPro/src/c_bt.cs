/// <summary>
/// Values a to w run 1 to 23; x to bb jump to 101 to 105.
/// </summary>
internal enum c_bt : int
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
    o,
    p,
    q,
    r,
    s,
    t,
    u,
    v,
    w,
    x = 101,
    y,
    z,
    ba,
    bb
}
