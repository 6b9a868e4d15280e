/// <summary>
/// Two values, a = 0 and b = 1.
/// </summary>
internal enum c_cc : int
{
    a,
    b
}
