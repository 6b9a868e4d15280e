/// <summary>
/// Values 1 through 4.
/// </summary>
internal enum c_cq : int
{
    a = 1,
    b,
    c,
    d
}
