/// <summary>
/// Members share their names with c_C9H's members but are numbered 0 and 1.
/// </summary>
internal enum c_FGE
{
    c_G5H,
    c_F5H
}
