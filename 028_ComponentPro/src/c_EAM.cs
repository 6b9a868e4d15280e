/// <summary>
/// Three-member enumeration numbered 0, 1 and 2 by default.
/// </summary>
internal enum c_EAM
{
    c_A1,
    c_XOB,
    c_HAM
}
