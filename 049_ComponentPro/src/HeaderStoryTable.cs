using System;
using System.IO;

/// <summary>
/// The header story positions of a .doc file (PlcfHdd, at the FIB's fcPlcfHdd in the table stream): the character
/// positions, within the header text, where each header, footer and separator story starts, and one more for the end.
/// </summary>
internal class HeaderStoryTable
{
    private int[] positions;

    internal HeaderStoryTable()
    {
    }

    /// <summary>
    /// Reads the positions from the stream's position.
    /// </summary>
    internal HeaderStoryTable(Stream stream, int length)
    {
        if (stream == null)
            throw new ArgumentNullException("stream");
        if (length < 0 || length % 4 != 0)
            throw new InvalidTableException("Invalid header table size");
        byte[] data = new byte[length];
        if (stream.Read(data, 0, length) != length)
            throw new InvalidTableException("Header table beyond the end of the stream");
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
