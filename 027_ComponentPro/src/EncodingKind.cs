/// <summary>
/// Three encoding kinds numbered 0, 1 and 2.
/// </summary>
internal enum EncodingKind
{
    Kind0,
    Kind1,
    Kind2
}
