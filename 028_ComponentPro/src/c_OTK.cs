/// <summary>
/// Seventeen codes running from -1 (c_EGA) through 15 with no gaps.
/// </summary>
internal enum c_OTK
{
    c_EGA = -1,
    c_OGG,
    c_PDM,
    c_PTK,
    c_T2K,
    c_XUA,
    c_TTK,
    c_UTK,
    c_QDM,
    c_J3K,
    c_RDM,
    c_V2K,
    c_Y2K,
    c_SDM,
    c_U2K,
    c_TDM,
    c_UDM
}
