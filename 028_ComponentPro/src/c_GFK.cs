/// <summary>
/// Five values starting at -1; c_A1 is 0, and the rest follow as 1 to 3.
/// </summary>
internal enum c_GFK
{
    c_KFK = -1,
    c_A1,
    c_NFK,
    c_OFK,
    c_HFK
}
