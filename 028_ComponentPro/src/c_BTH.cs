/// <summary>
/// Two-member enumeration; c_ETH is 0 and c_CTH is 1.
/// </summary>
internal enum c_BTH
{
    c_ETH,
    c_CTH
}
