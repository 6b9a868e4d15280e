// Written from their callers (ParagraphFormatCache, PageBorders, ParagraphFormatMapper, DocTableRowConverter, SectionPropertyConverter): the .doc border, shading, spacing and tab records.
using System;
using System.Drawing;
using ComponentPro.Word;

/// <summary>
/// A border (BRC): the four bytes of the older form (line width in eighths of a point, type, colour index,
/// space and shadow; read and written by its base) or the eight bytes of the newer one, which put a
/// colour value first.
/// </summary>
[CLSCompliant(false)]
internal class BorderRecord : ComponentPro.Win32.c_J6A
{
    private Color color = Color.Empty;

    internal BorderRecord()
    {
    }

    internal BorderRecord(byte[] data, int offset) : base(data, offset)
    {
    }

    /// <summary>The border's colour: the stored colour value, else the colour of the index.</summary>
    internal Color c_GZ3
    {
        get { return color.IsEmpty ? DocColors.GetIndexedColor(c_JZ3) : color; }
        set { color = value; }
    }

    /// <summary>Whether no border is set (no type, or the nil border).</summary>
    internal bool c_LVX
    {
        get { return c_RYA == 0 || c_V33; }
    }

    /// <summary>Reads the eight-byte form: colour (red, green, blue, flag), width, type, space and shadow, two spare bytes.</summary>
    internal void ReadBrc(byte[] data, int offset)
    {
        color = data[offset + 3] == 0xFF ? Color.Empty : Color.FromArgb(data[offset], data[offset + 1], data[offset + 2]);
        c_HZ3 = data[offset + 4];
        c_RYA = data[offset + 5];
        c_T33 = data[offset + 6];
        c_JZ3 = (byte)DocColors.GetNearestColorIndex(c_GZ3);
    }

    /// <summary>Writes the eight-byte form.</summary>
    internal void WriteBrc(byte[] data, int offset)
    {
        uint value = DocColors.ToColorRef(c_GZ3);
        BitConverter.GetBytes(value).CopyTo(data, offset);
        data[offset + 4] = c_HZ3;
        data[offset + 5] = c_RYA;
        data[offset + 6] = c_T33;
        data[offset + 7] = 0;
    }
}

/// <summary>The six borders of a table or paragraph (top, left, bottom, right, inside horizontal, inside vertical).</summary>
[CLSCompliant(false)]
internal class BorderSet
{
    private readonly BorderRecord[] borders = new BorderRecord[6];

    internal BorderSet()
    {
        for (int i = 0; i < 6; i++) borders[i] = new BorderRecord();
    }

    /// <summary>The borders of the table sprm 0xD605 (six four-byte borders), empty ones where it is absent.</summary>
    internal BorderSet(SprmList properties) : this()
    {
        byte[] data = properties == null ? null : properties.GetOperand(0xd605);
        if (data == null) return;
        for (int i = 0; i < 6 && (i + 1) * 4 <= data.Length; i++) borders[i] = new BorderRecord(data, i * 4);
    }

    internal BorderRecord this[int index]
    {
        get { return borders[index]; }
        set { borders[index] = value; }
    }

    internal BorderRecord c_NQH { get { return borders[0]; } set { borders[0] = value; } }
    internal BorderRecord c_QQH { get { return borders[1]; } set { borders[1] = value; } }
    internal BorderRecord c_PQH { get { return borders[2]; } set { borders[2] = value; } }
    internal BorderRecord c_OQH { get { return borders[3]; } set { borders[3] = value; } }
    internal BorderRecord c_E33 { get { return borders[4]; } set { borders[4] = value; } }
    internal BorderRecord c_F33 { get { return borders[5]; } set { borders[5] = value; } }
}

/// <summary>
/// A shading (SHD): foreground and background colours and the pattern; two bytes in the older form
/// (five-bit colour indexes and a six-bit pattern), ten in the newer (two colour values and the pattern).
/// </summary>
internal class ShadingDescriptor
{
    internal Color c_WUN = Color.Empty;
    internal Color c_AAL = Color.Empty;
    internal TextureStyle c_LWR;

    internal ShadingDescriptor()
    {
    }

    internal ShadingDescriptor(short value)
    {
        c_WUN = DocColors.GetIndexedColor((byte)(value & 0x1F));
        c_AAL = DocColors.GetIndexedColor((byte)((value >> 5) & 0x1F));
        c_LWR = (TextureStyle)((value >> 10) & 0x3F);
    }

    internal void c_DV5(byte[] data, int offset)
    {
        c_WUN = ReadColor(data, offset);
        c_AAL = ReadColor(data, offset + 4);
        c_LWR = (TextureStyle)BitConverter.ToUInt16(data, offset + 8);
    }

    /// <summary>The two-byte form.</summary>
    internal short c_CBC()
    {
        return (short)((DocColors.GetNearestColorIndex(c_WUN) & 0x1F) | ((DocColors.GetNearestColorIndex(c_AAL) & 0x1F) << 5) | (((int)c_LWR & 0x3F) << 10));
    }

    /// <summary>The ten-byte form.</summary>
    internal byte[] ToBytes()
    {
        byte[] data = new byte[10];
        WriteColor(c_WUN, data, 0);
        WriteColor(c_AAL, data, 4);
        BitConverter.GetBytes((ushort)c_LWR).CopyTo(data, 8);
        return data;
    }

    private static Color ReadColor(byte[] data, int offset)
    {
        return data[offset + 3] == 0xFF ? Color.Empty : Color.FromArgb(data[offset], data[offset + 1], data[offset + 2]);
    }

    private static void WriteColor(Color color, byte[] data, int offset)
    {
        BitConverter.GetBytes(color.IsEmpty ? 0xFF000000u : DocColors.ToColorRef(color)).CopyTo(data, offset);
    }
}

/// <summary>Line spacing (LSPD): the spacing in twips and its rule.</summary>
internal class LineSpacingDescriptor
{
    internal short c_MK2 = 240;
    internal LineSpacingRule c_P92 = LineSpacingRule.Multiple;

    /// <summary>Reads the four bytes: spacing, then 1 for a multiple of lines; a negative spacing is exact.</summary>
    internal void c_ZCC(byte[] data)
    {
        if (data.Length < 4) return;
        short value = BitConverter.ToInt16(data, 0);
        bool multiple = BitConverter.ToInt16(data, 2) == 1;
        c_MK2 = Math.Abs(value);
        c_P92 = multiple ? LineSpacingRule.Multiple : value < 0 ? LineSpacingRule.Exactly : LineSpacingRule.AtLeast;
    }

    internal byte[] c_CBC()
    {
        byte[] data = new byte[4];
        short value = c_P92 == LineSpacingRule.Exactly ? (short)-Math.Abs((int)c_MK2) : c_MK2;
        BitConverter.GetBytes(value).CopyTo(data, 0);
        BitConverter.GetBytes((short)(c_P92 == LineSpacingRule.Multiple ? 1 : 0)).CopyTo(data, 2);
        return data;
    }
}

/// <summary>A tab stop's descriptor (TBD): justification in the low three bits, leader in the next three.</summary>
internal class TabStopDescriptor
{
    /// <summary>The size of a descriptor in bytes.</summary>
    internal const int c_G26 = 1;

    internal TabJustification c_LK2;
    internal TabLeader c_ZF1;

    internal TabStopDescriptor(byte value)
    {
        c_LK2 = (TabJustification)(value & 7);
        c_ZF1 = (TabLeader)((value >> 3) & 7);
    }

    internal TabStopDescriptor(TabJustification justification, TabLeader leader)
    {
        c_LK2 = justification;
        c_ZF1 = leader;
    }

    internal byte c_CBC()
    {
        return (byte)(((int)c_LK2 & 7) | (((int)c_ZF1 & 7) << 3));
    }
}

/// <summary>
/// The tab stops a paragraph sprm changes (sprmPChgTabsPapx 0xC60D, sprmPChgTabs 0xC615): the deleted
/// positions, then the added positions with their descriptors.
/// </summary>
internal class TabStopChanges
{
    internal short[] c_NZ3;
    internal short[] c_MZ3;
    internal TabStopDescriptor[] c_KZ3;

    internal TabStopChanges(byte count)
    {
        c_MZ3 = new short[count];
        c_KZ3 = new TabStopDescriptor[count];
    }

    internal TabStopChanges(SprmList properties, int sprmCode) : this(properties == null ? null : properties.GetOperand(sprmCode), sprmCode == 0xC615)
    {
    }

    internal TabStopChanges(c_Y5A sprm) : this(sprm.Operand, sprm.c_XFB == 0xC615)
    {
    }

    /// <summary>Reads the operand; sprmPChgTabs (withClose) gives a close distance after each deleted position.</summary>
    private TabStopChanges(byte[] data, bool withClose) : this((byte)0)
    {
        if (data == null || data.Length < 2) return;
        int offset = data.Length > 0 && data[0] + 1 == data.Length ? 1 : 0;
        int deleted = data[offset++];
        c_NZ3 = new short[deleted];
        for (int i = 0; i < deleted && offset + 1 < data.Length; i++, offset += 2) c_NZ3[i] = BitConverter.ToInt16(data, offset);
        if (withClose) offset += deleted * 2;
        if (offset >= data.Length) return;
        int added = data[offset++];
        c_MZ3 = new short[added];
        c_KZ3 = new TabStopDescriptor[added];
        for (int i = 0; i < added && offset + 1 < data.Length; i++, offset += 2) c_MZ3[i] = BitConverter.ToInt16(data, offset);
        for (int i = 0; i < added && offset < data.Length; i++, offset++) c_KZ3[i] = new TabStopDescriptor(data[offset]);
    }

    /// <summary>The count of added tab stops.</summary>
    internal int c_LZ3
    {
        get { return c_MZ3.Length; }
    }

    /// <summary>Stores the tab stops as the operand of the sprm (its first byte the operand's length).</summary>
    internal void c_CBC(SprmList properties, int sprmCode)
    {
        int deleted = c_NZ3 == null ? 0 : c_NZ3.Length;
        byte[] data = new byte[1 + 1 + deleted * 2 + 1 + c_LZ3 * 3];
        int offset = 0;
        data[offset++] = (byte)(data.Length - 1);
        data[offset++] = (byte)deleted;
        for (int i = 0; i < deleted; i++, offset += 2) BitConverter.GetBytes(c_NZ3[i]).CopyTo(data, offset);
        data[offset++] = (byte)c_LZ3;
        for (int i = 0; i < c_LZ3; i++, offset += 2) BitConverter.GetBytes(c_MZ3[i]).CopyTo(data, offset);
        for (int i = 0; i < c_LZ3; i++) data[offset++] = c_KZ3[i] == null ? (byte)0 : c_KZ3[i].c_CBC();
        properties.c_TMG(sprmCode, data);
    }
}

/// <summary>Colours of the .doc format: the sixteen indexed colours (ico) and colour values (COLORREF, red in the low byte).</summary>
internal static class DocColors
{
    private static readonly Color[] indexed =
    {
        Color.Empty, Color.Black, Color.Blue, Color.Cyan, Color.Lime, Color.Magenta, Color.Red, Color.Yellow, Color.White,
        Color.Navy, Color.Teal, Color.Green, Color.Purple, Color.Maroon, Color.Olive, Color.Gray, Color.Silver
    };

    /// <summary>The colour of an index; an unknown index is automatic (empty).</summary>
    internal static Color GetIndexedColor(byte ico)
    {
        return ico < indexed.Length ? indexed[ico] : Color.Empty;
    }

    /// <summary>The nearest indexed colour; 0 (automatic) for an empty one.</summary>
    internal static int GetNearestColorIndex(Color color)
    {
        if (color.IsEmpty) return 0;
        int best = 1, distance = int.MaxValue;
        for (int i = 1; i < indexed.Length; i++)
        {
            int dr = indexed[i].R - color.R, dg = indexed[i].G - color.G, db = indexed[i].B - color.B;
            int d = dr * dr + dg * dg + db * db;
            if (d < distance) { distance = d; best = i; }
        }
        return best;
    }

    internal static int c_BZ3(Color color)
    {
        return GetNearestColorIndex(color);
    }

    /// <summary>The nearest indexed colour of a colour value.</summary>
    internal static int c_BZ3(uint value)
    {
        return GetNearestColorIndex(FromColorRef(value));
    }

    /// <summary>The colour value of a colour.</summary>
    internal static uint ToColorRef(Color color)
    {
        return (uint)(color.R | (color.G << 8) | (color.B << 16));
    }

    /// <summary>The colour value; with systemColor set the value marks a system colour (high byte 0x80).</summary>
    internal static uint ToColorRef(Color color, bool systemColor)
    {
        return systemColor ? ToColorRef(color) | 0x80000000u : ToColorRef(color);
    }

    /// <summary>The colour of a colour value.</summary>
    internal static Color FromColorRef(uint value)
    {
        return Color.FromArgb((int)(value & 0xFF), (int)((value >> 8) & 0xFF), (int)((value >> 16) & 0xFF));
    }
}
