/// <summary>
/// Two-member enumeration with values 0 and 1.
/// </summary>
internal enum c_LPK
{
    c_PKK,
    c_NPK
}
