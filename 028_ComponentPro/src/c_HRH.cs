/// <summary>
/// Seven-member enumeration with implicit values 0 through 6.
/// </summary>
internal enum c_HRH
{
    c_KRH,
    c_JRH,
    c_PRH,
    c_FYJ,
    c_GYJ,
    c_MRH,
    c_ORH
}
