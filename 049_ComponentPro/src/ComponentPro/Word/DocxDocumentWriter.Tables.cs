// Written from their callers (the table writer of the Word 2010 writer DocxDocumentWriter, its readable part save(Table),
// saveTableRow and setCellFormat, and its obfuscated row writer SaveRowProperties): the table properties, grid, borders,
// margins, a cell's conditional format, width, span, merge and shading, and the revision marks, which no part of
// DocxDocumentWriter holds. Their order and choices follow 048's twin writer c_VXA (tblPr from the first row's format or, where
// c_LUX.c_CWX selects it, the table's; the kept tblPr elements; tblW).
using System;
using System.Drawing;
using System.Globalization;

namespace ComponentPro.Word
{
    internal partial class DocxDocumentWriter
    {
        /// <summary>
        /// The table's properties (w:tblPr) from the row format the caller chose: the format's properties with the
        /// table's width (SaveTableLevelProperties), then the tblPr elements a reader kept.
        /// </summary>
        private void saveTableDefinition(RowFormat rowFormat, Table table)
        {
            _writer.WriteStartElement("tblPr", WordprocessingNamespace);
            SaveTableLevelProperties(rowFormat, table);
            for (int i = 0; i < table.c_LUX.c_TVY.Count; i++)
            {
                table.c_LUX.c_TVY[i].WriteTo(_writer);
            }
            _writer.WriteEndElement();
        }

        /// <summary>
        /// The table's width (w:tblW): auto when the table and its format resize automatically, a percentage (in
        /// fiftieths) when the format gives one, else twips: the grid's extent, or the preferred width in twips,
        /// or the table's width.
        /// </summary>
        private void saveTableWidth(Table table)
        {
            _writer.WriteStartElement("tblW", WordprocessingNamespace);
            if (table.TableFormat.IsAutoResized && table.c_LUX.c_WYE.IsAutoResized)
            {
                _writer.WriteAttributeString("w", WordprocessingNamespace, "0");
                _writer.WriteAttributeString("type", WordprocessingNamespace, "auto");
            }
            else if (table.TableFormat.c_TVX != 100 && table.TableFormat.c_TVX > 0)
            {
                _writer.WriteAttributeString("w", WordprocessingNamespace, c_EQC(table.TableFormat.c_TVX * 50));
                _writer.WriteAttributeString("type", WordprocessingNamespace, "pct");
            }
            else
            {
                int width;
                if (table.Columns.Count > 1)
                {
                    width = (table.c_BWY.c_EQH != 0 && !table.TableFormat.IsAutoResized)
                        ? table.c_BWY.c_EQH
                        : (int)Math.Round(table.Columns[table.Columns.Count - 1] - table.Columns[0]);
                }
                else
                {
                    width = (int)Math.Round(table.Width * 20);
                }
                _writer.WriteAttributeString("w", WordprocessingNamespace, width.ToString(CultureInfo.InvariantCulture));
                _writer.WriteAttributeString("type", WordprocessingNamespace, "dxa");
            }
            _writer.WriteEndElement();
        }

        /// <summary>
        /// The table's grid (w:tblGrid): a column for each gap between the grid positions (Columns, in twips).
        /// </summary>
        private void saveTableProperties(Table table)
        {
            _writer.WriteStartElement("tblGrid", WordprocessingNamespace);
            for (int i = 1; i < table.Columns.Count; i++)
            {
                _writer.WriteStartElement("gridCol", WordprocessingNamespace);
                _writer.WriteAttributeString("w", WordprocessingNamespace, ((int)Math.Round(table.Columns[i] - table.Columns[i - 1])).ToString(CultureInfo.InvariantCulture));
                _writer.WriteEndElement();
            }
            _writer.WriteEndElement();
        }

        /// <summary>
        /// A table's or a row's table-level properties (inside w:tblPr, or a row's w:tblPrEx when table is null):
        /// for a table its style, right-to-left and width, then the alignment, cell spacing, indent, borders, shading,
        /// cell margins and, for a table, which of its style's conditional formats apply (tblLook).
        /// </summary>
        private void SaveTableLevelProperties(RowFormat format, Table table)
        {
            if (table != null && !string.IsNullOrEmpty(table.StyleName))
            {
                WriteValue("tblStyle", styleIdOf(table.StyleName));
            }
            if (table != null)
            {
                WriteToggle("bidiVisual", format.Bidi);
                saveTableWidth(table);
            }
            switch (format.HorizontalAlignment)
            {
                case RowAlignment.Center:
                    WriteValue("jc", "center");
                    break;
                case RowAlignment.Right:
                    WriteValue("jc", "right");
                    break;
            }
            if (format.CellSpacing > 0)
            {
                _writer.WriteStartElement("tblCellSpacing", WordprocessingNamespace);
                _writer.WriteAttributeString("w", WordprocessingNamespace, c_EQC(format.CellSpacing * 20f));
                _writer.WriteAttributeString("type", WordprocessingNamespace, "dxa");
                _writer.WriteEndElement();
            }
            if (format.LeftIndent != 0)
            {
                _writer.WriteStartElement("tblInd", WordprocessingNamespace);
                _writer.WriteAttributeString("w", WordprocessingNamespace, c_EQC(format.LeftIndent * 20f));
                _writer.WriteAttributeString("type", WordprocessingNamespace, "dxa");
                _writer.WriteEndElement();
            }
            _writer.WriteStartElement("tblBorders", WordprocessingNamespace);
            setBorders(format.Borders, 8);
            _writer.WriteEndElement();
            if (format.BackColor != Color.Empty || format.c_AWX != TextureStyle.TextureNone)
            {
                _writer.WriteStartElement("shd", WordprocessingNamespace);
                _writer.WriteAttributeString("val", WordprocessingNamespace, GetShadingPatternValue(format.c_AWX));
                _writer.WriteAttributeString("color", WordprocessingNamespace, "auto");
                _writer.WriteAttributeString("fill", WordprocessingNamespace, format.BackColor == Color.Empty ? "auto" : ToHexColor(format.BackColor));
                _writer.WriteEndElement();
            }
            _writer.WriteStartElement("tblCellMar", WordprocessingNamespace);
            setTablePaddings(format.Paddings);
            _writer.WriteEndElement();
            if (table != null)
            {
                int look = (table.ApplyFirstRowFormat ? 0x20 : 0) | (table.ApplyLastRowFormat ? 0x40 : 0) | (table.ApplyFirstColumnFormat ? 0x80 : 0)
                    | (table.ApplyLastColumnFormat ? 0x100 : 0) | (table.ApplyHorizontalBandingFormat ? 0 : 0x200) | (table.ApplyVerticalBandingFormat ? 0 : 0x400);
                _writer.WriteStartElement("tblLook", WordprocessingNamespace);
                _writer.WriteAttributeString("val", WordprocessingNamespace, look.ToString("X4", CultureInfo.InvariantCulture));
                _writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The borders of a set (top, left, bottom, right, the inside horizontal and vertical ones) that have a line
        /// or were set to none on purpose: line style, width (the width factor per point: 8, the markup's eighths),
        /// distance from the text, colour and shadow.
        /// </summary>
        private void setBorders(BorderCollection borders, int widthFactor)
        {
            if (borders == null)
            {
                return;
            }
            setBorder("top", borders.Top, widthFactor);
            setBorder("left", borders.Left, widthFactor);
            setBorder("bottom", borders.Bottom, widthFactor);
            setBorder("right", borders.Right, widthFactor);
            setBorder("insideH", borders.Horizontal, widthFactor);
            setBorder("insideV", borders.Vertical, widthFactor);
        }

        private void setBorder(string name, Border border, int widthFactor)
        {
            if (border == null || (border.BorderType == BorderStyle.None && !border.HasNoneStyle))
            {
                return;
            }
            _writer.WriteStartElement(name, WordprocessingNamespace);
            _writer.WriteAttributeString("val", WordprocessingNamespace, c_NPQ(border.BorderType));
            _writer.WriteAttributeString("sz", WordprocessingNamespace, ((int)Math.Round(border.LineWidth * widthFactor)).ToString(CultureInfo.InvariantCulture));
            _writer.WriteAttributeString("space", WordprocessingNamespace, ((int)Math.Round(border.Space)).ToString(CultureInfo.InvariantCulture));
            _writer.WriteAttributeString("color", WordprocessingNamespace, border.Color == Color.Empty ? "auto" : ToHexColor(border.Color));
            if (border.Shadow)
            {
                _writer.WriteAttributeString("shadow", WordprocessingNamespace, "1");
            }
            _writer.WriteEndElement();
        }

        /// <summary>
        /// The margins a format sets (top, left, bottom, right), in twips.
        /// </summary>
        private void setTablePaddings(Paddings paddings)
        {
            if (paddings == null)
            {
                return;
            }
            setPadding("top", paddings.Top, paddings.HasKey(Paddings.TopKey));
            setPadding("left", paddings.Left, paddings.HasKey(Paddings.LeftKey));
            setPadding("bottom", paddings.Bottom, paddings.HasKey(Paddings.BottomKey));
            setPadding("right", paddings.Right, paddings.HasKey(Paddings.RightKey));
        }

        private void setPadding(string name, float value, bool isSet)
        {
            if (!isSet || value < 0)
            {
                return;
            }
            _writer.WriteStartElement(name, WordprocessingNamespace);
            _writer.WriteAttributeString("w", WordprocessingNamespace, c_EQC(value * 20));
            _writer.WriteAttributeString("type", WordprocessingNamespace, "dxa");
            _writer.WriteEndElement();
        }

        /// <summary>
        /// The first of a cell's properties, which its place in its table and row gives: the table style's conditional
        /// format that applies (cnfStyle), the width, the grid span and the merges. (Its shading, the cell's, else its
        /// row's, else its table's, SaveCellShading, follows the borders.)
        /// </summary>
        private void setConditionalFormat(TableCell cell, RowFormat tableFormat, RowFormat rowFormat)
        {
            SaveCnfStyle(cell);
            SaveCellWidth(cell);
            SaveGridSpan(cell);
            SaveCellMerge(cell.CellFormat);
        }

        /// <summary>
        /// Opens a revision element (w:ins, w:del, a property change) with the next revision id and the document's
        /// author; the caller closes it.
        /// </summary>
        private void startRevision(string elementName)
        {
            _writer.WriteStartElement(elementName, WordprocessingNamespace);
            _writer.WriteAttributeString("id", WordprocessingNamespace, (c_NNY++).ToString(CultureInfo.InvariantCulture));
            string author = _document.BuiltinDocumentProperties != null ? _document.BuiltinDocumentProperties.Author : null;
            _writer.WriteAttributeString("author", WordprocessingNamespace, author ?? string.Empty);
        }

        // An inserted cell (its mark's format is an insertion).
        private void saveCellInsertRevision(TableCell cell)
        {
            if (cell.c_FLW != null && cell.c_FLW.c_P3W)
            {
                startRevision("cellIns");
                _writer.WriteEndElement();
            }
        }

        // A deleted cell.
        private void saveCellDeleteRevision(TableCell cell)
        {
            if (cell.c_FLW != null && cell.c_FLW.c_O3W)
            {
                startRevision("cellDel");
                _writer.WriteEndElement();
            }
        }

        // A cell moved away: the model keeps no such mark for a cell (no reader sets one), so none is written.
        private void saveCellMoveFromRevision(TableCell cell)
        {
        }

        // A change of the cell's properties is written from the cell's previous format (tcPrChange, in
        // setCellFormat); the format itself carries no further change mark.
        private void savePropertyChangeRevision(CellFormat format)
        {
        }
    }
}
