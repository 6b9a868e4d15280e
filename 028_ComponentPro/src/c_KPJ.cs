/// <summary>
/// Values 0, 1 and 3; the value 2 is skipped.
/// </summary>
internal enum c_KPJ
{
    c_GZE,
    c_HZE,
    c_NPJ = 3
}
