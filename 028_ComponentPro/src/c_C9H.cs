/// <summary>
/// Enumeration of zero plus the single bits 65536 and 131072.
/// </summary>
internal enum c_C9H
{
    c_A1,
    c_G5H = 65536,
    c_F5H = 131072
}
