/// <summary>
/// Trace categories written by the socket layers.
/// </summary>
internal enum SocketTraceCategory
{
    Info,
}
