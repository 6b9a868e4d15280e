/// <summary>
/// Four-member enumeration with implicit values 0 through 3.
/// </summary>
internal enum c_NYH
{
    c_GAK,
    c_M9J,
    c_N9J,
    c_P9J
}
