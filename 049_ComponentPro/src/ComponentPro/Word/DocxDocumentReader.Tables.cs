/*
 * Reads the table parts of a WordprocessingML body into the document model: table and row property
 * blocks, the column grid, cell widths and margins, floating position, shading, look flags, and
 * hyperlinks inside paragraphs. The property readers walk an element's children in an XmlReader
 * loop, switch on the local name, and advance past each child until they reach an end element.
 * Sizes arrive in twips and are divided by 20 to give points, and percentages in fiftieths of a
 * percent are divided by 50. The shared flags c_GRX, c_ERX and c_FRX redirect writes: while one is
 * set, tables, rows or cells receive values in PreviousXmlFormat, c_AYX or c_PVX instead of their
 * live formats. Cell widths are computed from the grid columns and the table percentage, so those
 * need to be read before the cells.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using BorderType = ComponentPro.Word.BorderStyle;

#pragma warning disable 1591

namespace ComponentPro.Word
{
    internal partial class DocxDocumentReader // a part of DocxDocumentReader: it reads with DocxDocumentReader's fields, and DocxDocumentReader calls its members
    {
        #region 自有方法

        #region	表格宽度解析方法


        // 解析表格宽度
        private void ReadCellWidth(XmlReader reader, TableCell cell)
        {

            // For type "auto" the w attribute is not read at all: c_GWX is set on the cell format
            // and the width is taken from the grid span at index c_FSX through the two-argument
            // overload below.
            string type = reader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (type == "auto")
            {
                cell.CellFormat.c_GWX = true;
                CalculatePercentCellWidth(cell, c_FSX);
                return;
            }

            // Any other type, or none, is treated as twips, so w="2880" gives a fixed width of 144
            // points further down.
            string width = reader.GetAttribute("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (width == null) return; // the writers write an empty tcW for a cell without a width
            // int.Parse with the invariant culture throws FormatException for a w value that is
            // not an integer; there is no fallback.
            int unit = int.Parse(width, NumberStyles.Integer, CultureInfo.InvariantCulture);
            if (type == "pct")
            {
                // pct widths are fiftieths of a percent, so w="2500" gives c_JWX 50, meaning half
                // the table width; CalculatePercentCellWidth then turns that into points.
                cell.c_JWX = unit / 50f;
                CalculatePercentCellWidth(cell);
                return;
            }

            // 设置表格单元格的固定宽度
            float w = unit / 20f;
            // While c_FRX is set, widths go to c_PVX instead of the live CellFormat. The same
            // switch is used in CalculatePercentCellWidth and GetNodePaddings.
            if (c_FRX)
            {
                cell.c_PVX.c_Q8U = w;
                return;
            }
            cell.CellFormat.c_Q8U = w;

        }

        /// <summary>
        /// 创建百分比表格单元格时计算宽度
        /// </summary>
        /// <param name="cell"></param>
        private void CalculatePercentCellWidth(TableCell cell)
        {
            // Both the owning row and its table must be present; otherwise the cell's width is
            // left as it was.
            if (cell.OwnerRow == null || cell.OwnerRow.c_APW == null)
                return;

            // 获取表格GridWidth集合
            List<float> grids = cell.OwnerRow.c_APW.Columns;

            // 获取表格宽度
            float width = grids[grids.Count - 1] / 20f;

            // 按表格的百分比宽度换算
            width = width * cell.OwnerRow.c_APW.XmlFormat.RowFormat.c_JWX / 100f;

            // 计算单元格宽度
            if (c_FRX)
            {
                // Worked example: a grid whose last running total is 10000 twips is 500 points; a
                // table c_JWX of 100 keeps 500, and a cell c_JWX of 50 gives 250 points.
                cell.c_PVX.c_Q8U = width * cell.c_JWX / 100f;
                return;
            }
            cell.CellFormat.c_Q8U = width * cell.c_JWX / 100f;
        }

        /// <summary>
        /// 根据在Grids中的相对位置计算单元格宽度
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="gridIndex"></param>
        private void CalculatePercentCellWidth(TableCell cell, int gridIndex)
        {
            // Unlike the percentage overload, this one copes with a missing or empty grid by
            // splitting the table's Width evenly across the row's cells: Width 6000 with 3 cells
            // gives 2000 twips, which is 100 points.
            if (cell.OwnerRow == null || cell.OwnerRow.c_APW == null)
                return;

            List<float> grids = cell.OwnerRow.c_APW.Columns;

            float width = 0;

            if (grids == null || grids.Count == 0)
            {
                float owH = cell.OwnerRow.c_APW.Width;

                if (owH != 0)
                    width = owH / cell.OwnerRow.Cells.Count;
            }
            else if (gridIndex + 1 < grids.Count)
                width = grids[gridIndex + 1] - grids[gridIndex];

            // When neither source supplies a width, 0 is still written and replaces any earlier
            // value.
            if (c_FRX)
            {
                cell.c_PVX.c_Q8U = width / 20f;
                return;
            }
            cell.CellFormat.c_Q8U = width / 20f;
        }
        #endregion

        /// <summary>
        /// 解析表格行属性
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="row"></param>
        private void ReadTableRowProperties(XmlReader reader, TableRow row)
        {
            // The reader must be on the trPr start element; any other element raises XmlException.
            // An empty trPr returns before the row is checked, so a null row is rejected only when
            // there are children to read.
            if (reader.LocalName != "trPr")
                throw new XmlException("table row element");

            if (reader.IsEmptyElement)
                return;
            if (row == null)
                throw new ArgumentException("table row");

            bool mc = false;

            reader.Read();
            SkipToContent(reader);

            RowFormat format = row.RowFormat;
            // The children handled here are read from their attributes only, and the loop ends at
            // the first end element it meets.
            while (reader.NodeType != XmlNodeType.EndElement && reader.LocalName != "trPr")
            {
                // mc records that a handler has already advanced the reader. ReadElementStream consumes the
                // unknown element itself, so calling Read again would skip a sibling.
                mc = false;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "trHeight":
                            ReadRowHeight(reader, row);
                            break;
                        case "tblCellSpacing":
                            float spacing = ReadTwipsAsPoints(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            // ReadTwipsAsPoints returns float.MaxValue when the attribute is missing. The
                            // existing spacing is kept in that case.
                            if (spacing == float.MaxValue)
                                break;
                            format.CellSpacing = spacing;
                            break;
                        case "tblHeader":
                            row.IsHeader = true;
                            break;
                        case "del":
                            // del and ins only set the flags c_O3W and c_P3W; none of their
                            // attributes are read.
                            row.c_O3W = true;
                            break;
                        case "ins":
                            row.c_P3W = true;
                            break;
                        // cantSplit sets IsBreakAcrossPages to false without consulting any
                        // attribute.
                        case "cantSplit":
                            format.IsBreakAcrossPages = false;
                            break;
                        // cnfStyle is consumed here, so it does not reach the DirectCharacterProps
                        // fallback below.
                        case "cnfStyle":
                            break;
                        default:
                            // Unrecognised row properties are kept through ReadElementStream in DirectCharacterProps rather
                            // than being discarded.
                            if (reader.LocalName != string.Empty)
                            {
                                format.DirectCharacterProps.Add(ReadElementStream(reader));
                                mc = true;
                            }
                            break;
                    }

                    if (!mc)
                        reader.Read();
                }
                else
                    reader.Read();
            }
        }


        /// <summary>
        /// Height comes from val through ReadTwipsAsPoints, and its float.MaxValue result for a
        /// missing attribute leaves the height unchanged. Only hRule "exact" changes HeightType;
        /// any other rule, or none, keeps the current type.
        /// </summary>
        private void ReadRowHeight(XmlReader reader, TableRow row)
        {
            float height = ReadTwipsAsPoints(reader, "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (height != float.MaxValue)
                row.Height = height;

            string rule = reader.GetAttribute("hRule", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (rule != null)
            {
                if (rule == "exact")
                    row.HeightType = TableRowHeightType.Exactly;
            }
        }


        /// <summary>
        /// Pushes table-level formatting down to a row; nothing happens when the table's XmlFormat
        /// has no content. c_TWX holds the tblStyle value recorded by c_ZWX, so the border step
        /// below runs only when no style name was read.
        /// </summary>
        private void c_GVX(TableRow row, Table table)
        {
            // Row formatting is copied from the table's RowFormat only when HasContent is set. The copy
            // covers the whole format plus c_JWX and c_Q1A.
            if (table.XmlFormat.HasContent)
            {
                row.RowFormat.c_MMW(table.XmlFormat.RowFormat);
                row.RowFormat.c_JWX = table.XmlFormat.RowFormat.c_JWX;
                row.RowFormat.c_Q1A = table.XmlFormat.RowFormat.c_Q1A;

                // 强制设置表格下级行采用表格样式定义的属性！

                if (string.IsNullOrEmpty(table.XmlFormat.c_TWX))
                {
                    // Each table border side whose type is None is marked HasExplicitNone on the
                    // row; sides with any other type are left as the copy above made them.
                    BorderCollection border1 = table.XmlFormat.RowFormat.Borders;
                    BorderCollection border2 = row.RowFormat.Borders;

                    if (border1.Bottom.BorderType == BorderType.None)
                        border2.Bottom.HasExplicitNone = true;

                    if (border1.Left.BorderType == BorderType.None)
                        border2.Left.HasExplicitNone = true;

                    if (border1.Right.BorderType == BorderType.None)
                        border2.Right.HasExplicitNone = true;

                    if (border1.Top.BorderType == BorderType.None)
                        border2.Top.HasExplicitNone = true;

                    if (border1.Horizontal.BorderType == BorderType.None)
                        border2.Horizontal.HasExplicitNone = true;

                    if (border1.Vertical.BorderType == BorderType.None)
                        border2.Vertical.HasExplicitNone = true;
                }
            }
        }

        /// <summary>
        /// Although the parameter is named row, it is a table's XmlFormat. When no style name is
        /// recorded and Borders.c_LVX is set, the line style of the whole border set is cleared to
        /// None; a format carrying a style name is left untouched.
        /// </summary>
        private void c_DVX(XmlTableFormat row)
        {
            if (!string.IsNullOrEmpty(row.c_TWX))
                return;

            if (row.RowFormat.Borders.c_LVX)
            {
                row.RowFormat.Borders.BorderLineStyle = BorderStyle.None;
            }
        }

        /// <summary>
        /// 解析表格属性
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="node"></param>
        private void ReadNodeTableProperties(XmlReader reader, INode node)
        {
            // Serves both tblPr for a Table and tblPrEx for a TableRow: the start element's name
            // is kept in label, and GetNodeRowFormat picks the format to fill, honouring c_GRX and
            // c_ERX. An empty element returns before anything is looked up.
            if (reader.IsEmptyElement)
                return;
            string label = reader.LocalName;
            RowFormat format = GetNodeRowFormat(node);
            bool mc = false;

            reader.Read();
            SkipToContent(reader);

            // For a row, node as Table gives null, so the next lines take the owning table from
            // c_APW; table-only cases such as tblStyle, del and tblpPr then act on that table, not
            // the row.
            Table table = node as Table;
            if (node is TableRow)
                table = (node as TableRow).c_APW;

            while (reader.NodeType != XmlNodeType.EndElement && reader.LocalName != label)
            {
                mc = false;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    string value;
                    int wid;
                    switch (reader.LocalName)
                    {
                        case "tblStyle":
                            c_ZWX(reader, table);
                            break;
                        case "tblW":
                            // Only the unit type is used for widths here: auto sets IsAutoResized,
                            // and pct stores fiftieths of a percent, so 5000 gives c_JWX 100. A
                            // width of any other type is not stored by this case.
                            string type = reader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            if (type != null)
                            {
                                if (type == "auto")
                                {
                                    format.IsAutoResized = true;
                                }
                            }
                            if (type == "pct")
                            {
                                // 5000 即 100%；50这个值和word的值一致
                                wid = int.Parse(reader.GetAttribute("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
                                format.c_JWX = wid / 50f;
                            }
                            break;
                        case "tblBorders":
                            ReadBorders(reader, node);
                            break;
                        case "tblCellSpacing":
                            float spacing = ReadTwipsAsPoints(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            if (spacing == float.MaxValue)
                                break;
                            format.CellSpacing = spacing;
                            break;
                        case "jc":
                            // ReadRowAlignment returns Left for missing or unlisted values, so any
                            // jc element overwrites the current alignment.
                            format.HorizontalAlignment = ReadRowAlignment(reader);
                            break;
                        case "tblCellMar":
                            ReadCellMargins(reader, node);
                            break;
                        case "tblInd":
                            value = reader.GetAttribute("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            // tblInd is in twips, so 720 gives a WidthBefore of 36 points,
                            // replacing the float.MinValue marker that GetNodeRowFormat set when
                            // no indent had been read.
                            format.WidthBefore = int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture) / 20f;
                            break;
                        case "tblLayout":
                            ReadTableLayout(reader, format);
                            break;
                        case "tblPrChange":
                        // A revision block holds the previous table properties. c_GRX sends them
                        // to PreviousXmlFormat instead of XmlFormat by recursing on the same reader, and it is
                        // cleared afterwards so later properties go to the current format.
                        case "tblPrExChange":
                            c_GRX = true;
                            reader.Read();
                            SkipToContent(reader);
                            // The nested call starts on the child element after tblPrChange, so
                            // its label is that child's name, and it always receives the table
                            // even when node is a row.
                            ReadNodeTableProperties(reader, table);
                            c_GRX = false;
                            break;
                        case "del":
                            // For a row node these calls use the owning table, so the table rather
                            // than the row is flagged.
                            table.SetDeleted(true);
                            break;
                        case "ins":
                            table.SetInserted(true);
                            break;
                        case "tblpPr":
                            // Positioning is always written to the table's live XmlFormat.
                            ReadTablePositioning(reader, table);
                            break;
                        case "shd":
                            ReadTableShading(reader, format);
                            break;
                        case "tblLook":
                            ReadTableLook(reader, table);
                            break;
                        default:
                            // Unknown children of a Table are stored whole as element streams,
                            // into PreviousXmlFormat while c_GRX is set. For a row they are not
                            // stored, and the Read below simply moves on.
                            if (reader.LocalName != string.Empty && !(node is TableRow))
                            {
                                if (c_GRX)
                                {
                                    table.PreviousXmlFormat.Streams.Add(ReadElementStream(reader));
                                    mc = true;
                                }
                                else
                                {
                                    table.XmlFormat.Streams.Add(ReadElementStream(reader));
                                    mc = true;
                                }
                            }
                            break;
                    }

                    if (!mc)
                        reader.Read();
                }
                else
                    reader.Read();
            }
        }

        /// <summary>
        /// Each flag is assigned only when c_PXX finds a value, so absent flags keep the table's
        /// current settings. noHBand and noVBand are inverted: a "1" turns banding off.
        /// </summary>
        private void ReadTableLook(XmlReader reader, Table table)
        {
            string value = c_PXX(reader, "firstRow");
            if (value != null)
                table.ApplyFirstRowFormat = c_GKT(value);
            value = c_PXX(reader, "lastRow");
            if (value != null)
                table.ApplyLastRowFormat = c_GKT(value);
            value = c_PXX(reader, "firstColumn");
            if (value != null)
                table.ApplyFirstColumnFormat = c_GKT(value);
            value = c_PXX(reader, "lastColumn");
            if (value != null)
                table.ApplyLastColumnFormat = c_GKT(value);
            value = c_PXX(reader, "noHBand");
            if (value != null)
                table.ApplyHorizontalBandingFormat = !c_GKT(value);
            value = c_PXX(reader, "noVBand");
            if (value != null)
                table.ApplyVerticalBandingFormat = !c_GKT(value);
        }

        /// <summary>
        /// Only the exact string "1" yields true; "true", "on", "0" and null all yield false.
        /// </summary>
        private bool c_GKT(string value)
        {
            if (value == "1")
                return true;

            return false;
        }

        /// <summary>
        /// Looks first for the named tblLook attribute and, when it is absent, falls back to the
        /// hexadecimal val bitmask. The mask is written in binary, left-padded to 11 digits, and
        /// each flag reads one character counted from the left. Example: val 04A0 is 1184, binary
        /// 10010100000, giving noVBand 1, noHBand 0, lastColumn 0, firstColumn 1, lastRow 0 and
        /// firstRow 1. Null comes back when neither attribute exists or the name is not one of the
        /// six cases.
        /// </summary>
        private string c_PXX(XmlReader reader, string name)
        {
            string value = reader.GetAttribute(name, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value == null)
            {
                string val = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                if (val != null)
                {
                    // Convert.ToInt32 with base 16 throws FormatException for a val that is not
                    // hexadecimal.
                    string st = Convert.ToString(Convert.ToInt32(val, 16), 2).PadLeft(11, '0');
                    switch (name)
                    {
                        case "firstRow":
                            value = st.Substring(5, 1);
                            break;
                        case "lastRow":
                            value = st.Substring(4, 1);
                            break;
                        case "firstColumn":
                            value = st.Substring(3, 1);
                            break;
                        case "lastColumn":
                            value = st.Substring(2, 1);
                            break;
                        case "noHBand":
                            value = st.Substring(1, 1);
                            break;
                        case "noVBand":
                            value = st.Substring(0, 1);
                            break;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// This overload writes into a caller-supplied Paddings. The INode overload looks the
        /// target up through GetNodePaddings.
        /// </summary>
        private void ReadCellMargins(XmlReader reader, Paddings paddings)
        {
            // The four locals only carry each side's result through the float.MaxValue check; a
            // side that is missing, or has no w, keeps the value already in paddings.
            float left = float.MaxValue, right = float.MaxValue, top = float.MaxValue, bottom = float.MaxValue;

            // Only tblCellMar and tcMar are accepted; an empty element returns with nothing
            // changed.
            if (reader.LocalName != "tblCellMar" && reader.LocalName != "tcMar")
                throw new XmlException("Table margins");
            string label = reader.LocalName;
            if (reader.IsEmptyElement)
                return;

            reader.Read();
            SkipToContent(reader);
            while (reader.NodeType != XmlNodeType.EndElement && reader.LocalName != label)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Children other than top, left, bottom and right fall through the switch and
                    // are stepped over by the Read below.
                    switch (reader.LocalName)
                    {
                        case "top":
                            top = ReadTwipsAsPoints(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            if (top != float.MaxValue)
                                paddings.Top = top;
                            break;
                        case "left":
                            left = ReadTwipsAsPoints(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            if (left != float.MaxValue)
                                paddings.Left = left;
                            break;
                        case "bottom":
                            bottom = ReadTwipsAsPoints(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            if (bottom != float.MaxValue)
                                paddings.Bottom = bottom;
                            break;
                        case "right":
                            right = ReadTwipsAsPoints(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            if (right != float.MaxValue)
                                paddings.Right = right;
                            break;
                    }
                    reader.Read();
                }
                else
                    reader.Read();
            }
        }

        /// <summary>
        /// Same walk as the Paddings overload, except that the target is looked up from the node,
        /// and that lookup happens before the element name is checked.
        /// </summary>
        private void ReadCellMargins(XmlReader reader, INode node)
        {
            float left = float.MaxValue, right = float.MaxValue, top = float.MaxValue, bottom = float.MaxValue;

            // GetNodePaddings returns null for a node that is not a table, row or cell.
            Paddings paddings = GetNodePaddings(node);
            if (reader.LocalName != "tblCellMar" && reader.LocalName != "tcMar")
                throw new XmlException("Table margins");
            string label = reader.LocalName;
            if (reader.IsEmptyElement)
                return;

            reader.Read();
            SkipToContent(reader);
            while (reader.NodeType != XmlNodeType.EndElement && reader.LocalName != label)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "top":
                            top = ReadTwipsAsPoints(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            if (top != float.MaxValue)
                                paddings.Top = top;
                            break;
                        case "left":
                            left = ReadTwipsAsPoints(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            if (left != float.MaxValue)
                                paddings.Left = left;
                            break;
                        case "bottom":
                            bottom = ReadTwipsAsPoints(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            if (bottom != float.MaxValue)
                                paddings.Bottom = bottom;
                            break;
                        case "right":
                            right = ReadTwipsAsPoints(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            if (right != float.MaxValue)
                                paddings.Right = right;
                            break;
                    }
                    reader.Read();
                }
                else
                    reader.Read();
            }
        }

        /// <summary>
        /// Routes margins by the shared flags: c_GRX sends a table's margins to PreviousXmlFormat,
        /// c_ERX sends a row's to c_AYX, and c_FRX sends a cell's to c_PVX. Each flag only affects
        /// its own node type, and any other node type yields null.
        /// </summary>
        private Paddings GetNodePaddings(INode node)
        {
            Paddings paddings = null;

            if (node is Table) {
                if (c_GRX)
                    paddings = (node as Table).PreviousXmlFormat.RowFormat.Paddings;
                else
                    paddings = (node as Table).XmlFormat.RowFormat.Paddings;
            }
            else if (node is TableRow) {
                if (c_ERX)
                    paddings = (node as TableRow).c_AYX.Paddings;
                else
                    paddings = (node as TableRow).RowFormat.Paddings;
            }
            else if (node is TableCell) {
                if (c_FRX)
                    paddings = (node as TableCell).c_PVX.Paddings;
                else
                    paddings = (node as TableCell).CellFormat.Paddings;
            }

            return paddings;
        }

        /// <summary>
        /// A missing val, or any value other than left, center and right, yields Left.
        /// </summary>
        private RowAlignment ReadRowAlignment(XmlReader reader)
        {
            RowAlignment alignment = RowAlignment.Left;

            string value = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null)
            {
                switch (value)
                {
                    case "left":
                        alignment = RowAlignment.Left;
                        break;
                    case "center":
                        alignment = RowAlignment.Center;
                        break;
                    case "right":
                        alignment = RowAlignment.Right;
                        break;
                }
            }
            return alignment;
        }

        /// <summary>
        /// Any tblpPr makes the table floating by setting WrapTextAround, even with no attributes.
        /// The four distances and tblpX/tblpY are twips converted to points, so 180 becomes 9. The
        /// Spec attributes and the numeric offsets land in separate properties, so neither
        /// overrides the other.
        /// </summary>
        private void ReadTablePositioning(XmlReader reader, Table table)
        {
            TablePositioning position = table.XmlFormat.RowFormat.Positioning;
            table.XmlFormat.RowFormat.WrapTextAround = true;
            string value = reader.GetAttribute("leftFromText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null)
            {
                position.DistanceFromLeft = int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture) / 20f;
            }
            value = reader.GetAttribute("rightFromText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null)
            {
                position.DistanceFromRight = int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture) / 20f;
            }
            value = reader.GetAttribute("topFromText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null)
            {
                position.DistanceFromTop = int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture) / 20f;
            }
            value = reader.GetAttribute("bottomFromText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null)
            {
                position.DistanceFromBottom = int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture) / 20f;
            }
            value = reader.GetAttribute("vertAnchor", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null)
            {
                SetVerticalRelation(position, value);
            }
            value = reader.GetAttribute("horzAnchor", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null)
            {
                SetHorizontalRelation(position, value);
            }
            value = reader.GetAttribute("tblpXSpec", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null)
            {
                SetHorizontalPosition(position, value);
            }
            value = reader.GetAttribute("tblpYSpec", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null)
            {
                SetVerticalPosition(position, value);
            }
            value = reader.GetAttribute("tblpX", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null)
            {
                position.HorizPosition = int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture) / 20f;
            }
            value = reader.GetAttribute("tblpY", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null)
            {
                position.VertPosition = int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture) / 20f;
            }
        }

        /// <summary>
        /// "text" maps to Paragraph, and any unlisted vertAnchor falls back to Margin.
        /// </summary>
        private void SetVerticalRelation(TablePositioning position, string value)
        {
            switch (value)
            {
                case "page":
                    position.VertRelationTo = RelativeVerticalPosition.Page;
                    break;
                case "text":
                    position.VertRelationTo = RelativeVerticalPosition.Paragraph;
                    break;
                default:
                    position.VertRelationTo = RelativeVerticalPosition.Margin;
                    break;
            }
        }

        /// <summary>
        /// Any value other than page or margin, including "text", maps to Column.
        /// </summary>
        private void SetHorizontalRelation(TablePositioning position, string value)
        {
            switch (value)
            {
                case "page":
                    position.HorizRelationTo = RelativeHorizontalPosition.Page;
                    break;
                case "margin":
                    position.HorizRelationTo = RelativeHorizontalPosition.Margin;
                    break;
                default:
                    position.HorizRelationTo = RelativeHorizontalPosition.Column;
                    break;
            }
        }

        /// <summary>
        /// Unlisted tblpXSpec values, including "left", map to Left.
        /// </summary>
        private void SetHorizontalPosition(TablePositioning position, string value)
        {
            switch (value)
            {
                case "inside":
                    position.HorizPositionAbs = AbsoluteHorizontalPosition.Inside;
                    break;
                case "outside":
                    position.HorizPositionAbs = AbsoluteHorizontalPosition.Outside;
                    break;
                case "center":
                    position.HorizPositionAbs = AbsoluteHorizontalPosition.Center;
                    break;
                case "right":
                    position.HorizPositionAbs = AbsoluteHorizontalPosition.Right;
                    break;
                default:
                    position.HorizPositionAbs = AbsoluteHorizontalPosition.Left;
                    break;
            }
        }

        /// <summary>
        /// "top" is matched explicitly, so None is used only for unlisted values.
        /// </summary>
        private void SetVerticalPosition(TablePositioning position, string value)
        {
            switch (value)
            {
                case "inside":
                    position.VertPositionAbs = AbsoluteVerticalPosition.Inside;
                    break;
                case "outside":
                    position.VertPositionAbs = AbsoluteVerticalPosition.Outside;
                    break;
                case "center":
                    position.VertPositionAbs = AbsoluteVerticalPosition.Center;
                    break;
                case "bottom":
                    position.VertPositionAbs = AbsoluteVerticalPosition.Bottom;
                    break;
                case "top":
                    position.VertPositionAbs = AbsoluteVerticalPosition.Top;
                    break;
                default:
                    position.VertPositionAbs = AbsoluteVerticalPosition.None;
                    break;
            }
        }

        /// <summary>
        /// The pattern from val and the colour from fill are applied independently, so either
        /// attribute may be missing. A fill of "auto" becomes white; any other fill goes through
        /// c_CWX.
        /// </summary>
        private void ReadTableShading(XmlReader reader, RowFormat format)
        {
            string color = reader.GetAttribute("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            string val = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (val != null)
                format.c_AWX = ParseShadingPattern(val);

            if (color != null)
            {
                if (color == "auto")
                    format.BackColor = Color.White;
                else
                    format.BackColor = c_CWX(color);
            }
        }

        /// <summary>
        /// A missing or unrecognised type leaves both IsAutoResized and c_Q1A unchanged.
        /// </summary>
        private void ReadTableLayout(XmlReader reader, RowFormat format)
        {
            string type = reader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (type == "auto")
            {
                format.IsAutoResized = true;
                format.c_Q1A = c_Q1A.B;
            }
            else if (type == "fixed")
            {
                format.IsAutoResized = false;
                format.c_Q1A = c_Q1A.A;
            }
        }

        /// <summary>
        /// The raw tblStyle val is recorded in c_TWX even when it is null or absent from c_YSX. The
        /// style is applied only when c_YSX has the id, and it is always applied to the table
        /// itself; only the recorded id follows c_GRX.
        /// </summary>
        private void c_ZWX(XmlReader reader, Table table)
        {
            string type = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (!string.IsNullOrEmpty(type) && c_YSX.ContainsKey(type))
                table.SetStyleByName(c_YSX[type]);

            if (c_GRX)
                table.PreviousXmlFormat.c_TWX = type;
            else
                table.XmlFormat.c_TWX = type;
        }

        /// <summary>
        /// Returns null for any node that is neither a Table nor a TableRow. For a row, c_ERX
        /// selects c_AYX in place of the live RowFormat.
        /// </summary>
        private RowFormat GetNodeRowFormat(INode node)
        {
            RowFormat format = null;
            Table table = null;

            if (node is Table)
            {
                table = node as Table;
                if (c_GRX)
                    format = table.PreviousXmlFormat.RowFormat;
                else
                {
                    format = table.XmlFormat.RowFormat;
                    // When key 107 is not yet set, WidthBefore is given float.MinValue as a marker that
                    // no indent was read.
                    if (!format.HasKey(107))
                        format.WidthBefore = float.MinValue;
                }
            }
            else if (node is TableRow)
            {
                table = (node as TableRow).c_APW;
                if (c_ERX)
                    format = (node as TableRow).c_AYX;
                else
                    format = (node as TableRow).RowFormat;
            }
            return format;
        }

        /// <summary>
        /// 解析表格结构
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="table"></param>
        /// <param name="inGridChange"></param>
        private void ReadTableGrid(XmlReader reader, Table table, bool inGridChange)
        {
            // Only a tblGrid or tblGridChange element is accepted here. The nested tblGridChange is entered through
            // the recursive call with inGridChange set.
            if (reader.LocalName != "tblGrid" && reader.LocalName != "tblGridChange")
                throw new XmlException("table grid");

            // The start element's name is kept so that a recursive call for tblGridChange has its
            // own loop label.
            string label = reader.LocalName;
            bool mc = false;

            // A grid change fills c_OYX, so the grid actually in force, Columns, is not disturbed.
            List<float> grids = inGridChange ? table.c_OYX : table.Columns;
            // The grid change's running sums start at 0, as Columns's do.
            if (inGridChange && grids.Count == 0)
                grids.Add(0);

            reader.Read();
            SkipToContent(reader);
            while (reader.NodeType != XmlNodeType.EndElement && reader.LocalName != label)
            {
                mc = false;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        // gridCol widths are twips and are stored as running totals: widths 2000
                        // and 3000 append 2000 and 5000 after the leading 0, so the last entry is
                        // the full grid width read by CalculatePercentCellWidth. A gridCol with a
                        // missing or empty w adds no entry.
                        case "gridCol":
                            string width = reader.GetAttribute("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            if (!string.IsNullOrEmpty(width))
                            {
                                float last = grids[grids.Count - 1];
                                grids.Add(float.Parse(width) + last);
                            }
                            break;
                        case "tblGridChange":
                            // The nested grid change is read with inGridChange true, so its
                            // columns go to c_OYX; afterwards the outer loop carries on with the
                            // reader where the nested call stopped.
                            ReadTableGrid(reader, table, true);
                            break;
                    }

                    if (!mc)
                        reader.Read();

                }
                else
                    reader.Read();

                // SkipToContent runs after every step, so each iteration starts on the next
                // content node.
                SkipToContent(reader);
            }
        }

        #region	表格节点创建方法

        /// <summary>
        /// 创建表格节点
        /// </summary>
        /// <param name="node"></param>
        private Table CreateTableNode(INode node)
        {
            // 根据父节点类型创建表格
            Table table = null;

            // Headers and footers take the table directly, and footnotes and comments take it in
            // their Body; every other parent, including a plain body node, appends it to the last
            // section of c_U7Q.
            if (node is HeaderFooter)
                table = (node as HeaderFooter).AddTable();
            else if (node is Footnote)
                table = (node as Footnote).Body.AddTable();
            else if (node is Comment)
                table = (node as Comment).Body.AddTable();
            else
                table = c_U7Q.LastSection.AddTable();

            return table;

        }

        #endregion

        #endregion

        /// <summary>
        /// Turns a hyperlink element into a hyperlink field in the paragraph. The WordField, a
        /// FieldSeparator mark, the element's runs read by ReadParagraphContent, and a FieldEnd
        /// mark are handed to c_RYX in that order.
        /// </summary>
        private void c_TUX(XmlReader reader, Paragraph paragraph)
        {
            string id = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            string anchor = reader.GetAttribute("anchor", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            // With neither an r:id nor an anchor, the method returns before reading the children,
            // so nothing is added.
            if (id == null && anchor == null)
                return;
            WordField field = new WordField(c_U7Q);
            field.FieldType = FieldType.FieldHyperlink;
            Hyperlink hyperlink = new Hyperlink(field);
            // An anchor-only link points at a bookmark, and the field is placed at once.
            if (id == null)
            {
                hyperlink.Type = HyperlinkType.Bookmark;
                hyperlink.BookmarkName = anchor;

                c_RYX(field, paragraph);
            }
            else
            {
                // 获取超级链接信息
                DictionaryEntry im = GetRelationship(id);

                // 仅处理超级链接类型的关系
                if (im.Key == null || im.Key.ToString() != "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink")
                    return;

                // The field is placed only after the relationship type check passes; a
                // relationship of another type returns before anything is added.
                c_RYX(field, paragraph);

                // For an external target, the field code is the target in double quotes with every
                // backslash doubled, so C:\docs\a.docx becomes "C:\\docs\\a.docx".
                string value = (string)im.Value;
                if (value.StartsWith("#"))
                {
                    hyperlink.Type = HyperlinkType.Bookmark;
                    // Replace strips every '#' from the target, so "#Intro" gives the bookmark
                    // name Intro.
                    hyperlink.BookmarkName = value.Replace("#", string.Empty);
                }
                else
                {
                    // 把反斜杠替换成双斜杠，确保当前文本能够被正确解析
                    field.c_P2W = "\"" + value.Replace("\\", "\\\\") + "\"";

                    // When c_NRX is set and c_LRX holds the id, c_USX is read with the same id,
                    // and a false entry sets c_CMV on the field.
                    if (c_NRX != null && c_LRX.ContainsKey(id))
                    {
                        bool isFollowed = c_USX[id];
                        if (!isFollowed)
                            field.c_CMV = true;
                    }
                }
            }

            // 添加域分隔符和域结束符
            FieldMark fieldMark = new FieldMark(c_U7Q, FieldMarkType.FieldSeparator);
            // The separator has to follow the field and come before the display runs, and the end
            // mark comes after them, so these three steps cannot be reordered.
            c_RYX(fieldMark, paragraph);

            // 解析域显示的文本及其相关属性
            ReadParagraphContent(reader, paragraph);

            FieldMark end = new FieldMark(c_U7Q, FieldMarkType.FieldEnd);
            c_RYX(end, paragraph);
        }
    }
}
