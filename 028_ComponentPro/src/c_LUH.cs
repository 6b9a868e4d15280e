/// <summary>
/// Signed codes running from -4 to -1, then 1 to 6, then scattered values up to 30; no member has
/// the value 0.
/// </summary>
internal enum c_LUH
{
    c_ZUH = -4,
    c_AVH = -3,
    c_EGA = -2,
    c_CEF,
    c_WGG = 1,
    c_BVH,
    c_CVH,
    c_DVH,
    c_ZOA,
    c_YNE,
    c_EVH = 10,
    c_FVH = 16,
    c_FSA = 17,
    c_GVH = 19,
    c_HVH = 20,
    c_JVH = 22,
    c_KVH = 23,
    c_MVH = 24,
    c_LVH = 25,
    c_NVH = 26,
    c_OVH = 27,
    c_PVH = 28,
    c_QVH = 30,
    c_RVH = 12
}
