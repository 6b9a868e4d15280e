/// <summary>
/// Flag set of four single-bit values: 1, 2, 32 and 4096.
/// </summary>
[System.Flags]
internal enum c_CYH
{
    c_W0H = 1,
    c_X0H = 2,
    c_Y0H = 32,
    c_DYH = 4096
}
