using System;
using System.IO;

/// <summary>
/// The header story positions of a .doc file (PlcfHdd, at the FIB's fcPlcfHdd in the table stream): the character
/// positions, within the header text, where each header, footer and separator story starts, and one more for the end.
/// </summary>
internal class c_K4A
{
    private int[] positions;

    internal c_K4A()
    {
    }

    /// <summary>
    /// Reads the positions from the stream's position.
    /// </summary>
    internal c_K4A(Stream stream, int length)
    {
        if (stream == null)
            throw new ArgumentNullException("stream");
        if (length < 0 || length % 4 != 0)
            throw new c_S3A("Invalid header table size");
        byte[] data = new byte[length];
        if (stream.Read(data, 0, length) != length)
            throw new c_S3A("Header table beyond the end of the stream");
        positions = new int[length / 4];
        Buffer.BlockCopy(data, 0, positions, 0, length);
    }

    /// <summary>
    /// Gets or sets the positions.
    /// </summary>
    internal int[] c_EZ5
    {
        get { return positions; }
        set { positions = value; }
    }

    /// <summary>
    /// Writes the positions and returns the number of bytes written.
    /// </summary>
    internal int c_CBC(Stream stream)
    {
        byte[] data = new byte[positions.Length * 4];
        Buffer.BlockCopy(positions, 0, data, 0, data.Length);
        stream.Write(data, 0, data.Length);
        return data.Length;
    }
}
