/*
 * Passes data through unchanged: c_H59 copies the first length bytes of input into a fresh output
 * array, and both c_O59 overloads hand the data to c_S59 and report the whole length as written.
 */
using System;

internal class c_BFB : c_ZEB
{
    public c_BFB(ComponentPro.IO.ProgressFileItem item, bool flag)
        : base(item, flag)
    { }

    public override bool c_H59(uint checksum, long length, bool isFinal, byte[] input, ref long outputLength, ref byte[] output)
    {
        output = new byte[(int)length];

        Array.Copy(input, output, (int)length);
        outputLength = length;
        return true;
    }

    public override bool c_O59(long position, int length, bool isFinal, byte[] data, out long written)
    {
        bool ignored;
        c_S59(data, position, length, out ignored);

        written = length;
        return true;
    }

    public override bool c_O59(long position, int length, ref byte[] data, out long written, out bool hasMore)
    {
        bool ignored;
        c_S59(data, position, length, out ignored);

        written = length;
        hasMore = false;
        // The caller's buffer is replaced by an empty array once c_S59 has taken it.
        data = new byte[0];
        return true;
    }

    public override void c_KOB()
    { }
}
