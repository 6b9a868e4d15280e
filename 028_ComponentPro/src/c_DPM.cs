/// <summary>
/// Three-member enumeration with implicit values 0, 1 and 2.
/// </summary>
internal enum c_DPM
{
    c_EPM,
    c_MWM,
    c_BTM
}
