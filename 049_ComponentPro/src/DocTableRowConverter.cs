/*
 * Converts table row, cell, border, padding, width and positioning settings between the Word
 * object model (RowFormat, CellFormat, TableRow, Border) and the binary row records
 * (TableRowProperties, CellDescriptor, BorderSet, SprmList). Methods named Export read a record
 * and write model properties; methods named Import read model properties and write a record.
 * Lengths are multiplied by 20 and rounded going into records, and divided by 20 coming back;
 * border line widths use a factor of 8 the same way. Export(TableRowProperties, ...) and
 * Import(TableRowProperties, ...) are the whole-row entry points, and they call the per-cell
 * border, padding and positioning helpers below.
 */
using ComponentPro.DF.DocumentModel.Word.Main;
using ComponentPro.Win32;
using ComponentPro.Word;
using System;

/// <summary>
/// Stateless helper. Every method works only on the objects passed in and keeps no data between
/// calls.
/// </summary>
internal static class DocTableRowConverter
{
    #region ** Export
    public static void Export(ParagraphFormatCache source, RowFormat format)
    {
        // The row's sprm list is the source's own list object, so the checks below read the same
        // entries the source holds.
        format.PropertySprms = source.PropertySprms;
        // Sprm 13316 is looked up with c_S3W before it is indexed. The row is marked as a header
        // only when its toggle is set and the row exists; otherwise IsHeader is left as it was.
        if (format.PropertySprms != null && format.PropertySprms.c_S3W(13316) && format.PropertySprms[13316].ToggleValue && format.Row != null)
            format.Row.IsHeader = true;
        if (format.PropertySprms != null && format.PropertySprms.c_S3W(62996))
        {
            c_Y5A sprm = format.PropertySprms[62996];
            byte[] spArr = sprm.Operand;
            // Operand bytes 1 and 2 form a little-endian 16-bit value. For example, byte 1 = 0xE8
            // and byte 2 = 0x03 give 232 + 768 = 1000.
            int val = spArr[1] + (spArr[2] << 8);
            // Operand byte 0 selects the unit: 2 sets TableWidthUnit.B and 3 sets
            // TableWidthUnit.A. With any other value the owner table's c_RWY is left untouched.
            // The cast of Row.Owner to Table assumes the row belongs to a Table.
            if (Convert.ToInt32(sprm.Operand[0]) == 2)
            {
                ((Table)format.Row.Owner).c_RWY.c_E30 = TableWidthUnit.B;
                ((Table)format.Row.Owner).c_RWY.c_VQH = val;
            }
            else if (Convert.ToInt32(sprm.Operand[0]) == 3)
            {
                ((Table)format.Row.Owner).c_RWY.c_E30 = TableWidthUnit.A;
                ((Table)format.Row.Owner).c_RWY.c_VQH = val;
            }
        }
    }
    #endregion
    #region ** Import
    public static void Import(ParagraphFormatCache target, RowFormat format)
    {
        // A row with no sprm list contributes nothing, and the target is left unchanged.
        if (format.PropertySprms == null)
            return;
        // c_K4W is called for four sprm codes before the row's c_XTY entries are appended to the
        // target's c_XTY. AddRange appends, so entries already in the target stay.
        format.PropertySprms.c_K4W(25707);
        format.PropertySprms.c_K4W(9238);
        format.PropertySprms.c_K4W(26185);
        format.PropertySprms.c_K4W(9239);
        target.PropertySprms.c_XTY.AddRange(format.PropertySprms.c_XTY);
    }

    internal static void CopyBorders(BorderSet descriptor, BorderCollection borders)
    {
        // Outer edges map as c_QQH to Left, c_OQH to Right, c_NQH to Top and c_PQH to Bottom.
        // Import(BorderSet, RowFormat) uses the same pairs in the opposite direction.
        ExportBorder(descriptor.c_QQH, borders.Left);
        ExportBorder(descriptor.c_OQH, borders.Right);
        ExportBorder(descriptor.c_NQH, borders.Top);
        ExportBorder(descriptor.c_PQH, borders.Bottom);

        // c_E33 and c_F33 carry the inside horizontal and vertical borders.
        ExportBorder(descriptor.c_E33, borders.Horizontal);
        ExportBorder(descriptor.c_F33, borders.Vertical);
    }

    internal static void ImportProperty(int key, RowFormat format, SprmList sprms)
    {
        // Writes one row property, chosen by its key, as sprms. Keys not listed in the switch
        // write nothing.
        switch (key)
        {
            case 52:
                // Key 52 is cell spacing. Its helper writes only when the scaled value is above 0.
                ImportCellSpacing(format.CellSpacing, sprms);
                break;
            case 53:
                ImportLeftIndent(format.LeftIndent, sprms);
                break;
            case 103:
                // c_TMG is passed the bool directly, so a false IsAutoResized is written too.
                sprms.c_TMG(13845, format.IsAutoResized);
                break;
            case 106:
                // Sprm 13315 is written only for a row that must not break across pages, and then
                // always with true. A row that may break writes nothing.
                if (!format.IsBreakAcrossPages)
                    sprms.c_TMG(13315, !format.IsBreakAcrossPages);
                break;
            case 105:
                // The HorizontalAlignment enum value is narrowed to short. For example, an enum
                // value of 1 is written as 1.
                sprms.c_TMG(21504, (short)format.HorizontalAlignment);
                break;
            case 104:
                sprms.c_TMG(22027, format.Bidi);
                break;
            case 2:
                // Key 2 is the row height. ImportRowHeight reads it from the TableRow behind
                // c_NLW.
                ImportRowHeight(format, sprms);
                break;
        }
    }
    internal static void ImportProperty(int key, RowFormat format, TableRowProperties descriptor)
    {
        // Same keys as the SprmList overload, but the values go straight into record fields. Key
        // 108 (background) exists only here, and keys 105 and 106 exist only in the SprmList
        // overload.
        switch (key)
        {
            case 52:
                {
                    float val = format.CellSpacing;
                    // A negative cell spacing is skipped, so c_K33 keeps its previous value. For
                    // example, 1.5 becomes 30.
                    if (val >= 0)
                        descriptor.c_K33 = (int)Math.Round(val * 20);
                    break;
                }
            case 53:
                {
                    // Rounded, not truncated. For example, a left indent of 0.36 becomes
                    // Math.Round(7.2) = 7.
                    descriptor.c_FDY = (short)Math.Round(format.LeftIndent * 20);
                    break;
                }
            case 103:
                descriptor.c_GWX = format.IsAutoResized;
                break;
            case 104:
                descriptor.c_OF1 = format.Bidi;
                break;
            case 108:
                // With a shared row shading entry (c_FC3), only that entry gets the colour.
                // Otherwise each of the c_M33 cell shadings gets it, but only where that cell's
                // colour IsEmpty, so colours already set on cells win.
                if (descriptor.c_FC3 != null)
                    descriptor.c_FC3.c_AAL = format.BackColor;
                else
                    for (int i = 0; i < descriptor.c_M33; i++)
                        if (descriptor.c_WS2[i].c_AAL.IsEmpty)
                            descriptor.c_WS2[i].c_AAL = format.BackColor;
                break;
            case 2:
                // c_PYL is scaled and rounded into c_BSH. No AtLeast/Exactly sign encoding is
                // applied here, unlike ImportRowHeight and Import.
                descriptor.c_BSH = (short)Math.Round(format.c_PYL * 20);
                break;
            default:
                break;
        }
    }

    internal static void ImportProperty(int key, CellFormat format, TableRowProperties descriptor, int index)
    {
        TableCell cell = null;
        TableRow row;

        // Writes one cell property, chosen by its key, into the cell at position index.
        // descriptor[index], c_WS2[index] and c_YL2[index] are each indexed at the same position.
        switch (key)
        {
            case 2:
                descriptor[index].c_VS2 = (byte)format.VerticalAlignment;
                break;
            case 4:
                descriptor.c_WS2[index].c_AAL = format.BackColor;
                break;
            case 6:
                //VerticalMerge  
                if (format.VerticalMerge == CellMerge.Start)
                {
                    // A merge start sets both flags, and a continuation sets only c_ET2. Export
                    // reads c_ET2 first and c_FT2 second, so a start survives the round trip as
                    // Start.
                    descriptor[index].c_FT2 = true;
                    descriptor[index].c_ET2 = true;
                }
                else if (format.VerticalMerge == CellMerge.Continue)
                    descriptor[index].c_ET2 = true;
                break;
            case 8:
                //HorizontalMerge  
                if (format.HorizontalMerge == CellMerge.Start)
                {
                    // A horizontal start sets c_DT2 and clears c_CT2. A continuation sets c_CT2
                    // and leaves c_DT2 as it was.
                    descriptor[index].c_DT2 = true;
                    descriptor[index].c_CT2 = false;
                }
                else if (format.HorizontalMerge == CellMerge.Continue)
                    descriptor[index].c_CT2 = true;
                break;
            case 10:
                descriptor[index].c_ZS2 = format.FitText;
                break;
            case 11:
                descriptor[index].c_XHY = format.TextDirection;
                break;
            case 1:
                ImportCellBorders(descriptor[index], format.Borders);
                break;
            case 3:
                ImportPaddings(descriptor.c_YL2[index], format.Paddings);
                break;
            case 5:
                // Keys 5, 7 and 13 need the TableCell behind c_NLW. When it is not a TableCell,
                // nothing is written.
                cell = format.c_NLW as TableCell;
                if (cell != null)
                    descriptor.c_WS2[index].c_WUN = cell.c_WUN;
                break;
            case 7:
                cell = format.c_NLW as TableCell;
                if (cell != null)
                    descriptor.c_WS2[index].c_LWR = cell.c_AWX;
                break;
            case 13:
                cell = format.c_NLW as TableCell;
                if (cell != null)
                    descriptor[index].c_FX0 = cell.c_FX0;
                break;
            case 12:
                cell = format.c_NLW as TableCell;
                // Key 12 rewrites the width of every cell in the descriptor, not only index, from
                // the owner row's cells. Each width is scaled by 20: 72.3 becomes 1446.
                row = cell.OwnerRow;
                for (int i = 0; i < descriptor.c_M33; i++)
                    descriptor.SetCellWidth(i, (short)(Math.Round(row.Cells[i].Width * 20)));
                break;
        }
    }

    #endregion

    #region ** Cell width methods
    public static void ImportCellWidths(TableRowProperties descriptor, TableRow row, Section section)
    {
        // gridPointer counts the grid columns consumed so far, and it can run ahead of i when a
        // cell spans several columns. isFirstSpan turns true at the first spanned cell whose span
        // fits in the grid, and it stays true for the rest of the row.
        short gridPointer = 0;
        bool isFirstSpan = false;
        for (int i = 0; i < descriptor.c_M33; i++)
        {
            float width = row.Cells[i].Width;
            // Widths above 1638 are stored rounded but not multiplied by 20, and count as one grid
            // column.
            if (width > 1638f)
            {
                gridPointer++;
                descriptor.SetCellWidth(i, (short)Math.Round(row.Cells[i].Width));
            }
            else if ((width == 0 || row.Cells[i].GridSpan > 1) && row.c_APW.Columns.Count != 0)
            {
                short w = 0;

                if (row.Cells[i].GridSpan != 1)
                {
                    if (row.c_APW.Columns.Count > row.Cells[i].GridSpan + gridPointer)
                    {
                        // For example, with Columns [0, 100, 250, 400], gridPointer 0 and GridSpan
                        // 2, the width is Columns[2] - Columns[0] = 250. If the span runs past the
                        // last entry, w stays 0.
                        w = (short)Math.Round(row.c_APW.Columns[row.Cells[i].GridSpan + gridPointer] - row.c_APW.Columns[gridPointer]);
                        isFirstSpan = true;
                    }
                }
                else if (isFirstSpan)
                {
                    // After a span, a single cell is measured from gridPointer. Continuing the
                    // example with gridPointer 2, this gives Columns[3] - Columns[2] = 150.
                    if (row.c_APW.Columns.Count > gridPointer + 1)
                        w = (short)Math.Round(row.c_APW.Columns[gridPointer + 1] - row.c_APW.Columns[gridPointer]);
                }
                else if (row.c_APW.Columns.Count > i + 1)
                    w = (short)Math.Round(row.c_APW.Columns[i + 1] - row.c_APW.Columns[i]);

                // The span, not 1, is added, so later cells measure from the correct grid column.
                // If none of the branches above produced a width, 0 is written.
                gridPointer += row.Cells[i].GridSpan;
                descriptor.SetCellWidth(i, w);
            }
            else
            {
                gridPointer++;
                // The usual case: width in the model scaled by 20. For example, 36.5 becomes 730.
                descriptor.SetCellWidth(i, (short)Math.Round(width * 20));
            }
        }
    }

    #endregion

    #region ** Border and padding methods

    private static void ImportBorder(Border border, BorderRecord target)
    {
        // A cleared border is written as Single while keeping its colour and width. A None border
        // without HasExplicitNone, and a Hairline border, are also written as Single.
        if (border.BorderType == BorderStyle.Cleared)
        {
            // Colour and width are saved before BorderType is set to Single and then restored.
            // This keeps them if setting the type resets them.
            System.Drawing.Color color = border.Color;
            float width = border.LineWidth;
            border.BorderType = BorderStyle.Single;
            border.Color = color;
            border.LineWidth = width;
        }
        else if (border.BorderType == BorderStyle.None && !border.HasExplicitNone)
            border.BorderType = BorderStyle.Single;
        else if (border.BorderType == BorderStyle.Hairline)
            border.BorderType = BorderStyle.Single;

        // Nothing is written when c_LVX is set or the resolved type is None. The target then keeps
        // its earlier values.
        if (!border.c_LVX && border.BorderType != BorderStyle.None)
        {
            target.c_RYA = (byte)border.BorderType;
            // The record gets both a palette index (nearest match) and the full Color in c_GZ3.
            // ExportBorder(BorderRecord) reads only c_GZ3.
            target.c_JZ3 = (byte)DocColors.GetNearestColorIndex(border.Color);
            target.c_GZ3 = border.Color;
            // Line width times 8, truncated to a byte. For example, 0.75 becomes 6 and 1.5 becomes
            // 12.
            target.c_HZ3 = (byte)(8 * border.LineWidth);
            target.c_PF1 = border.Shadow;
        }
    }

    private static void ImportBorder(Border border, c_J6A target)
    {
        if (border.BorderType == BorderStyle.Hairline)
            border.BorderType = BorderStyle.Single;

        // For this record type a Cleared border is not converted. It is written as 255 in all four
        // fields, which ExportBorder(c_J6A) reads back as Cleared through c_V33.
        if (!border.c_LVX && border.BorderType == BorderStyle.Cleared)
        {
            target.c_RYA = 255;
            target.c_JZ3 = 255;
            target.c_HZ3 = 255;
            target.c_T33 = 255;
        }
        else if (!border.c_LVX && border.BorderType != BorderStyle.None)
        {
            // When the target held the 255 marker written just above and a real type now replaces
            // it, c_T33 is reset to 0 so the marker does not remain.
            if (target.c_RYA == 255 && (byte)border.BorderType != 255)
                target.c_T33 = 0;
            target.c_RYA = (byte)border.BorderType;
            target.c_HZ3 = (byte)(8 * border.LineWidth);
            target.c_PF1 = border.Shadow;
            target.c_JZ3 = (byte)DocColors.GetNearestColorIndex(border.Color);
        }
    }

    internal static void ExportBorder(BorderRecord source, Border border)
    {
        System.Drawing.Color color = source.c_GZ3;
        // Divides by 8 to undo the import scaling. For example, a stored 6 gives 0.75.
        float lineWidth = (source.c_HZ3 / 8.0f);
        BorderStyle borderType = (BorderStyle)source.c_RYA;
        bool shadow = source.c_PF1;
        border.InitFormatting(color, lineWidth, borderType, shadow);
    }

    private static void ExportBorder(c_J6A source, Border border)
    {
        // The three checks run in order: an all-zero record means an explicit None, c_V33 false
        // means a normal border, and anything else becomes Cleared.
        if (IsEmptyBorder(source))
            border.HasExplicitNone = true;
        else if (source.c_V33 == false)
        {
            // The colour comes from the palette index c_JZ3. ExportBorderColors can override it
            // afterwards with the full colour stored per cell.
            System.Drawing.Color color = DocColors.GetIndexedColor(source.c_JZ3);
            float lineWidth = source.c_HZ3 / 8.0f;
            BorderStyle borderType = (BorderStyle)source.c_RYA;
            bool shadow = source.c_PF1;
            border.InitFormatting(color, lineWidth, borderType, shadow);
        }
        else
        {
            border.BorderType = BorderStyle.Cleared;
            border.HasExplicitNone = false;
        }
    }

    private static bool IsEmptyBorder(c_J6A source)
    {
        // Empty only when colour index, width and style are all 0. For example, a record with
        // style 0 but width 6 is not empty.
        if (source.c_JZ3 == 0 && source.c_HZ3 == 0 && ((BorderStyle)source.c_RYA) == 0)
            return true;

        return false;
    }

    public static void ImportPaddings(CellPaddings target, Paddings paddings)
    {
        // Values beyond the short range wrap instead of throwing. Math.Round rounds halves to
        // even, so 0.125 becomes Math.Round(2.5) = 2.
        unchecked
        {
            target.c_YBG = (short)Math.Round(paddings.Left * 20);
            target.c_ZBG = (short)Math.Round(paddings.Right * 20);
            target.c_O5L = (short)Math.Round(paddings.Top * 20);
            target.c_P5L = (short)Math.Round(paddings.Bottom * 20);
        }
    }
    public static void ExportPaddings(CellPaddings source, Paddings paddings)
    {
        // A null record leaves the model paddings as they are. For example, a stored 108 gives
        // 5.4.
        if (source != null)
        {
            paddings.Left = source.c_YBG / 20.0f;
            paddings.Right = source.c_ZBG / 20.0f;
            paddings.Top = source.c_O5L / 20.0f;
            paddings.Bottom = source.c_P5L / 20.0f;
        }
    }

    private static void ExportBorderColors(CellDescriptor cell, BorderCollection borders)
    {
        // Each side's colour is replaced only when its stored colour reference differs from
        // 0xFF000000.
        if (cell.c_Z33 != 0xFF000000)
            borders.Bottom.Color = (DocColors.FromColorRef(cell.c_Z33));

        if (cell.c_B43 != 0xFF000000)
            borders.Left.Color = (DocColors.FromColorRef(cell.c_B43));

        if (cell.c_C43 != 0xFF000000)
            borders.Top.Color = (DocColors.FromColorRef(cell.c_C43));

        if (cell.c_D43 != 0xFF000000)
            borders.Right.Color = (DocColors.FromColorRef(cell.c_D43));
    }

    internal static void ExportCellBorders(CellDescriptor cell, BorderCollection borders)
    {
        // The side-to-field order here (c_E43 Left, c_F43 Top, c_G43 Right, c_H43 Bottom) matches
        // ImportCellBorders.
        ExportBorder(cell.c_E43, borders.Left);
        ExportBorder(cell.c_F43, borders.Top);
        ExportBorder(cell.c_G43, borders.Right);
        ExportBorder(cell.c_H43, borders.Bottom);
        // Full colours are applied after the per-side records so that they override the
        // palette-index colours set just above.
        ExportBorderColors(cell, borders);
    }

    internal static void ExportBorderTypes(byte[] types, BorderCollection borders, int offset)
    {
        // The four types are read as Top, Left, Bottom, Right, from offset through offset + 3.
        // Only offset itself is checked against the array length.
        if (offset < types.Length)
        {
            borders.Top.BorderType = (BorderStyle)types[offset + 0];
            borders.Left.BorderType = (BorderStyle)types[offset + 1];
            borders.Bottom.BorderType = (BorderStyle)types[offset + 2];
            borders.Right.BorderType = (BorderStyle)types[offset + 3];
        }
    }

    private static void ImportCellBorders(CellDescriptor cell, BorderCollection borders)
    {
        // When no side has a border, only a white colour marker is written for sides flagged
        // HasExplicitNone. This happens only where the side has a colour that is non-empty and not black.
        if (borders.Left.BorderType != BorderStyle.None || borders.Right.BorderType != BorderStyle.None ||
            borders.Top.BorderType != BorderStyle.None || borders.Bottom.BorderType != BorderStyle.None)
        {

            // Sides whose type is None or that are flagged HasExplicitNone keep whatever their
            // record already holds.
            if (borders.Left.BorderType != BorderStyle.None && !borders.Left.HasExplicitNone)
                ImportBorder(borders.Left, cell.c_E43);
            if (borders.Right.BorderType != BorderStyle.None && !borders.Right.HasExplicitNone)
                ImportBorder(borders.Right, cell.c_G43);
            if (borders.Top.BorderType != BorderStyle.None && !borders.Top.HasExplicitNone)
                ImportBorder(borders.Top, cell.c_F43);
            if (borders.Bottom.BorderType != BorderStyle.None && !borders.Bottom.HasExplicitNone)
                ImportBorder(borders.Bottom, cell.c_H43);
            // Full colours are written after the per-side records, and only for sides where
            // HasKey(1) is set.
            ImportBorderColors(cell, borders);
        }
        else
        {
            if (borders.Left.HasExplicitNone == true && borders.Left.BorderType == BorderStyle.None)
            {
                // For example, a None side flagged HasExplicitNone whose colour is Red gets a
                // white colour reference. The same side with Black or an empty colour gets
                // nothing.
                System.Drawing.Color res1 = borders.Left.Color;
                if (!res1.IsEmpty && borders.Left.Color != System.Drawing.Color.Black)
                    cell.c_B43 = DocColors.ToColorRef(System.Drawing.Color.White);
            }

            if (borders.Right.HasExplicitNone == true && borders.Right.BorderType == BorderStyle.None)
            {
                System.Drawing.Color res2 = borders.Right.Color;
                if (!res2.IsEmpty && borders.Right.Color != System.Drawing.Color.Black)
                    cell.c_D43 = DocColors.ToColorRef(System.Drawing.Color.White);
            }

            if (borders.Top.HasExplicitNone == true && borders.Top.BorderType == BorderStyle.None)
            {
                System.Drawing.Color res3 = borders.Top.Color;
                if (!res3.IsEmpty && borders.Top.Color != System.Drawing.Color.Black)
                    cell.c_C43 = DocColors.ToColorRef(System.Drawing.Color.White);
            }

            if (borders.Bottom.HasExplicitNone == true && borders.Bottom.BorderType == BorderStyle.None)
            {
                System.Drawing.Color res4 = borders.Bottom.Color;
                if (!res4.IsEmpty && borders.Bottom.Color != System.Drawing.Color.Black)
                    cell.c_Z33 = DocColors.ToColorRef(System.Drawing.Color.White);
            }
        }
    }

    private static void ImportBorderColors(CellDescriptor cell, BorderCollection borders)
    {
        // The mapping is c_Z33 Bottom, c_B43 Left, c_C43 Top, c_D43 Right, which is the same one
        // ExportBorderColors reads.
        if (borders.Bottom.HasKey(1))
            cell.c_Z33 = (DocColors.ToColorRef(borders.Bottom.Color));
        if (borders.Left.HasKey(1))
            cell.c_B43 = (DocColors.ToColorRef(borders.Left.Color));
        if (borders.Top.HasKey(1))
            cell.c_C43 = (DocColors.ToColorRef(borders.Top.Color));
        if (borders.Right.HasKey(1))
            cell.c_D43 = (DocColors.ToColorRef(borders.Right.Color));
    }

    #endregion

    
    #region ** Sprm methods

    private static void ImportCellSpacing(float spacing, SprmList sprms)
    {
        unchecked
        {
            // For example, a spacing of 1.5 becomes 30, and 0 or negative spacing writes no sprm.
            int v = (int)Math.Round(spacing * 20);
            if (v > 0)
            {
                byte[] add = new byte[] { 0, 0x01, 0x0f, 0x03, 0, 0 };
                // The value is narrowed to UInt16. The two bytes from BitConverter.GetBytes fill
                // positions 4 and 5 of the six-byte operand, and bytes 0 to 3 stay as given.
                byte[] val = BitConverter.GetBytes((UInt16)v);
                val.CopyTo(add, 4);
                sprms.c_TMG(54835, add);
            }
        }
    }

    private static void ImportLeftIndent(float indent, SprmList sprms)
    {
        unchecked
        {
            short r = (short)Math.Round(indent * 20);
            // The current row properties are read from the list, only c_FDY is changed, and they
            // are written back into the same list.
            TableRowProperties prop = new TableRowProperties();
            prop.ReadFromSprms(sprms);
            prop.c_FDY = r;
            prop.WriteToSprms(sprms);
        }
    }

    private static void ImportRowHeight(RowFormat format, SprmList sprms)
    {
        // c_NLW must be a TableRow, and its Height and HeightType are used.
        TableRow row = format.c_NLW as TableRow;
        unchecked
        {
            short value = (short)Math.Round(row.Height * 20);
            // AtLeast heights are stored as is, and Exactly heights as their bitwise complement,
            // so the two can be told apart by sign. For example, 12 points is 240 for AtLeast and
            // ~240 = -241 for Exactly.
            value = (short)(row.HeightType == TableRowHeightType.AtLeast ? value : ~value);
            sprms.c_TMG(37895, value);
        }
    }

    private static c_Y5A GetOrAddSprm(int code, SprmList sprms)
    {
        // An existing entry for the code is returned as is. Otherwise a new c_Y5A is created,
        // passed to c_JEC and returned.
        c_Y5A prop = sprms[code];
        if (prop == null)
        {
            prop = new c_Y5A(code);
            sprms.c_JEC(prop);
        }
        return prop;
    }
    #endregion

    #region ** Positioning
    internal static void ImportPositioning(TableRowProperties descriptor, TablePositioning positioning)
    {
        descriptor.c_R43 = positioning.c_RR2.WrapTextAround;
        // Distances and positions are scaled by 20 and cast without rounding, so the fraction is
        // dropped. For example, 10.04 gives a product just under 200.8, which becomes 200.
        descriptor.c_S43 = (short)(positioning.DistanceFromTop * 20);
        descriptor.c_T43 = (short)(positioning.DistanceFromBottom * 20);
        descriptor.c_U43 = (short)(positioning.DistanceFromLeft * 20);
        descriptor.c_V43 = (short)(positioning.DistanceFromRight * 20);
        descriptor.c_RD1 = (short)(positioning.HorizPosition * 20);
        descriptor.c_QD1 = (short)(positioning.VertPosition * 20);
        // Enum and flag values are copied as they are, with no scaling.
        descriptor.c_W43 = positioning.HorizPositionAbs;
        descriptor.c_X43 = positioning.VertPositionAbs;
        descriptor.c_Y43 = positioning.HorizRelationTo;
        descriptor.c_Z43 = positioning.VertRelationTo;
    }

    internal static void ExportPositioning(TableRowProperties descriptor, TablePositioning positioning)
    {
        positioning.c_RR2.WrapTextAround = descriptor.c_R43;
        // The inverse of ImportPositioning: each length is divided by 20, so 200 becomes 10.
        positioning.DistanceFromTop = descriptor.c_S43 / 20f;
        positioning.DistanceFromBottom = descriptor.c_T43 / 20f;
        positioning.DistanceFromLeft = descriptor.c_U43 / 20f;
        positioning.DistanceFromRight = descriptor.c_V43 / 20f;
        positioning.HorizPosition = descriptor.c_RD1 / 20f;
        positioning.VertPosition = descriptor.c_QD1 / 20f;
        positioning.HorizPositionAbs = descriptor.c_W43;
        positioning.VertPositionAbs = descriptor.c_X43;
        positioning.HorizRelationTo = descriptor.c_Y43;
        positioning.VertRelationTo = descriptor.c_Z43;
    }
    #endregion

    #region ** Export method's

    public static void Export(TableRowProperties descriptor, TableRow row, bool option)
    {
        // Cells are matched by position. A descriptor with more cells than the row throws
        // WordException, and extra row cells beyond c_M33 are left untouched.
        for (int count = 0; count < descriptor.c_M33; count++)
        {
            if (count > row.Cells.Count - 1)
            {
                string message = string.Format("Cells count in sourceDescriptor {0} is greater than destanation {1}",
                 descriptor.c_M33, row.Cells.Count);
                throw new WordException(message);
            }

            TableCell cell = row.Cells[count];

            CellFormat format = cell.CellFormat;
            BorderCollection borders = format.Borders;

            CellDescriptor descr = descriptor[count];

            // An empty stored colour leaves the cell's background as it was, but c_WUN and c_AWX
            // are always copied.
            if (descriptor.c_WS2[count].c_AAL != System.Drawing.Color.Empty)
                format.BackColor = descriptor.c_WS2[count].c_AAL;
            cell.c_WUN = descriptor.c_WS2[count].c_WUN;
            cell.c_AWX = descriptor.c_WS2[count].c_LWR;

            format.VerticalAlignment = (VerticalAlignment)descr.c_VS2;
            // copy borders.
            ExportCellBorders(descr, borders);

            CellPaddings paddings = descriptor.c_YL2[count];

            // Only cells with their own padding record get paddings, and they are then marked as
            // not sharing the table's paddings.
            if (paddings != null)
            {
                ExportPaddings(paddings, format.Paddings);
                format.SamePaddingsAsTable = false;
            }

            // c_FT2 is tested after c_ET2, so a cell with both flags, as written by Import for a
            // merge start, ends as Start.
            if (descr.c_ET2)
                format.VerticalMerge = CellMerge.Continue;
            if (descr.c_FT2)
                format.VerticalMerge = CellMerge.Start;

            // Likewise c_DT2 is tested last, so a cell with both horizontal flags ends as Start.
            if (descr.c_CT2)
                format.HorizontalMerge = CellMerge.Continue;
            if (descr.c_DT2)
                format.HorizontalMerge = CellMerge.Start;

            TableCell fcell = cell as TableCell;
            fcell.CellFormat.TextDirection = descr.c_XHY;
            fcell.CellFormat.FitText = descr.c_ZS2;
        }

        ExportPositioning(descriptor, row.RowFormat.Positioning);
        // Row-level paddings come from c_LC3 and are skipped when it is null.
        ExportPaddings(descriptor.c_LC3, row.RowFormat.Paddings);
        row.RowFormat.LeftIndent = descriptor.c_FDY / 20f;
        if (descriptor.c_FC3 != null)
        {
            row.RowFormat.BackColor = descriptor.c_FC3.c_AAL;
            row.RowFormat.c_AWX = descriptor.c_FC3.c_LWR;
        }

        // A zero height leaves the row's height settings alone. A positive value means AtLeast, a
        // negative one Exactly, and the size is the absolute value divided by 20, so -240 gives
        // Exactly 12.
        if (descriptor.c_BSH != 0)
        {
            row.HeightType = descriptor.c_BSH > 0 ? TableRowHeightType.AtLeast : TableRowHeightType.Exactly;
            row.Height = Math.Abs(descriptor.c_BSH) / 20f;
        }
        row.IsHeader = descriptor.c_YUY;

        // Unlike the import side, which writes only values above 0, a stored 0 here sets the
        // spacing to 0.
        float cellSpacing = descriptor.c_K33 / 20f;
        if (cellSpacing >= 0)
            row.RowFormat.CellSpacing = cellSpacing;

        row.RowFormat.IsAutoResized = descriptor.c_GWX;
        row.RowFormat.Bidi = descriptor.c_OF1;
    }

    public static void Export(BorderSet descriptor, RowFormat format, TableRow row)
    {
        // Same side-to-field mapping as CopyBorders, written into the row format's own borders.
        BorderCollection borders = format.Borders;

        ExportBorder(descriptor.c_QQH, borders.Left);
        ExportBorder(descriptor.c_OQH, borders.Right);
        ExportBorder(descriptor.c_NQH, borders.Top);
        ExportBorder(descriptor.c_PQH, borders.Bottom);

        ExportBorder(descriptor.c_E33, borders.Horizontal);
        ExportBorder(descriptor.c_F33, borders.Vertical);
    }

    #endregion

    #region ** Import methode's

    /// <summary>
    /// Set cell width.
    /// </summary>
    /// <param name="descriptor">TAPX of the row.</param>
    /// <param name="row">Row.</param>
    public static void ExportCellWidths(TableRowProperties descriptor, TableRow row)
    {
        // TAPX contain table grid width with another widtn than cells.
        // So need to set cell width to TAPX grid.
        
        for (int i = 0; i < row.Cells.Count && i < descriptor.c_M33; i++)
            row.Cells[i].Width = descriptor.GetCellWidth(i) / 20f;
    }

    /// <summary>
    /// Fills the descriptor cell by cell from the row. It assumes the descriptor has at least as
    /// many cell entries as the row has cells.
    /// </summary>
    public static void Import(TableRowProperties descriptor, TableRow row)
    {
        for (int i = 0; i < row.Cells.Count; i++)
        {
            TableCell cell = row.Cells[i];
            CellFormat format = cell.CellFormat;
            BorderCollection borders = format.Borders;

            CellDescriptor descr = descriptor[i];
            // Background priority: the cell's own colour (key 4), then the row's (key 108), then
            // the table's (key 108). If none is set, the cell's shading entry is left unchanged.
            if (format.HasKey(4))
            {
                descriptor.c_WS2[i].c_AAL = format.BackColor;
                descriptor.c_WS2[i].c_WUN = cell.c_WUN;
                descriptor.c_WS2[i].c_LWR = cell.c_AWX;
            }
            else if (row.RowFormat.HasKey(108))
            {
                RowFormat rformat = row.RowFormat;
                descriptor.c_WS2[i].c_AAL = rformat.BackColor;
                descriptor.c_WS2[i].c_LWR = rformat.c_AWX;
            }
            else if (row.c_APW.TableFormat.HasKey(108))
            {
                RowFormat rformat = row.c_APW.TableFormat;
                descriptor.c_WS2[i].c_AAL = rformat.BackColor;
                descriptor.c_WS2[i].c_LWR = rformat.c_AWX;
            }

            descr.c_VS2 = (byte)format.VerticalAlignment;
            // Cells sharing the table's paddings write no padding record of their own.
            if (!format.SamePaddingsAsTable)
                ImportPaddings(descriptor.c_YL2[i], format.Paddings);

            // copy borders
            ImportCellBorders(descr, borders);

            // copy merge in this table
            if (format.VerticalMerge == CellMerge.Start)
            {
                descriptor[i].c_FT2 = true;
                descriptor[i].c_ET2 = true;
            }
            else if (format.VerticalMerge == CellMerge.Continue)
                descriptor[i].c_ET2 = true;

            if (format.HorizontalMerge == CellMerge.Start)
            {
                descriptor[i].c_DT2 = true;
                descriptor[i].c_CT2 = false;
            }
            else if (format.HorizontalMerge == CellMerge.Continue)
                descriptor[i].c_CT2 = true;
            
            // Horizontal text direction, fit-text false and a zero c_FX0 are not written, so the
            // descriptor keeps its previous values for them.
            if (cell.CellFormat.TextDirection != TextDirection.Horizontal)
                descr.c_XHY = cell.CellFormat.TextDirection;
            
            if (cell.CellFormat.FitText)
                descr.c_ZS2 = cell.CellFormat.FitText;
            if (cell.c_FX0 != 0)
                descr.c_FX0 = cell.c_FX0; 
        }
        
        // The row background is always written to the shared shading entry, whatever the cell loop
        // set.
        descriptor.c_FC3.c_AAL = row.RowFormat.BackColor;

        // A zero or negative height leaves c_BSH untouched. Otherwise it uses the same encoding as
        // ImportRowHeight, where Exactly 12 becomes ~240 = -241.
        if (row.Height > 0)
        {
            short height = (short)Math.Round(row.Height * 20);
            descriptor.c_BSH = (short)(row.HeightType == TableRowHeightType.AtLeast ? height : ~height);
        }

        descriptor.c_FDY = (short)Math.Round(row.RowFormat.LeftIndent * 20);
        // The table width from c_APW is scaled by 20 and rounded. For example, 450.5 becomes 9010.
        descriptor.c_TW0 = (short)Math.Round(row.c_APW.Width * 20);
        ImportPaddings(descriptor.c_LC3, row.RowFormat.Paddings);
        ImportPositioning(descriptor, row.RowFormat.Positioning);
        descriptor.c_YUY = row.IsHeader;

        float cellSpacing = row.RowFormat.CellSpacing;
        // Only positive spacing is written. Export accepts 0, so a stored value that is not
        // positive is left as it was.
        if (cellSpacing > 0)
            descriptor.c_K33 = (int)Math.Round(cellSpacing * 20);

        descriptor.c_GWX = row.RowFormat.IsAutoResized;
        descriptor.c_OF1 = row.RowFormat.Bidi;
    }

    public static void Import(BorderSet descriptor, RowFormat format)
    {
        BorderCollection border = format.Borders;

        // Each outer side reads its border from format.Borders. Left, Right, Top and Bottom go to
        // c_QQH, c_OQH, c_NQH and c_PQH, matching CopyBorders.
        Border bord = (border.Left.BorderType != BorderStyle.None) ? border.Left :
            format.Borders.Left;
        ImportBorder(bord, descriptor.c_QQH);

        bord = (border.Right.BorderType != BorderStyle.None) ? border.Right :
            format.Borders.Right;
        ImportBorder(bord, descriptor.c_OQH);

        bord = (border.Top.BorderType != BorderStyle.None) ? border.Top :
            format.Borders.Top;

        ImportBorder(bord, descriptor.c_NQH);

        bord = (border.Bottom.BorderType != BorderStyle.None) ? border.Bottom :
            format.Borders.Bottom;

        ImportBorder(bord, descriptor.c_PQH);

        // The inside borders go to c_E33 and c_F33, the fields that CopyBorders and Export read
        // back as Horizontal and Vertical.
        ImportBorder(format.Borders.Horizontal, descriptor.c_E33);

        ImportBorder(format.Borders.Vertical, descriptor.c_F33);
    }

    #endregion
}
