/*
 * Writes table cell and row formatting as WordprocessingML property elements through the shared
 * _writer, reading table styles from _document. Cell output covers shading (cell, then row, then
 * table format), merge markers, grid span and width. Row output covers tblPrEx and a trPr holding
 * height, header, indent, grid offset, split, alignment and revision marks. CountGridBefore feeds
 * both the row's gridBefore and each cell's span correction, and it may append to the table's grid
 * list. CalculateGridSpan stores each cell's span in c_VUY, which later cells read through
 * PreviousSibling, so its result depends on the earlier cells of the row having been handled
 * first.
 */
using System;
using System.Globalization;

using ComponentPro.Word;
namespace ComponentPro.Word
{
	using System.Xml;
    using System.Drawing;

internal partial class DocxDocumentWriter
{
        /// <summary>
        /// Writes at most one shd element, taking the first source that has anything to show. That
        /// is the cell's own back color, c_WUN color or texture, then the row format, then the
        /// table format. If none has a color or a texture other than TextureNone, nothing is
        /// written. Only the cell branch writes a color attribute.
        /// </summary>
        private void SaveCellShading(TableCell cell, RowFormat tableFormat, ComponentPro.Word.RowFormat rowFormat)
        {
            CellFormat cellFormat = cell.CellFormat;
            if ((cellFormat.BackColor != System.Drawing.Color.Empty) || (cell.c_WUN != Color.Empty)
                || (cell.c_AWX != TextureStyle.TextureNone))
            {
                this._writer.WriteStartElement("shd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // A back color whose Name is "ffffff" is written as fill "auto" instead of hex. An
                // empty back color writes no fill, so the element may hold only the pattern and,
                // in this branch, the color.
                if (cellFormat.BackColor.Name == "ffffff")
                {
                    this._writer.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
                }
                else if (cellFormat.BackColor != Color.Empty)
                {
                    this._writer.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ToHexColor(cellFormat.BackColor));
                }
                // The foreground color c_WUN follows the same rule, going into the color attribute
                // instead of fill.
                if (cell.c_WUN.Name == "ffffff")
                {
                    this._writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
                }
                else if (cell.c_WUN != Color.Empty)
                {
                    this._writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ToHexColor(cell.c_WUN));
                }

                // The pattern value is written in every branch, even when only a color caused the
                // element, so a c_AWX of TextureNone still goes through GetShadingPatternValue
                // here.
                string str = this.GetShadingPatternValue(cell.c_AWX);
                this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", str);

                this._writer.WriteEndElement();
            }
            else if ((rowFormat.BackColor != System.Drawing.Color.Empty) || (rowFormat.c_AWX != TextureStyle.TextureNone))
            {
                // This branch is reached only when the cell has no shading of its own. It uses the
                // row's back color and texture and writes no color attribute.
                this._writer.WriteStartElement("shd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                if (rowFormat.BackColor.Name == "ffffff")
                {
                    this._writer.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
                }
                else if (rowFormat.BackColor != Color.Empty)
                {
                    this._writer.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ToHexColor(rowFormat.BackColor));
                }

                string str2 = this.GetShadingPatternValue(rowFormat.c_AWX);
                this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", str2);

                this._writer.WriteEndElement();
            }
            else if ((tableFormat.BackColor != System.Drawing.Color.Empty) || (tableFormat.c_AWX != TextureStyle.TextureNone))
            {
                // This is the last fallback: the table-level format, written the same way as the
                // row branch.
                this._writer.WriteStartElement("shd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                if (tableFormat.BackColor.Name == "ffffff")
                {
                    this._writer.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
                }
                else if (tableFormat.BackColor != Color.Empty)
                {
                    this._writer.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ToHexColor(tableFormat.BackColor));
                }


                string str3 = this.GetShadingPatternValue(tableFormat.c_AWX);
                this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", str3);

                this._writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes hMerge and then vMerge for a cell. Start maps to restart and Continue to
        /// continue. A value other than None, Start or Continue still opens the element but writes
        /// no val attribute, and with both merges at None nothing is written.
        /// </summary>
        private void SaveCellMerge(CellFormat cellFormat)
        {
            if (cellFormat.HorizontalMerge != CellMerge.None)
            {
                this._writer.WriteStartElement("hMerge", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                switch (cellFormat.HorizontalMerge)
                {
                    case CellMerge.Start:
                        this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "restart");
                        break;

                    case CellMerge.Continue:
                        this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "continue");
                        break;
                }
                this._writer.WriteEndElement();
            }
            if (cellFormat.VerticalMerge != CellMerge.None)
            {
                this._writer.WriteStartElement("vMerge", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                switch (cellFormat.VerticalMerge)
                {
                    case CellMerge.Start:
                        this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "restart");
                        break;

                    case CellMerge.Continue:
                        this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "continue");
                        break;
                }
                this._writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes at most one gridSpan for the cell, reduced by the grid columns that the row's
        /// gridBefore covers beyond this cell's index. For example, with CountGridBefore returning
        /// 2, cell index 0 and GridSpan 4, skipped is 2 and the written span is 2. For cell index
        /// 3, skipped is -1, clamped to 0, and the span stays 4.
        /// </summary>
        private void SaveGridSpan(ComponentPro.Word.TableCell cell)
        {
            // CountGridBefore may append the row indent to the table's grid list, so this call can
            // change Columns before CalculateGridSpan reads them.
            var skipped = CountGridBefore(cell.OwnerRow) - cell.GetCellIndex();
            skipped = skipped < 0 ? 0 : skipped;
            if (cell.GridSpan > 1)
            {
                this._writer.WriteStartElement("gridSpan", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",
                    (cell.GridSpan - skipped).ToString());
                this._writer.WriteEndElement();
            }
            // A span is computed from widths only when the table's XmlFormat.HasContent flag is false, and
            // only where no explicit GridSpan above 1 was written (tcPr holds one gridSpan).
            if (cell.GridSpan <= 1 && cell != null && cell.OwnerRow != null && cell.OwnerRow.c_APW != null 
                && !cell.OwnerRow.c_APW.XmlFormat.HasContent)
            {
                // CalculateGridSpan also records the span in the cell's c_VUY for later siblings.
                // A result of 1 writes nothing.
                var span = CalculateGridSpan(cell);
                if (span > 1)
                {
                    this._writer.WriteStartElement("gridSpan", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    this._writer.WriteAttributeString("w", "val",
                        "http://schemas.openxmlformats.org/wordprocessingml/2006/main", (span - skipped).ToString());
                    this._writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Finds how many grid columns a cell covers by matching its width against the grid
        /// positions in Columns. A cell as wide as the table spans Count - 1 columns, one fewer
        /// than the number of positions. Otherwise the start is found by adding the c_VUY spans of
        /// all previous cells to 1. The right edge then moves forward one position at a time until
        /// the interval is at least the cell's width or the list ends, and the result is stored in
        /// c_VUY.
        /// </summary>
        private int CalculateGridSpan(ComponentPro.Word.TableCell cell)
        {
            var width = cell.Width;
            var index = cell.c_WMW();
            var table = cell.OwnerRow.c_APW;
            var tableWidth = table.Width;
            if (width == tableWidth)
            {
                // This early return leaves c_VUY unchanged.
                return table.Columns.Count - 1;
            }

            // target is the index of the right edge of the cell's first grid column. Each earlier
            // sibling shifts it by its stored span.
            var target = 1;
            var previous = cell.PreviousSibling as ComponentPro.Word.TableCell;
            while (previous != null)
            {
                target += previous.c_VUY;
                previous = previous.PreviousSibling as TableCell;
            }

            // Width is converted to twentieths of a point to match the grid positions. For
            // example, with grid 0, 1440, 2880, 4320 and a first cell of 144pt, 2880 is tested
            // against the first interval 0..1440. The loop then moves the right edge to 2880 and
            // stops with span 2.
            var currentWidth = width * 20f;
            var leftValue = 0f;
            // A cell that starts past the last position cannot be matched and counts as one
            // column, with c_VUY left as it was.
            if (target >= table.Columns.Count)
            {
                return 1;
            }
            var rightValue = table.Columns[target];
            // The left edge is the position just before target when c_WMW() is positive, and
            // otherwise the first position.
            if (index > 0)
            {
                leftValue = table.Columns[target - 1];
            }else
            {
                leftValue = table.Columns[0];
            }

            // Both sides are rounded to two decimals, so a width that fits except for float error
            // still counts as one column.
            if (Math.Round(currentWidth, 2) <= Math.Round((rightValue - leftValue), 2))
            {
                cell.c_VUY = 1;
                return 1;
            }
            var nextTableIndex = target + 1;
            var gridSpan = 1;
            var count = table.Columns.Count;
            
            // Each pass takes in the next grid column. The loop stops at the last position, so the
            // span never reaches past the grid even when the cell is wider than what remains.
            while (currentWidth > (rightValue - leftValue))
            {
                if (nextTableIndex == count)
                {
                    break;
                }
                rightValue = table.Columns[nextTableIndex];
                gridSpan++;
                nextTableIndex++;
            }

            cell.c_VUY = gridSpan;
            return gridSpan;
        }

        /// <summary>
        /// Writes tcW with one of three width kinds. c_SNY chooses whether c_PVX or CellFormat
        /// supplies the c_GWX flag. For dxa it also chooses whether c_PVX.c_Q8U or the cell's Width
        /// is used. If no branch applies, tcW is still written, with no attributes.
        /// </summary>
        private void SaveCellWidth(ComponentPro.Word.TableCell cell)
        {
            CellFormat cellFormat = null;
            if (this.c_SNY)
            {
                cellFormat = cell.c_PVX;
            }
            else
            {
                cellFormat = cell.CellFormat;
            }
            this._writer.WriteStartElement("tcW", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // c_GWX gives an auto width with w=0 and takes priority over the percent and fixed
            // widths.
            if (cellFormat.c_GWX)
            {
                
                this._writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
                this._writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
            }
            else if (cell.c_JWX != 100.0)
            {
                // Any c_JWX other than 100 is written as pct, in fiftieths of a percent as
                // WordprocessingML uses, after going through c_EQC. For example, 40 gives 2000.
                this._writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "pct");
                this._writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",this.c_EQC(cell.c_JWX * 50));
            }
            else if (cell.Width != 0.0)
            {
                // Fixed widths are points times 20, rounded to whole twentieths, so 72pt becomes
                // 1440.
                this._writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
                int num;
                if (this.c_SNY)
                {
                    num = ((int) Math.Round((double) (cell.c_PVX.c_Q8U*20)));
                
                }
                else
                {
                    num = ((int) Math.Round((double) (cell.Width*20)));
                    
                }
                this._writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", num.ToString());
            }
            this._writer.WriteEndElement();
        }

        /// <summary>
        /// Writes an optional tblPrEx holding the row's own table-level properties, then trPr.
        /// Inside trPr the order is cnfStyle, trHeight, tblHeader, copied character property nodes,
        /// wBefore, gridBefore, cantSplit, bidiVisual and jc, then the insertion and deletion
        /// marks.
        /// </summary>
        private void SaveRowProperties(TableRow row)
        {
            // tblPrEx is written when the row's table sits directly in another table or row, or
            // when the row's c_SCX is set.
            if (((row.c_APW.Owner != null) && ((row.c_APW.Owner.NodeType == NodeType.Table) || (row.c_APW.Owner.NodeType == NodeType.TableRow))) || row.c_SCX)
            {
                this._writer.WriteStartElement("tblPrEx", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                this.SaveTableLevelProperties(row.RowFormat, null);
                this._writer.WriteEndElement();
            }
            this._writer.WriteStartElement("trPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.SaveCnfStyle(row);
            if (row.Height != 0.0)
            {
                this._writer.WriteStartElement("trHeight", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // Height is written as its absolute value times 20 through c_EQC, so a height of
                // -18 still gives 360. A HeightType other than AtLeast or Exactly writes no hRule.
                this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", this.c_EQC(((float) Math.Abs(row.Height)) * 20f));
             
                switch (row.HeightType)
                {
                    case TableRowHeightType.AtLeast:
                        this._writer.WriteAttributeString("hRule", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "atLeast");
                        break;

                    case TableRowHeightType.Exactly:
                        this._writer.WriteAttributeString("hRule", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "exact");
                        break;
                }
                this._writer.WriteEndElement();
            }
            // The header flag comes either from the row itself or from c_YUY on the row's
            // TableProperties.
            if (row.IsHeader || ((row.RowFormat.TableProperties != null) && row.RowFormat.TableProperties.c_YUY))
            {
                this._writer.WriteStartElement("tblHeader", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                this._writer.WriteEndElement();
            }
            for (int i = 0; i < row.RowFormat.DirectCharacterProps.Count; i++)
            {
                // c_OTX turns each stored direct character property into an XmlReader, which is
                // copied node for node. Passing false to WriteNode leaves default attributes out.
                XmlReader reader = this.c_OTX(row.RowFormat.DirectCharacterProps[i]);
                this._writer.WriteNode(reader, false);
            }
            // The row indent in twentieths is compared with the first grid position. For example,
            // a 36pt indent (720) over a grid starting at 0 writes wBefore 720 dxa, and an indent
            // equal to Columns[0] writes nothing. Invariant culture keeps the decimal separator
            // fixed.
            var leftIndent = row.RowFormat.LeftIndent * 20;
            if (row.c_APW.Columns.Count > 0)
            {
                var offset = leftIndent - row.c_APW.Columns[0];
                if (offset != 0)
                {
                    this._writer.WriteStartElement("wBefore", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    this._writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
                    this._writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", offset.ToString(CultureInfo.InvariantCulture));
                    this._writer.WriteEndElement();
                }
            }
            // CountGridBefore may append the indent to Columns, which also changes what later
            // SaveGridSpan calls see for this table.
            var gridBefore =CountGridBefore(row);
            if (gridBefore > 0)
            {
                this._writer.WriteStartElement("gridBefore", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                this._writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", gridBefore.ToString());
                this._writer.WriteEndElement();
            }


            // cantSplit is written only when property 106 has been set and the row may not break
            // across pages. When the property is unset, nothing is written.
            if (row.RowFormat.IsSet(106) && !row.RowFormat.IsBreakAcrossPages)
            {
                this._writer.WriteStartElement("cantSplit", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                this._writer.WriteEndElement();
            }
            // Alignment is written only when property 105 is set. In a bidi row, bidiVisual comes
            // before jc and the sides swap: Right writes left, and any value other than Right or
            // Center writes right.
            if (row.RowFormat.IsSet(105))
            {
                if (row.RowFormat.Bidi)
                {
                    this._writer.WriteStartElement("bidiVisual", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    this._writer.WriteEndElement();	

                    this._writer.WriteStartElement("jc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    switch (row.RowFormat.HorizontalAlignment)
                    {
                        case ComponentPro.Word.RowAlignment.Right:
                            this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
                            break;

                        case ComponentPro.Word.RowAlignment.Center:
                            this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
                            break;

                        default:
                            this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "right");
                            break;
                    }
                    this._writer.WriteEndElement();
                }
                else
                {

                    this._writer.WriteStartElement("jc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    switch (row.RowFormat.HorizontalAlignment)
                    {
                        case ComponentPro.Word.RowAlignment.Right:
                            this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "right");
                            break;

                        case ComponentPro.Word.RowAlignment.Center:
                            this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
                            break;

                        default:
                            this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
                            break;
                    }
                    this._writer.WriteEndElement();
                }
            }
            // startRevision opens the ins/del element. The WriteEndElement that follows closes it, so each
            // call must stay paired with one.
            if (row.c_P3W)
            {
                this.startRevision("ins");
                this._writer.WriteEndElement();
            }
            if (row.c_O3W)
            {
                this.startRevision("del");
                this._writer.WriteEndElement();
            }
            // Closes trPr.
            this._writer.WriteEndElement();
        }
        /// <summary>
        /// Writes cnfStyle for a row when the table's named style has conditional formats, checking
        /// only the keys present in the style. Only the first-row, last-row and horizontal band
        /// flags can become 1, and the other eight stay 0. The twelve-character val joins the flags
        /// in a fixed order, and when all are 0 nothing is written. In a five-row table with all
        /// four keys and all apply flags on, row 1 gets oddHBand, giving val 000000100000.
        /// </summary>
        private void SaveCnfStyle(TableRow row)
        {
            IStyle style = this._document.Styles.FindByName(row.c_APW.StyleName);
            // If no style is found under the table's StyleName, or the style has no conditional
            // formats, nothing is written.
            if (style != null && ((c_A1A)style).ConditionalStyles.Count > 0)
            {
                var rowIndex = row.GetRowIndex();
                var table = row.c_APW;
                string fRow = "0"; //None = 0
                string lRow = "0"; //None = 0
                string fColumn = "0"; //None = 0
                string lColumn = "0"; //None = 0
                string vBand = "0"; //None = 0
                string evenVBand = "0"; //None = 0
                string hBand = "0"; //None = 0
                string evenHBand = "0"; //None = 0
                string fRowFColumn = "0"; //None = 0
                string fRowLColumn = "0"; //None = 0
                string lRowFColumn = "0"; //None = 0
                string lRowLColumn = "0"; //None = 0
                foreach (var item in ((c_A1A)style).ConditionalStyles.Keys)
                {
                    switch (item)
                    {
                        case TableStyleOverrideType.A: //FirstRow
                            if (rowIndex == 0 && table.ApplyFirstRowFormat) fRow = "1";
                            break;
                        case TableStyleOverrideType.B: //LastRow
                            // Row 0 never counts as last, so a one-row table gets only the
                            // first-row flag.
                            if (rowIndex != 0 && rowIndex == table.Rows.Count - 1 && table.ApplyLastRowFormat) lRow = "1";
                            break;
                        case TableStyleOverrideType.C: //OddHBand
                            // Banding skips the last row. Odd rows take oddHBand, and even rows
                            // other than row 0 take evenHBand.
                            if (rowIndex != table.Rows.Count - 1 && rowIndex % 2 == 1 && table.ApplyHorizontalBandingFormat) hBand = "1";
                            break;
                        case TableStyleOverrideType.D: //EvenHBand
                            if (rowIndex != 0 && rowIndex != table.Rows.Count - 1 && rowIndex % 2 == 0 && table.ApplyHorizontalBandingFormat) evenHBand = "1";
                            break;
                    }
                }
                var dotstr = fRow + lRow + fColumn + lColumn + vBand + evenVBand + hBand + evenHBand + lRowFColumn + fRowFColumn + lRowLColumn + fRowLColumn;
                if (dotstr != "000000000000")
                {
                    this._writer.WriteStartElement("cnfStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", dotstr);               
                    this._writer.WriteAttributeString("w", "firstRow", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", fRow);
                    this._writer.WriteAttributeString("w", "lastRow", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lRow);
                    this._writer.WriteAttributeString("w", "firstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", fColumn);
                    this._writer.WriteAttributeString("w", "lastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lColumn);
                    this._writer.WriteAttributeString("w", "oddVBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", vBand);
                    this._writer.WriteAttributeString("w", "evenVBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", evenVBand);
                    this._writer.WriteAttributeString("w", "oddHBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", hBand);
                    this._writer.WriteAttributeString("w", "evenHBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", evenHBand);
                    this._writer.WriteAttributeString("w", "firstRowFirstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", fRowFColumn);
                    this._writer.WriteAttributeString("w", "firstRowLastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", fRowLColumn);
                    this._writer.WriteAttributeString("w", "lastRowFirstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lRowFColumn);
                    this._writer.WriteAttributeString("w", "lastRowLastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lRowLColumn);
                    this._writer.WriteEndElement();
                }
            }
        }
        /// <summary>
        /// Writes cnfStyle for a cell from the column, vertical band and corner formats in the
        /// table style, using the cell's index in its row and the row's index in the table.
        /// Row-only flags stay 0 here. If any flag is 1 the element is written, and otherwise c_YLY
        /// is set instead. For the first cell of row 0, with keys E and K and the first-row and
        /// first-column formats on, val is 001000000100.
        /// </summary>
        private void SaveCnfStyle(TableCell cell)
        {
            IStyle style = this._document.Styles.FindByName(cell.OwnerRow.c_APW.StyleName);
            if (style != null && ((c_A1A)style).ConditionalStyles.Count > 0)
            {
                var cellIndex = cell.GetCellIndex();
                var rowIndex = cell.OwnerRow.GetRowIndex();
                var table = cell.OwnerRow.c_APW;
                string fRow = "0"; //None = 0
                string lRow = "0"; //None = 0
                string fColumn = "0"; //None = 0
                string lColumn = "0"; //None = 0
                string vBand = "0"; //None = 0
                string evenVBand = "0"; //None = 0
                string hBand = "0"; //None = 0
                string evenHBand = "0"; //None = 0
                string fRowFColumn = "0"; //None = 0
                string fRowLColumn = "0"; //None = 0
                string lRowFColumn = "0"; //None = 0
                string lRowLColumn = "0"; //None = 0
                foreach (var item in ((c_A1A)style).ConditionalStyles.Keys)
                {
                    switch (item)
                    {

                        case TableStyleOverrideType.E://FirstCol
                            if (cellIndex == 0 && table.ApplyFirstColumnFormat) fColumn = "1";
                            break;
                        case TableStyleOverrideType.F://LastCol
                            // Cell 0 never counts as last, so a single-cell row gets only
                            // first-column formats. The corner checks below follow the same rule.
                            if (cellIndex != 0 && cellIndex == cell.OwnerRow.Cells.Count - 1  
                                    && table.ApplyLastColumnFormat)
                                lColumn = "1";  
                            break;
                        case TableStyleOverrideType.G://OddVband
                            // Vertical bands skip the last cell. Odd indexes take oddVBand, and
                            // even indexes other than 0 take evenVBand.
                            if (cellIndex != cell.OwnerRow.Cells.Count - 1 
                                && cellIndex % 2 == 1
                                && table.ApplyVerticalBandingFormat)
                                vBand = "1";
                            break;
                        case TableStyleOverrideType.H://EvenVband
                            if (cellIndex != 0 && cellIndex != cell.OwnerRow.Cells.Count - 1   
                                && cellIndex % 2 == 0
                                && table.ApplyVerticalBandingFormat)
                                evenVBand = "1";
                            break;
                        case TableStyleOverrideType.J://FirstRow_LastCol
                            if (rowIndex == 0 && cellIndex != 0 && cellIndex == cell.OwnerRow.Cells.Count - 1 
                                    && table.ApplyFirstRowFormat  && table.ApplyLastColumnFormat)
                                fRowLColumn = "1";
                            break;
                        case TableStyleOverrideType.K://FirstRow_FirstCol
                            if (rowIndex == 0 && cellIndex == 0
                                    && table.ApplyFirstRowFormat  && table.ApplyFirstColumnFormat)
                                fRowFColumn = "1";
                            break;
                        case TableStyleOverrideType.M://LastRow_LastCol
                            if (rowIndex != 0 && rowIndex == table.Rows.Count - 1 
                                && cellIndex != 0 && cellIndex == cell.OwnerRow.Cells.Count - 1
                                && table.ApplyLastRowFormat && table.ApplyLastColumnFormat)
                                lRowLColumn = "1";
                            break;

                        case TableStyleOverrideType.L://LastRow_FirstCol
                            if (rowIndex != 0 && rowIndex == table.Rows.Count - 1 && cellIndex == 0   
                                && table.ApplyLastRowFormat  && table.ApplyFirstColumnFormat)
                                lRowFColumn = "1";
                            break;
                    }
                }
                // In val the corner flags follow the order firstRowLastColumn,
                // firstRowFirstColumn, lastRowLastColumn, lastRowFirstColumn. The named attributes
                // below carry each flag separately.
                var dotstr = fRow + lRow + fColumn + lColumn + vBand + evenVBand + hBand + evenHBand + fRowLColumn + fRowFColumn + lRowLColumn + lRowFColumn;
                if (dotstr != "000000000000")
                {
                    this._writer.WriteStartElement("cnfStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",dotstr);
                    this._writer.WriteAttributeString("w", "firstRow", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", fRow);
                    this._writer.WriteAttributeString("w", "lastRow", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lRow);
                    this._writer.WriteAttributeString("w", "firstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", fColumn);
                    this._writer.WriteAttributeString("w", "lastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lColumn);
                    this._writer.WriteAttributeString("w", "oddVBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", vBand);
                    this._writer.WriteAttributeString("w", "evenVBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", evenVBand);
                    this._writer.WriteAttributeString("w", "oddHBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", hBand);
                    this._writer.WriteAttributeString("w", "evenHBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", evenHBand);
                    this._writer.WriteAttributeString("w", "firstRowFirstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", fRowFColumn);
                    this._writer.WriteAttributeString("w", "firstRowLastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", fRowLColumn);
                    this._writer.WriteAttributeString("w", "lastRowFirstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lRowFColumn);
                    this._writer.WriteAttributeString("w", "lastRowLastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lRowLColumn);
                    this._writer.WriteEndElement();
                }
                else
                {
                    // c_YLY is set only when a style with conditional formats exists but none of
                    // them applies to this cell. The earlier exits leave it unchanged.
                    this.c_YLY = true;
                }
            }
        }

        /// <summary>
        /// Writes a paragraph-level cnfStyle inside a table cell, limited to row flags. It is
        /// emitted only when HasColumnConditionalFormat finds a column-based or corner format that applies, and when it
        /// is emitted it is written even if every flag is zero. The paragraph's owner must be a
        /// TableCell.
        /// </summary>
        private void SaveCnfStyle(Paragraph paragraph)
        {
            var cell = paragraph.OwnerBody as TableCell;
            IStyle style = this._document.Styles.FindByName(cell.OwnerRow.c_APW.StyleName);
            if (style != null && ((c_A1A)style).ConditionalStyles.Count > 0)
            {
                var cellIndex = cell.GetCellIndex();
                var rowIndex = cell.OwnerRow.GetRowIndex();
                var table = cell.OwnerRow.c_APW;
                // The check uses only the row index and the table flags, not the cell's position,
                // so every paragraph in the row gets the same decision.
                if (HasColumnConditionalFormat(style, rowIndex, table))
                {
                    string fRow = "0"; //None = 0
                    string lRow = "0"; //None = 0
                    string fColumn = "0"; //None = 0
                    string lColumn = "0"; //None = 0
                    string vBand = "0"; //None = 0
                    string evenVBand = "0"; //None = 0
                    string hBand = "0"; //None = 0
                    string evenHBand = "0"; //None = 0
                    string fRowFColumn = "0"; //None = 0
                    string fRowLColumn = "0"; //None = 0
                    string lRowFColumn = "0"; //None = 0
                    string lRowLColumn = "0"; //None = 0
                    foreach (var item in ((c_A1A)style).ConditionalStyles.Keys)
                    {
                        switch (item)
                        {
                            case TableStyleOverrideType.A: //FirstRow
                                if (rowIndex == 0 && table.ApplyFirstRowFormat) fRow = "1";
                                break;
                            case TableStyleOverrideType.B: //LastRow
                                if (rowIndex != 0 && rowIndex == table.Rows.Count - 1 && table.ApplyLastRowFormat) lRow = "1";
                                break;
                            case TableStyleOverrideType.C: //OddHBand
                                if (rowIndex != table.Rows.Count - 1 && rowIndex % 2 == 1 && table.ApplyHorizontalBandingFormat) hBand = "1";
                                break;
                            case TableStyleOverrideType.D: //EvenHBand
                                if (rowIndex != 0 && rowIndex != table.Rows.Count - 1 && rowIndex % 2 == 0 && table.ApplyHorizontalBandingFormat) evenHBand = "1";
                                break;
 
                        }
                    }
                        this._writer.WriteStartElement("cnfStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        // val joins the flags in the same order as the row overload.
                        this._writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", fRow + lRow + fColumn + lColumn + vBand + evenVBand + hBand + evenHBand + lRowFColumn + fRowFColumn + lRowLColumn + fRowLColumn);
                        this._writer.WriteAttributeString("w", "firstRow", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", fRow);
                        this._writer.WriteAttributeString("w", "lastRow", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lRow);
                        this._writer.WriteAttributeString("w", "firstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", fColumn);
                        this._writer.WriteAttributeString("w", "lastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lColumn);
                        this._writer.WriteAttributeString("w", "oddVBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", vBand);
                        this._writer.WriteAttributeString("w", "evenVBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", evenVBand);
                        this._writer.WriteAttributeString("w", "oddHBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", hBand);
                        this._writer.WriteAttributeString("w", "evenHBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", evenHBand);
                        this._writer.WriteAttributeString("w", "firstRowFirstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", fRowFColumn);
                        this._writer.WriteAttributeString("w", "firstRowLastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", fRowLColumn);
                        this._writer.WriteAttributeString("w", "lastRowFirstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lRowFColumn);
                        this._writer.WriteAttributeString("w", "lastRowLastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", lRowLColumn);
                        this._writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Reports whether any column-based or corner format in the style can apply to the given
        /// row. The four column and band keys count whenever their apply flag is on, whatever the
        /// row. The first-row-first-column corner counts only in row 0, and the
        /// last-row-first-column corner only in the last row of a table with more than one row.
        /// Keys J and M are not checked.
        /// </summary>
        private bool HasColumnConditionalFormat(IStyle style, int rowIndex, ComponentPro.Word.Table table)
        {
            if (((c_A1A)style).ConditionalStyles.ContainsKey(TableStyleOverrideType.E) && table.ApplyFirstColumnFormat) return true;
            if (((c_A1A)style).ConditionalStyles.ContainsKey(TableStyleOverrideType.F) && table.ApplyLastColumnFormat) return true;
            if (((c_A1A)style).ConditionalStyles.ContainsKey(TableStyleOverrideType.G) && table.ApplyVerticalBandingFormat) return true;
            if (((c_A1A)style).ConditionalStyles.ContainsKey(TableStyleOverrideType.H) && table.ApplyVerticalBandingFormat) return true;
            if (rowIndex == 0 && ((c_A1A)style).ConditionalStyles.ContainsKey(TableStyleOverrideType.K) && table.ApplyFirstRowFormat && table.ApplyFirstColumnFormat) return true;
            if (rowIndex != 0  && rowIndex == table.Rows.Count - 1 && ((c_A1A)style).ConditionalStyles.ContainsKey(TableStyleOverrideType.L)
             && table.ApplyLastRowFormat && table.ApplyFirstColumnFormat) return true;
            return false;

        }

        /// <summary>
        /// Counts how many grid columns lie before the row's left indent. The indent is converted
        /// to twentieths of a point (x20) so it can be compared with the grid column positions. For
        /// example, with grid positions 0, 1440, 2880 and a 36pt indent (720), the loop stops at
        /// i=1 with result 0. With a 72pt indent (1440), it stops at i=2 with result 1.
        /// </summary>
        private int CountGridBefore(TableRow row)
        {
            var target = 0f;
            var result = 0;
            // currentValue keeps the last left edge examined, so the check after the loop can tell
            // whether the indent landed exactly on a grid position.
            float targetValue = 0f, currentValue = 0f;
            var list = row.c_APW.Columns;
            var ds = row.RowFormat.LeftIndent*20;
            for (var i = 1; i < list.Count; i++)
            {
                targetValue = list[i];
                currentValue = list[i - 1];
                // The widths of the grid columns are added up one at a time. The loop stops once
                // the sum passes the indent, or once the left edge of a column falls exactly on
                // the indent.
                target += (targetValue - currentValue);
                if (target > ds || currentValue == ds)
                {
                    break;
                }
                // A column is counted only once the running sum still lies within the indent, so a
                // column whose left edge equals the indent is not counted.
                result++;
            }
            // When the indent lies beyond every grid column, the indent's position is appended to
            // the table's grid list, so this call changes Columns. The appended value is one more
            // skipped column; where the grid had a column, later calls count it in the loop and
            // append nothing. An empty or one-entry list never enters the loop, so any positive
            // indent takes this path.
            if (target < ds && currentValue != ds)
            {
                list.Add(ds);
                result++;
            }
            return result;
        }
}
}
