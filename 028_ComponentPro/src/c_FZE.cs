/// <summary>
/// Three values starting at -1, so c_GZE is 0 and c_HZE is 1.
/// </summary>
internal enum c_FZE
{
    c_QYH = -1,
    c_GZE,
    c_HZE
}
