// Written from its callers (c_E8A, c_HAB, EscherArray): a record's fixed run of bytes read from a stream.
using System.IO;

internal abstract partial class c_J7A
{
    // Reads count bytes.
    internal byte[] c_VHE(Stream stream, int count)
    {
        return ReadBytes(stream, count);
    }
}
