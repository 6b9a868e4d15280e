using System;
using System.IO;
using System.Text;

/// <summary>
/// The font table of a .doc file (SttbfFfn, at the FIB's fcSttbfFfn in the table stream): a count, then one FFN
/// record (Ffn) per font.
/// </summary>
internal class SttbfFfn
{
    private Ffn[] fonts = new Ffn[0];

    /// <summary>
    /// Gets or sets the number of fonts; setting it makes room for as many records, keeping those that fit.
    /// </summary>
    internal int FontCount
    {
        get { return fonts.Length; }
        set { Array.Resize(ref fonts, value); }
    }

    /// <summary>
    /// Gets the fonts.
    /// </summary>
    internal Ffn[] Fonts
    {
        get { return fonts; }
    }

    /// <summary>
    /// Reads a table of the given length from the stream's position: a 2-byte count, 2 reserved bytes, then each
    /// record after its 1-byte length.
    /// </summary>
    internal void c_ZCC(Stream stream, int length)
    {
        if (length < 4)
            throw new InvalidTableException("Invalid font table size");
        byte[] data = new byte[length];
        if (stream.Read(data, 0, length) != length)
            throw new InvalidTableException("Font table beyond the end of the stream");
        int count = BitConverter.ToUInt16(data, 0);
        fonts = new Ffn[count];
        int offset = 4;
        for (int i = 0; i < count; i++)
        {
            if (offset >= length)
                throw new InvalidTableException("Font table shorter than its count");
            int size = data[offset] + 1;
            if (offset + size > length)
                throw new InvalidTableException("Font record beyond the font table");
            fonts[i] = new Ffn();
            fonts[i].c_ZCC(data, offset, size);
            offset += size;
        }
    }

    /// <summary>
    /// Writes the table as c_ZCC reads it.
    /// </summary>
    internal void c_CBC(Stream stream)
    {
        stream.Write(BitConverter.GetBytes((ushort)fonts.Length), 0, 2);
        stream.Write(new byte[2], 0, 2);
        foreach (Ffn font in fonts)
            font.c_CBC(stream);
    }
}

/// <summary>
/// One font of the font table (FFN): pitch (c_DJ6), TrueType flag (c_XOO), family (c_EJ6), weight (c_NCE),
/// character set, PANOSE and signature bytes, the name (c_VUN) and the alternative name (c_KJ6).
/// </summary>
internal class Ffn
{
    private const int FixedSize = 40;

    internal int c_DJ6;
    internal bool c_XOO;
    internal int c_EJ6;
    internal short c_NCE;
    internal byte CharacterSet;
    internal byte[] Panose = new byte[10];
    internal byte[] Signature = new byte[24];
    internal string c_VUN;
    internal string c_KJ6;

    /// <summary>
    /// Gets the record's size, its length byte included.
    /// </summary>
    internal int c_QYB
    {
        get { return FixedSize + (Name.Length + 1) * 2 + (string.IsNullOrEmpty(c_KJ6) ? 0 : (c_KJ6.Length + 1) * 2); }
    }

    private string Name
    {
        get { return c_VUN ?? string.Empty; }
    }

    /// <summary>
    /// Reads the record at the offset (size bytes, its length byte included).
    /// </summary>
    internal void c_ZCC(byte[] data, int offset, int size)
    {
        if (size < FixedSize)
            throw new InvalidTableException("Font record too short");
        byte flags = data[offset + 1];
        c_DJ6 = flags & 0x03;
        c_XOO = (flags & 0x04) != 0;
        c_EJ6 = (flags >> 4) & 0x07;
        c_NCE = BitConverter.ToInt16(data, offset + 2);
        CharacterSet = data[offset + 4];
        int alternative = data[offset + 5];
        Buffer.BlockCopy(data, offset + 6, Panose, 0, 10);
        Buffer.BlockCopy(data, offset + 16, Signature, 0, 24);
        string names = Encoding.Unicode.GetString(data, offset + FixedSize, size - FixedSize);
        int end = names.IndexOf('\0');
        c_VUN = end < 0 ? names : names.Substring(0, end);
        c_KJ6 = null;
        if (alternative > 0 && alternative < names.Length)
        {
            string rest = names.Substring(alternative);
            end = rest.IndexOf('\0');
            c_KJ6 = end < 0 ? rest : rest.Substring(0, end);
        }
    }

    /// <summary>
    /// Writes the record as c_ZCC reads it.
    /// </summary>
    internal void c_CBC(Stream stream)
    {
        int size = c_QYB;
        stream.WriteByte((byte)(size - 1));
        stream.WriteByte((byte)((c_DJ6 & 0x03) | (c_XOO ? 0x04 : 0) | ((c_EJ6 & 0x07) << 4)));
        stream.Write(BitConverter.GetBytes(c_NCE), 0, 2);
        stream.WriteByte(CharacterSet);
        stream.WriteByte((byte)(string.IsNullOrEmpty(c_KJ6) ? 0 : Name.Length + 1));
        stream.Write(Panose, 0, 10);
        stream.Write(Signature, 0, 24);
        byte[] name = Encoding.Unicode.GetBytes(Name + "\0" + (string.IsNullOrEmpty(c_KJ6) ? string.Empty : c_KJ6 + "\0"));
        stream.Write(name, 0, name.Length);
    }
}
