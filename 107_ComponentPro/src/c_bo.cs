/// <summary>
/// d and e share the value 8; k is the top bit, 2147483648.
/// </summary>
internal enum c_bo : uint
{
    a = 1,
    b,
    c = 4,
    d = 8,
    e = 8,
    f = 16,
    g = 32,
    h = 64,
    i = 128,
    j = 256,
    k = 2147483648
}
