/// <summary>
/// Three values 0 to 2; c_dm uses them as the origin when seeking.
/// </summary>
internal enum c_be
{
    a,
    b,
    c
}
