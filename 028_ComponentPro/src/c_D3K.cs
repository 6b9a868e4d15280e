/// <summary>
/// Two-member enumeration with values 0 and 1.
/// </summary>
internal enum c_D3K
{
    c_K3K,
    c_E3K
}
