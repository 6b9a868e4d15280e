// Written from their callers (RowFormat, DocTableRowConverter, TableRowInfo, DocContentWriter): the .doc table row properties (TAP), cell descriptors (TC) and cell paddings.
using System;
using System.Collections.Generic;
using ComponentPro.Word;

/// <summary>
/// The properties of a table row as its sprms hold them: the cell boundaries and cell descriptors
/// (sprmTDefTable 0xD608), the left position, row height, header and right-to-left flags, cell spacing,
/// shadings, paddings and positioning.
/// </summary>
[CLSCompliant(false)]
internal class TableRowProperties
{
    private short[] boundaries = new short[1];
    private CellDescriptor[] cells = new CellDescriptor[0];

    internal short c_FDY;        // left boundary (sprmTDxaLeft 0x9601)
    internal short c_BSH;        // row height (sprmTDyaRowHeight 0x9407)
    internal bool c_YUY;         // header row (sprmTTableHeader 0x3404)
    internal bool c_OF1;         // right to left (sprmTFBiDi 0x560B)
    internal bool c_GWX = true;  // auto fit (sprmTFAutofit 0x3615)
    internal int c_K33;          // cell spacing in twips
    internal short c_TW0;        // preferred table width
    internal ShadingDescriptor c_FC3;        // row shading
    internal ShadingDescriptor[] c_WS2 = new ShadingDescriptor[0];
    internal CellPaddings c_LC3 = new CellPaddings();
    internal CellPaddings[] c_YL2 = new CellPaddings[0];
    internal bool c_R43;
    internal short c_RD1, c_QD1, c_S43, c_T43, c_U43, c_V43;
    internal AbsoluteHorizontalPosition c_W43;
    internal AbsoluteVerticalPosition c_X43;
    internal RelativeHorizontalPosition c_Y43;
    internal RelativeVerticalPosition c_Z43;

    internal TableRowProperties()
    {
    }

    /// <summary>A new row of the given count of cells (DocContentWriter's callers pass the row's cell count), with its row
    /// shading (DocTableRowConverter.Import fills it).</summary>
    internal TableRowProperties(int cellCount)
    {
        SetCellCount(cellCount);
        c_FC3 = new ShadingDescriptor();
    }

    /// <summary>The row properties that the sprms hold.</summary>
    internal TableRowProperties(SprmList sprms)
    {
        ReadFromSprms(sprms);
    }

    /// <summary>The count of cells.</summary>
    internal int c_M33
    {
        get { return cells.Length; }
    }

    internal CellDescriptor this[int index]
    {
        get { return cells[index]; }
    }

    /// <summary>Sets the width of cell i (its right boundary moves, and those after it with it).</summary>
    internal void SetCellWidth(int index, short width)
    {
        int delta = width - GetCellWidth(index);
        for (int i = index + 1; i < boundaries.Length; i++) boundaries[i] = (short)(boundaries[i] + delta);
    }

    /// <summary>The width of cell i.</summary>
    internal short GetCellWidth(int index)
    {
        return (short)(boundaries[index + 1] - boundaries[index]);
    }

    internal void SetCellCount(int count)
    {
        short[] oldBoundaries = boundaries;
        boundaries = new short[count + 1];
        Array.Copy(oldBoundaries, boundaries, Math.Min(oldBoundaries.Length, boundaries.Length));
        CellDescriptor[] oldCells = cells;
        cells = new CellDescriptor[count];
        c_WS2 = new ShadingDescriptor[count];
        c_YL2 = new CellPaddings[count];
        for (int i = 0; i < count; i++)
        {
            cells[i] = i < oldCells.Length ? oldCells[i] : new CellDescriptor();
            c_WS2[i] = new ShadingDescriptor();
            c_YL2[i] = new CellPaddings();
        }
    }

    /// <summary>Reads the row properties from the sprms.</summary>
    internal void ReadFromSprms(SprmList sprms)
    {
        if (sprms == null) return;
        byte[] table = sprms.GetOperand(0xD608);
        if (table != null && table.Length > 0)
        {
            // The operand may come with its two-byte length first.
            int offset = table.Length > 2 && BitConverter.ToUInt16(table, 0) + 2 == table.Length ? 2 : 0;
            int count = table[offset];
            SetCellCount(count);
            int position = offset + 1;
            for (int i = 0; i <= count && position + 1 < table.Length; i++, position += 2) boundaries[i] = BitConverter.ToInt16(table, position);
            for (int i = 0; i < count; i++, position += CellDescriptor.Size)
                if (position + CellDescriptor.Size <= table.Length) cells[i] = new CellDescriptor(table, position);
        }
        c_FDY = (short)sprms.GetUInt16(0x9601, (ushort)c_FDY);
        c_BSH = (short)sprms.GetUInt16(0x9407, (ushort)c_BSH);
        c_YUY = sprms.GetToggle(0x3404, c_YUY);
        c_OF1 = sprms.GetUInt16(0x560B, (ushort)(c_OF1 ? 1 : 0)) != 0;
        c_GWX = sprms.GetToggle(0x3615, c_GWX);
        ReadPositioning(sprms);
        ReadCellPaddings(sprms);
    }

    /// <summary>Reads the positioning of the table from the sprms.</summary>
    internal void ReadPositioning(SprmList sprms)
    {
        if (sprms == null) return;
        c_RD1 = (short)sprms.GetUInt16(0x940E, (ushort)c_RD1);
        c_QD1 = (short)sprms.GetUInt16(0x940F, (ushort)c_QD1);
        c_U43 = (short)sprms.GetUInt16(0x9410, (ushort)c_U43);
        c_S43 = (short)sprms.GetUInt16(0x9411, (ushort)c_S43);
        c_V43 = (short)sprms.GetUInt16(0x941E, (ushort)c_V43);
        c_T43 = (short)sprms.GetUInt16(0x941F, (ushort)c_T43);
        byte pc = sprms.GetByte(0x360D, (byte)(((int)c_Z43 << 4) | ((int)c_Y43 << 6)));
        c_Z43 = (RelativeVerticalPosition)((pc >> 4) & 3);
        c_Y43 = (RelativeHorizontalPosition)((pc >> 6) & 3);
    }

    /// <summary>Reads the cell paddings from the sprms: the row's default (0xD634) and each cell's (0xD632, first cell and end cell first).</summary>
    internal void ReadCellPaddings(SprmList sprms)
    {
        if (sprms == null) return;
        foreach (c_Y5A sprm in sprms)
        {
            if (sprm.c_XFB == 0xD634) c_LC3.c_ZCC(sprm);
            else if (sprm.c_XFB == 0xD632)
            {
                byte[] data = sprm.Operand;
                if (data == null || data.Length < 2) continue;
                int offset = data.Length >= 7 ? data.Length - 6 : 0;
                int first = data[offset], end = Math.Min((int)data[offset + 1], c_YL2.Length);
                for (int i = first; i < end; i++) c_YL2[i].c_ZCC(sprm);
            }
        }
    }

    /// <summary>Writes the row properties into the sprms.</summary>
    internal void WriteToSprms(SprmList sprms)
    {
        c_CBC(sprms);
    }

    internal void c_CBC(SprmList sprms)
    {
        if (sprms == null) return;
        byte[] table = new byte[1 + boundaries.Length * 2 + cells.Length * CellDescriptor.Size];
        table[0] = (byte)cells.Length;
        int position = 1;
        for (int i = 0; i < boundaries.Length; i++, position += 2) BitConverter.GetBytes(boundaries[i]).CopyTo(table, position);
        for (int i = 0; i < cells.Length; i++, position += CellDescriptor.Size) cells[i].c_CBC(table, position);
        sprms.c_TMG(0xD608, table);
        sprms.c_TMG(0x9601, (ushort)c_FDY);
        sprms.c_TMG(0x9407, (ushort)c_BSH);
        sprms.c_TMG(0x3404, c_YUY);
        sprms.c_TMG(0x560B, (ushort)(c_OF1 ? 1 : 0));
        sprms.c_TMG(0x3615, c_GWX);
    }

    internal TableRowProperties c_HBC()
    {
        TableRowProperties copy = (TableRowProperties)MemberwiseClone();
        copy.boundaries = (short[])boundaries.Clone();
        copy.cells = new CellDescriptor[cells.Length];
        for (int i = 0; i < cells.Length; i++) copy.cells[i] = cells[i].c_HBC();
        return copy;
    }
}

/// <summary>
/// A cell descriptor (TC, twenty bytes): the flags (merges, text direction, vertical alignment, fit
/// text), the preferred width and four borders (top, left, bottom, right); the border colours beside.
/// </summary>
[CLSCompliant(false)]
internal class CellDescriptor
{
    internal const int Size = 20;

    internal bool c_ET2;   // first of horizontally merged cells
    internal bool c_FT2;   // merged with the one before
    internal bool c_CT2;   // vertically merged
    internal bool c_DT2;   // first of vertically merged cells
    internal TextDirection c_XHY;
    internal byte c_VS2;   // vertical alignment
    internal bool c_ZS2;   // fit text
    internal short c_FX0;  // preferred width
    internal BorderRecord c_F43 = new BorderRecord(), c_E43 = new BorderRecord(), c_H43 = new BorderRecord(), c_G43 = new BorderRecord();
    internal uint c_C43 = 0xFF000000, c_B43 = 0xFF000000, c_Z33 = 0xFF000000, c_D43 = 0xFF000000;

    internal CellDescriptor()
    {
    }

    internal CellDescriptor(byte[] data, int offset)
    {
        ushort flags = BitConverter.ToUInt16(data, offset);
        c_ET2 = (flags & 1) != 0;
        c_FT2 = (flags & 2) != 0;
        c_XHY = (TextDirection)((flags >> 2) & 7);
        c_CT2 = (flags & 0x20) != 0;
        c_DT2 = (flags & 0x40) != 0;
        c_VS2 = (byte)((flags >> 7) & 3);
        c_ZS2 = (flags & 0x1000) != 0;
        c_FX0 = BitConverter.ToInt16(data, offset + 2);
        c_F43 = new BorderRecord(data, offset + 4);
        c_E43 = new BorderRecord(data, offset + 8);
        c_H43 = new BorderRecord(data, offset + 12);
        c_G43 = new BorderRecord(data, offset + 16);
    }

    internal void c_CBC(byte[] data, int offset)
    {
        int flags = (c_ET2 ? 1 : 0) | (c_FT2 ? 2 : 0) | (((int)c_XHY & 7) << 2) | (c_CT2 ? 0x20 : 0) | (c_DT2 ? 0x40 : 0) | ((c_VS2 & 3) << 7) | (c_ZS2 ? 0x1000 : 0);
        BitConverter.GetBytes((ushort)flags).CopyTo(data, offset);
        BitConverter.GetBytes(c_FX0).CopyTo(data, offset + 2);
        c_F43.c_CBC(data, offset + 4);
        c_E43.c_CBC(data, offset + 8);
        c_H43.c_CBC(data, offset + 12);
        c_G43.c_CBC(data, offset + 16);
    }

    internal CellDescriptor c_HBC()
    {
        return (CellDescriptor)MemberwiseClone();
    }
}

/// <summary>
/// The paddings of cells (sprmTCellPadding 0xD632, sprmTCellPaddingDefault 0xD634: first cell, end cell,
/// the sides as bits top 1, left 2, bottom 4, right 8, the width type and the width in twips).
/// </summary>
[CLSCompliant(false)]
internal class CellPaddings
{
    internal short c_O5L, c_YBG, c_P5L, c_ZBG;

    internal CellPaddings()
    {
    }

    internal CellPaddings(c_Y5A sprm)
    {
        c_ZCC(sprm);
    }

    /// <summary>Takes the sides the sprm sets.</summary>
    internal void c_ZCC(c_Y5A sprm)
    {
        byte[] data = sprm.Operand;
        if (data == null || data.Length < 6) return;
        int offset = data.Length >= 7 ? data.Length - 6 : 0;
        int sides = data[offset + 2];
        short width = BitConverter.ToInt16(data, offset + 4);
        if ((sides & 1) != 0) c_O5L = width;
        if ((sides & 2) != 0) c_YBG = width;
        if ((sides & 4) != 0) c_P5L = width;
        if ((sides & 8) != 0) c_ZBG = width;
    }

    internal CellPaddings c_HBC()
    {
        return (CellPaddings)MemberwiseClone();
    }
}
