/*
 * Tells which way data flows: incoming, outgoing, or both ways.
 */
namespace ComponentPro.Net.Terminal
{
    internal enum DataDirection
    {
        Incoming = 0,
        Outgoing = 1,
        Both = 2,
    }
}
