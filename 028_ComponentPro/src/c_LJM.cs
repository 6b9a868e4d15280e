/// <summary>
/// Numeric codes listed out of order: 0x0 to 0x15, 23 to 27, and several values between 0x2F and
/// 0x66.
/// </summary>
internal enum c_LJM
{
    c_TNM = 0x0,
    c_HKM = 0x1,
    c_XJM = 0x4,
    c_WJM = 0x5,
    c_JKM = 0x6,
    c_KKM = 0x8,
    c_AKM = 0x9,
    c_UJM = 0xA,
    c_PJM = 0x2F,
    c_QJM = 0x35,
    c_CKM = 0x62,
    c_DKM = 0x64,
    c_GKM = 0x14,
    c_ZJM = 0x15,
    c_TJM = 0x16,
    c_NJM = 0x33,
    c_OJM = 0x39,
    c_MKM = 0x11,
    c_BKM = 0x12,
    c_VJM = 0x13,
    c_RJM = 0x32,
    c_SJM = 0x38,
    c_EKM = 0x63,
    c_FKM = 0x65,
    c_YJM = 0x66,
    c_PKM = 23,
    c_LKM = 24,
    c_QKM = 25,
    c_OKM = 26,
    c_NKM = 27
}
