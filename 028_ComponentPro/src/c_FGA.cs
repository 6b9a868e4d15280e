/// <summary>
/// Four-member enumeration with implicit values 0 through 3.
/// </summary>
internal enum c_FGA
{
    c_CGA,
    c_DGA,
    c_EGA,
    c_GGA
}
