using System;
using System.IO;
using System.Text;
using ComponentPro.Word;

/// <summary>
/// One style of a .doc style sheet (STD, behind its 2-byte length in the table stream): the fixed part (style
/// identifier c_OQW, kind c_GYE, base c_P4W, next c_PZ6, the UPX count c_OZ6 and the flags; with the post-2000 part,
/// as the style sheet information's base length says, the linked style c_RZ6), the name c_TWX, then the formatting
/// it holds (UPXs, each padded to an even length): a paragraph style's paragraph (c_B16, with its style index) and
/// character properties (c_A16), a character style's character properties, a table style's table properties (kept
/// as bytes, c_Y06) before those two, a list style's paragraph properties. An empty slot (length 0) has no name.
/// What the reader does not use is kept as read and written back.
/// </summary>
[CLSCompliant(false)]
internal partial class StyleDefinition
{
    private const int NoStyle = 0xFFF;
    private const int QFormatBit = 12;
    private const int SemiHiddenBit = 8;
    private const int UnhideWhenUsedBit = 11;

    private readonly StyleSheetInformation info;
    private ushort identifierWord;
    private ushort kindWord;
    private ushort nextWord;
    private ushort upeOffset;
    private ushort flags;
    private byte[] post2000 = new byte[0];

    internal string c_TWX;
    internal Chpx c_A16;
    internal Papx c_B16;
    internal byte[] c_Y06;
    internal int c_OZ6;

    // A new style to write, with its name and style identifier.
    internal StyleDefinition(string name, ushort styleId, StyleSheetInformation info)
    {
        this.info = info;
        c_TWX = name;
        c_OQW = styleId;
        c_P4W = NoStyle;
        c_PZ6 = NoStyle;
        if (info.StdBaseLength > 10)
        {
            post2000 = new byte[info.StdBaseLength - 10];
            c_RZ6 = NoStyle;
        }
    }

    // Reads a style of the given length from the stream's position.
    internal StyleDefinition(Stream stream, ushort length, StyleSheetInformation info)
    {
        this.info = info;
        if (length == 0)
            return;
        byte[] data = new byte[length];
        if (stream.Read(data, 0, length) != length)
            throw new InvalidTableException("Style beyond the end of the style sheet");
        int baseLength = info.StdBaseLength;
        if (baseLength < 10 || length < baseLength + 2)
            throw new InvalidTableException("Invalid style length");
        identifierWord = BitConverter.ToUInt16(data, 0);
        kindWord = BitConverter.ToUInt16(data, 2);
        nextWord = BitConverter.ToUInt16(data, 4);
        upeOffset = BitConverter.ToUInt16(data, 6);
        flags = BitConverter.ToUInt16(data, 8);
        post2000 = new byte[baseLength - 10];
        Array.Copy(data, 10, post2000, 0, post2000.Length);
        c_OZ6 = nextWord & 0xF;

        int offset = baseLength;
        int nameLength = BitConverter.ToUInt16(data, offset);
        if (offset + 2 + nameLength * 2 + 2 > length)
            throw new InvalidTableException("Style name beyond the style");
        c_TWX = Encoding.Unicode.GetString(data, offset + 2, nameLength * 2);
        offset += 2 + nameLength * 2 + 2;

        for (int i = 0; i < c_OZ6 && offset + 2 <= length; i++)
        {
            int upxLength = BitConverter.ToUInt16(data, offset);
            offset += 2;
            if (offset + upxLength > length)
                throw new InvalidTableException("Style formatting beyond the style");
            byte[] upx = new byte[upxLength];
            Array.Copy(data, offset, upx, 0, upxLength);
            offset += upxLength + (upxLength & 1);
            ReadUpx(UpxKind(i), upx);
        }
    }

    // Which properties the style's i-th UPX holds: 0 table, 1 paragraph, 2 character.
    private int UpxKind(int index)
    {
        switch (c_GYE)
        {
            case StyleKind.A:
                return index + 1;
            case StyleKind.B:
                return 2;
            case StyleKind.C:
                return index;
            default:
                return 1;
        }
    }

    private void ReadUpx(int kind, byte[] upx)
    {
        if (kind == 0)
            c_Y06 = upx;
        else if (kind == 1)
            c_B16 = upx.Length >= 2 ? new Papx(upx) : new Papx();
        else
            c_A16 = new Chpx(upx);
    }

    private byte[] WriteUpx(int kind)
    {
        if (kind == 0)
            return c_Y06 ?? new byte[0];
        if (kind == 1)
        {
            if (c_B16 == null)
                return new byte[0];
            MemoryStream papx = new MemoryStream();
            c_B16.c_CBC(papx);
            return papx.ToArray();
        }
        if (c_A16 == null)
            return new byte[0];
        byte[] chpx = new byte[c_A16.Sprms.c_QYB];
        c_A16.Sprms.c_CBC(chpx, 0);
        return chpx;
    }

    // The number of UPXs the style's kind holds.
    private int UpxCount
    {
        get
        {
            switch (c_GYE)
            {
                case StyleKind.A:
                    return 2;
                case StyleKind.C:
                    return 3;
                default:
                    return 1;
            }
        }
    }

    // The style identifier (sti).
    internal int c_OQW
    {
        get { return identifierWord & 0xFFF; }
        set { identifierWord = (ushort)((identifierWord & ~0xFFF) | (value & 0xFFF)); }
    }

    // The kind (stk): paragraph, character, table or list style.
    internal StyleKind c_GYE
    {
        get { return (StyleKind)(kindWord & 0xF); }
        set { kindWord = (ushort)((kindWord & ~0xF) | ((int)value & 0xF)); }
    }

    // The style this one is based on (istdBase; 0xFFF for none).
    internal ushort c_P4W
    {
        get { return (ushort)(kindWord >> 4); }
        set { kindWord = (ushort)((kindWord & 0xF) | (value << 4)); }
    }

    // The style of the next paragraph (istdNext).
    internal ushort c_PZ6
    {
        get { return (ushort)(nextWord >> 4); }
        set { nextWord = (ushort)((nextWord & 0xF) | (value << 4)); }
    }

    // The linked paragraph or character style (istdLink), kept in the post-2000 part.
    internal ushort c_RZ6
    {
        get { return post2000.Length >= 2 ? (ushort)(BitConverter.ToUInt16(post2000, 0) & 0xFFF) : (ushort)NoStyle; }
        set
        {
            if (post2000.Length >= 2)
            {
                int word = (BitConverter.ToUInt16(post2000, 0) & ~0xFFF) | (value & 0xFFF);
                post2000[0] = (byte)word;
                post2000[1] = (byte)(word >> 8);
            }
        }
    }

    // Shown in the quick style gallery (fQFormat).
    internal bool c_SZ6
    {
        get { return GetFlag(QFormatBit); }
        set { SetFlag(QFormatBit, value); }
    }

    // Hidden from the user interface until used (fSemiHidden).
    internal bool c_L4W
    {
        get { return GetFlag(SemiHiddenBit); }
        set { SetFlag(SemiHiddenBit, value); }
    }

    // Shown again once used (fUnhideWhenUsed).
    internal bool c_N4W
    {
        get { return GetFlag(UnhideWhenUsedBit); }
        set { SetFlag(UnhideWhenUsedBit, value); }
    }

    private bool GetFlag(int bit)
    {
        return (flags & (1 << bit)) != 0;
    }

    private void SetFlag(int bit, bool on)
    {
        flags = (ushort)(on ? flags | (1 << bit) : flags & ~(1 << bit));
    }

    // The style as written (without its 2-byte length).
    private byte[] ToBytes()
    {
        MemoryStream stream = new MemoryStream();
        int count = UpxCount;
        ushort upxWord = (ushort)((nextWord & ~0xF) | count);
        foreach (ushort word in new[] { identifierWord, kindWord, upxWord, upeOffset, flags })
            stream.Write(BitConverter.GetBytes(word), 0, 2);
        stream.Write(post2000, 0, post2000.Length);
        string name = c_TWX ?? string.Empty;
        stream.Write(BitConverter.GetBytes((ushort)name.Length), 0, 2);
        byte[] nameBytes = Encoding.Unicode.GetBytes(name);
        stream.Write(nameBytes, 0, nameBytes.Length);
        stream.Write(new byte[2], 0, 2);
        for (int i = 0; i < count; i++)
        {
            byte[] upx = WriteUpx(UpxKind(i));
            stream.Write(BitConverter.GetBytes((ushort)upx.Length), 0, 2);
            stream.Write(upx, 0, upx.Length);
            if ((upx.Length & 1) != 0)
                stream.WriteByte(0);
        }
        return stream.ToArray();
    }

    // The style's length as written (without its 2-byte length).
    internal int c_QYB
    {
        get { return ToBytes().Length; }
    }

    internal void c_CBC(Stream stream)
    {
        byte[] bytes = ToBytes();
        stream.Write(bytes, 0, bytes.Length);
    }
}
