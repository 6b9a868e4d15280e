/// <summary>
/// Nine-member enumeration with implicit values 0 through 8.
/// </summary>
internal enum c_F9H
{
    c_A1,
    c_H9H,
    c_J9H,
    c_K9H,
    c_M9H,
    c_L9H,
    c_A2D,
    c_N9H,
    c_O9H
}
