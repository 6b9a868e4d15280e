/// <summary>
/// Three-member enumeration with implicit values 0, 1 and 2.
/// </summary>
internal enum c_BGA
{
    c_CGA,
    c_DGA,
    c_EGA
}
