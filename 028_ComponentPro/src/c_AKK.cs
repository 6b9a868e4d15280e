/// <summary>
/// Three-member enumeration with implicit values 0, 1 and 2.
/// </summary>
internal enum c_AKK
{
    c_FKK,
    c_HKK,
    c_JKK
}
