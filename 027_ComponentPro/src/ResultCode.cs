/// <summary>
/// Result codes 0, 1, 3 to 6 and 15; values 2 and 7 to 14 have no member.
/// </summary>
internal enum ResultCode
{
    Code0,
    Code1,
    Code3 = 3,
    Code4,
    Code5,
    Code6,
    Code15 = 15
}
