using System;
using System.IO;

/// <summary>
/// The piece table of a .doc file (the PlcPcd inside the Clx that the FIB's fcClx points to): c_EQ5 pieces, the
/// character positions where they start (c_DQ5, one more than the pieces: the last is the end of the text) and each
/// piece's descriptor (c_O7V) with its file offset (c_QR6, as stored: bit 30 set for 8-bit text at half the
/// offset). It is read from the PlcPcd's bytes and written as a whole Clx (one Pcdt block); c_QYB is that size.
/// </summary>
internal class PieceTable
{
    private const int PositionSize = 4;
    private const int DescriptorSize = 8;
    private const byte PcdtType = 2;

    private uint[] positions = new uint[1];
    private PieceTable.Piece[] pieces = new PieceTable.Piece[0];

    /// <summary>
    /// One piece descriptor (PCD): the flags word, the file offset and the property modifier.
    /// </summary>
    internal class Piece
    {
        internal ushort Flags;
        internal uint c_QR6;
        internal ushort Modifier;

        /// <summary>
        /// The descriptor's first flag (bit 0 of its flags word).
        /// </summary>
        internal bool c_PR6
        {
            get { return (Flags & 1) != 0; }
            set { Flags = (ushort)(value ? Flags | 1 : Flags & ~1); }
        }
    }

    internal PieceTable()
    {
    }

    /// <summary>
    /// Reads a PlcPcd: (n + 1) character positions, then n 8-byte descriptors.
    /// </summary>
    internal PieceTable(byte[] data)
    {
        if (data == null)
            throw new ArgumentNullException("data");
        if (data.Length < PositionSize || (data.Length - PositionSize) % (PositionSize + DescriptorSize) != 0)
            throw new InvalidTableException("Invalid piece table size");
        c_EQ5 = (data.Length - PositionSize) / (PositionSize + DescriptorSize);
        int offset = 0;
        for (int i = 0; i <= pieces.Length; i++, offset += PositionSize)
            positions[i] = BitConverter.ToUInt32(data, offset);
        for (int i = 0; i < pieces.Length; i++, offset += DescriptorSize)
        {
            pieces[i].Flags = BitConverter.ToUInt16(data, offset);
            pieces[i].c_QR6 = BitConverter.ToUInt32(data, offset + 2);
            pieces[i].Modifier = BitConverter.ToUInt16(data, offset + 6);
        }
    }

    /// <summary>
    /// Gets or sets the number of pieces; setting it makes room for as many positions and descriptors, keeping those
    /// that fit.
    /// </summary>
    internal int c_EQ5
    {
        get { return pieces.Length; }
        set
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException("value");
            int old = pieces.Length;
            Array.Resize(ref pieces, value);
            Array.Resize(ref positions, value + 1);
            for (int i = old; i < value; i++)
                pieces[i] = new PieceTable.Piece();
        }
    }

    /// <summary>
    /// Gets the character positions: piece i holds the text from c_DQ5[i] up to c_DQ5[i + 1].
    /// </summary>
    internal uint[] c_DQ5
    {
        get { return positions; }
    }

    /// <summary>
    /// Gets the piece descriptors.
    /// </summary>
    internal PieceTable.Piece[] c_O7V
    {
        get { return pieces; }
    }

    /// <summary>
    /// Gets the size of the Clx that c_CBC writes.
    /// </summary>
    internal int c_QYB
    {
        get { return 1 + 4 + PlcSize; }
    }

    private int PlcSize
    {
        get { return positions.Length * PositionSize + pieces.Length * DescriptorSize; }
    }

    /// <summary>
    /// Writes the Clx: the Pcdt block type, the PlcPcd's size and the PlcPcd.
    /// </summary>
    internal void c_CBC(Stream stream)
    {
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(PcdtType);
        writer.Write(PlcSize);
        foreach (uint position in positions)
            writer.Write(position);
        foreach (PieceTable.Piece piece in pieces)
        {
            writer.Write(piece.Flags);
            writer.Write(piece.c_QR6);
            writer.Write(piece.Modifier);
        }
        writer.Flush();
    }
}
