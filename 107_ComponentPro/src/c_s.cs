/// <summary>
/// Sparse integer codes from 2 to 267, each member with an explicit value.
/// </summary>
internal enum c_s : int
{
    a = 2,
    b = 3,
    c = 5,
    d = 6,
    e = 18,
    f = 25,
    g = 29,
    h = 30,
    i = 32,
    j = 39,
    k = 80,
    l = 87,
    m = 110,
    n = 112,
    o = 123,
    p = 145,
    q = 183,
    r = 206,
    s = 267
}
