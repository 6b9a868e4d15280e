/// <summary>
/// Trace categories written by the socket layers.
/// </summary>
internal enum c_TF
{
    Info,
}
