/// <summary>
/// Values 0 to 2; c_VNC.c_YNC checks for c_N4 before securing.
/// </summary>
internal enum c_DHM
{
    c_A1,
    c_N4,
    c_NCC
}
