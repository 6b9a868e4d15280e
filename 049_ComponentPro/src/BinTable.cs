using System;
using System.IO;

/// <summary>
/// A bin table of a .doc file (PlcBteChpx or PlcBtePapx, at the FIB's fcPlcfBteChpx / fcPlcfBtePapx in the table
/// stream): c_EQ5 entries, the file offsets where their runs start (c_DQ5, one more than the entries: the last is the
/// end of the text) and for each the 512-byte page of the WordDocument stream that holds its formatting (c_O7V).
/// </summary>
internal class BinTable
{
    private const int PositionSize = 4;
    private const int PageEntrySize = 4;
    // The page number takes the low 22 bits of an entry.
    private const int PageMask = 0x3FFFFF;

    private uint[] positions = new uint[1];
    private BinTableEntry[] pages = new BinTableEntry[0];

    internal BinTable()
    {
    }

    /// <summary>
    /// Reads a bin table of the given length from the stream's position.
    /// </summary>
    internal BinTable(Stream stream, int length)
    {
        if (stream == null)
            throw new ArgumentNullException("stream");
        if (length < PositionSize || (length - PositionSize) % (PositionSize + PageEntrySize) != 0)
            throw new InvalidTableException("Invalid bin table size");
        byte[] data = new byte[length];
        if (stream.Read(data, 0, length) != length)
            throw new InvalidTableException("Bin table beyond the end of the stream");
        c_EQ5 = (length - PositionSize) / (PositionSize + PageEntrySize);
        int offset = 0;
        for (int i = 0; i <= pages.Length; i++, offset += PositionSize)
            positions[i] = BitConverter.ToUInt32(data, offset);
        for (int i = 0; i < pages.Length; i++, offset += PageEntrySize)
            pages[i].c_GBC = BitConverter.ToInt32(data, offset) & PageMask;
    }

    /// <summary>
    /// Gets or sets the number of entries; setting it makes room for as many positions and pages, keeping those that
    /// fit.
    /// </summary>
    internal int c_EQ5
    {
        get { return pages.Length; }
        set
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException("value");
            int old = pages.Length;
            Array.Resize(ref pages, value);
            Array.Resize(ref positions, value + 1);
            for (int i = old; i < value; i++)
                pages[i] = new BinTableEntry();
        }
    }

    /// <summary>
    /// Gets the file offsets where the entries' runs start.
    /// </summary>
    internal uint[] c_DQ5
    {
        get { return positions; }
    }

    /// <summary>
    /// Gets the entries' pages.
    /// </summary>
    internal BinTableEntry[] c_O7V
    {
        get { return pages; }
    }

    /// <summary>
    /// Gets the size that c_CBC writes.
    /// </summary>
    internal int c_QYB
    {
        get { return positions.Length * PositionSize + pages.Length * PageEntrySize; }
    }

    /// <summary>
    /// Writes the bin table.
    /// </summary>
    internal void c_CBC(Stream stream)
    {
        BinaryWriter writer = new BinaryWriter(stream);
        foreach (uint position in positions)
            writer.Write(position);
        foreach (BinTableEntry page in pages)
            writer.Write(page.c_GBC & PageMask);
        writer.Flush();
    }
}

/// <summary>
/// One entry of a bin table: the number of the 512-byte page (FKP) in the WordDocument stream.
/// </summary>
internal class BinTableEntry
{
    internal int c_GBC;
}
