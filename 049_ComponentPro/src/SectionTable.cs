using System;
using System.IO;

/// <summary>
/// The section table of a .doc file (PlcfSed, at the FIB's fcPlcfSed in the table stream): c_EQ5 sections, the
/// character positions where they start (c_EZ5, one more than the sections: the last is the end of the text) and a
/// descriptor for each (c_KZ3). (048's CharacterFormatConverter.cs names a shading record c_S5A too; this is the
/// table TableStream reads and writes.)
/// </summary>
internal class SectionTable
{
    private const int PositionSize = 4;
    private const int DescriptorSize = 12;

    private int[] positions = new int[1];
    private SectionDescriptor[] descriptors = new SectionDescriptor[0];

    internal SectionTable()
    {
    }

    /// <summary>
    /// Reads a section table of the given length from the stream's position.
    /// </summary>
    internal SectionTable(Stream stream, int length)
    {
        if (stream == null)
            throw new ArgumentNullException("stream");
        if (length < PositionSize || (length - PositionSize) % (PositionSize + DescriptorSize) != 0)
            throw new InvalidTableException("Invalid section table size");
        byte[] data = new byte[length];
        if (stream.Read(data, 0, length) != length)
            throw new InvalidTableException("Section table beyond the end of the stream");
        c_EQ5 = (length - PositionSize) / (PositionSize + DescriptorSize);
        int offset = 0;
        for (int i = 0; i <= descriptors.Length; i++, offset += PositionSize)
            positions[i] = BitConverter.ToInt32(data, offset);
        for (int i = 0; i < descriptors.Length; i++, offset += DescriptorSize)
        {
            descriptors[i].Unused = BitConverter.ToInt16(data, offset);
            descriptors[i].c_AS6 = BitConverter.ToUInt32(data, offset + 2);
            descriptors[i].Printer = BitConverter.ToInt16(data, offset + 6);
            descriptors[i].c_BS6 = BitConverter.ToInt32(data, offset + 8);
        }
    }

    /// <summary>
    /// Gets or sets the number of sections; setting it makes room for as many positions and descriptors, keeping those
    /// that fit.
    /// </summary>
    internal int c_EQ5
    {
        get { return descriptors.Length; }
        set
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException("value");
            int old = descriptors.Length;
            Array.Resize(ref descriptors, value);
            Array.Resize(ref positions, value + 1);
            for (int i = old; i < value; i++)
                descriptors[i] = new SectionDescriptor();
        }
    }

    /// <summary>
    /// Gets the character positions where the sections start.
    /// </summary>
    internal int[] c_EZ5
    {
        get { return positions; }
    }

    /// <summary>
    /// Gets the section descriptors.
    /// </summary>
    internal SectionDescriptor[] c_KZ3
    {
        get { return descriptors; }
    }

    /// <summary>
    /// Writes the section table and returns the number of bytes written.
    /// </summary>
    internal int c_CBC(Stream stream)
    {
        BinaryWriter writer = new BinaryWriter(stream);
        foreach (int position in positions)
            writer.Write(position);
        foreach (SectionDescriptor descriptor in descriptors)
        {
            writer.Write(descriptor.Unused);
            writer.Write(descriptor.c_AS6);
            writer.Write(descriptor.Printer);
            writer.Write(descriptor.c_BS6);
        }
        writer.Flush();
        return positions.Length * PositionSize + descriptors.Length * DescriptorSize;
    }
}

/// <summary>
/// A section descriptor (SED): c_AS6 the offset of the section's properties in the WordDocument stream
/// (uint.MaxValue for none), c_BS6 the printer data offset (-1 when there is none); the other two words kept as read.
/// </summary>
internal class SectionDescriptor
{
    internal short Unused;
    internal uint c_AS6 = uint.MaxValue;
    internal short Printer;
    internal int c_BS6 = -1;
}
