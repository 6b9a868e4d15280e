/// <summary>
/// Level values 0, 2 and 4; c_VNC drops events whose level is above its chosen level.
/// </summary>
internal enum c_NWC
{
    c_A1,
    c_OWC = 2,
    c_XGM = 4
}
