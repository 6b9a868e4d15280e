using System;
using System.IO;

/// <summary>
/// The style sheet information of a .doc file (STSHI, after its 2-byte length at the start of the style sheet in the
/// table stream): the number of styles (c_D4W), the default fonts for ASCII, East Asian and other text (DefaultFonts) and
/// for complex scripts (DefaultComplexFont), and the rest of the record kept as read, so that it is written back unchanged.
/// </summary>
internal class StyleSheetInformation
{
    // cstd, cbSTDBaseInFile, flags, stiMaxWhenSaved, istdMaxFixedWhenSaved, nVerBuiltInNamesWhenSaved, then the
    // three default fonts and the complex-script font.
    private const int CountOffset = 0;
    private const int FontsOffset = 12;
    private const int ComplexFontOffset = 18;

    private byte[] data;
    private ushort[] fonts = new ushort[3];

    /// <summary>
    /// Creates an empty record of the given length, its styles' fixed part 10 bytes long (the length new styles,
    /// StyleDefinition, are written with).
    /// </summary>
    internal StyleSheetInformation(ushort length)
    {
        data = new byte[length];
        data[2] = 10;
    }

    /// <summary>
    /// Reads a record of the given length from the stream's position.
    /// </summary>
    internal StyleSheetInformation(Stream stream, int length)
    {
        if (stream == null)
            throw new ArgumentNullException("stream");
        if (length < FontsOffset + 6)
            throw new InvalidTableException("Invalid style sheet information size");
        data = new byte[length];
        if (stream.Read(data, 0, length) != length)
            throw new InvalidTableException("Style sheet information beyond the end of the stream");
        for (int i = 0; i < fonts.Length; i++)
            fonts[i] = BitConverter.ToUInt16(data, FontsOffset + i * 2);
    }

    /// <summary>
    /// Gets or sets the number of styles.
    /// </summary>
    internal ushort c_D4W
    {
        get { return BitConverter.ToUInt16(data, CountOffset); }
        set { Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, CountOffset, 2); }
    }

    /// <summary>
    /// Gets the size of each style's fixed part (cbSTDBaseInFile: 10, or 18 with the post-2000 fields).
    /// </summary>
    internal ushort StdBaseLength
    {
        get { return BitConverter.ToUInt16(data, 2); }
    }

    /// <summary>
    /// Gets or sets the default fonts (indexes into the font table) for ASCII, East Asian and other text.
    /// </summary>
    internal ushort[] DefaultFonts
    {
        get { return fonts; }
        set { fonts = value; }
    }

    /// <summary>
    /// Gets or sets the default font for complex scripts (0 when the record is too short to hold it; not kept then).
    /// </summary>
    internal ushort DefaultComplexFont
    {
        get { return data.Length >= ComplexFontOffset + 2 ? BitConverter.ToUInt16(data, ComplexFontOffset) : (ushort)0; }
        set
        {
            if (data.Length >= ComplexFontOffset + 2)
                Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, ComplexFontOffset, 2);
        }
    }

    /// <summary>
    /// Gets the record's length.
    /// </summary>
    internal int c_QYB
    {
        get { return data.Length; }
    }

    /// <summary>
    /// Writes the record (the default fonts as they stand now).
    /// </summary>
    internal void c_CBC(Stream stream)
    {
        if (data.Length >= FontsOffset + 6)
        {
            for (int i = 0; i < fonts.Length; i++)
                Buffer.BlockCopy(BitConverter.GetBytes(fonts[i]), 0, data, FontsOffset + i * 2, 2);
        }
        stream.Write(data, 0, data.Length);
    }
}
