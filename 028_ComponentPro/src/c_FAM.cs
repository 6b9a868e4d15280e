/// <summary>
/// Two-member enumeration with values 0 and 1.
/// </summary>
internal enum c_FAM
{
    c_BEM,
    c_JAM
}
