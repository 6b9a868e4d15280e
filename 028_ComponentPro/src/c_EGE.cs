/// <summary>
/// Flag set where c_SJK (7) combines the three lowest bits and c_B5H (0xF00) is a four-bit mask.
/// </summary>
[System.Flags]
internal enum c_EGE
{
    c_A1 = 0,
    c_Y4H = 1,
    c_E5H = 2,
    c_Z4H = 4,
    c_SJK = 7,
    c_D5H = 8,
    c_A5H = 0x10,
    c_RZE = 0x20,
    c_C5H = 0x80,
    c_B5H = 0xF00,
    c_O5H = 0x20000000
}
