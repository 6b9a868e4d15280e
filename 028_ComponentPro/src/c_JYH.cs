/// <summary>
/// Two-member enumeration numbered 1 and 2, so the default value zero names neither member.
/// </summary>
internal enum c_JYH
{
    c_KYH = 1,
    c_MYH = 2
}
