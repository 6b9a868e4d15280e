/*
 * Serializes a document's tables and paragraphs into WordprocessingML through the shared
 * m_docXmlWriter. WriteTableProperties builds a table's tblPr element from a RowFormat by calling
 * the smaller writers in a fixed order, and re-enters itself to emit old properties inside
 * revision-change elements. WriteTableGrid turns cumulative column positions into per-column
 * widths. WriteParagraph opens w:p, writes its pPr, then hands each item to WriteParagraphItem,
 * which dispatches on NodeType and may first emit a watermark. Lengths are multiplied by 20 to get
 * the dxa (twentieths of a point) units the format uses, and instance fields carry state across
 * calls: revision guards, pending range-end markup and watermark flags.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Word;
using ComponentPro.Imaging;
using ComponentPro.Gif;
using System.Xml.Serialization;
using System.Drawing;
using System.Xml.Schema;
using ComponentPro.Shapes;
using ComponentPro.DocCommon;
using ComponentPro.DocCommon.Utility;


namespace ComponentPro.Word
{
    /// <summary>
    /// Wordprocessingml(docx) writer.
    /// </summary>
    internal partial class WordWriter
    {

        #region "Writing Document Model Tables"

        /// <summary>
        /// Writes table-level properties for rowFormat. When table is non-null the output is
        /// wrapped in a tblPr element and also gets style, look, floating position, width and
        /// bidi/justification; when table is null, as in the recursive revision calls below, only
        /// the shared properties are written straight into whatever element is already open. The
        /// sequence of the calls fixes the order of the child elements in the output.
        /// </summary>
        private void WriteTableProperties(RowFormat rowFormat, Table table)
        {
            if (table != null)
            {
                m_docXmlWriter.WriteStartElement("tblPr", WordMLConsts.WordML2006MainNameSpace);

                WriteTableStyle(rowFormat);
                WriteTableLook(table);

                if (rowFormat.WrapTextAround)
                    WriteTableOverlap(rowFormat.Positioning);

                WriteTableWidth(table);

                WriteTableBidi(rowFormat);
            }

            // From here on each writer is called whether or not table is null, so old properties
            // inside a change element still get spacing, indent, borders, shading, layout and
            // margins.
            WriteTableCellSpacing(rowFormat);

            WriteTableInd(rowFormat);

            WriteTableBorders(rowFormat);

            WriteTableShd(rowFormat);

            WriteTableLayout(rowFormat);

            WriteTableCellMar(rowFormat);

            // Re-emits stored raw XML nodes kept on the table's property holder, so table
            // properties with no dedicated writer above are carried through unchanged.
            if (table != null && table.m_tablePropId.InnerNodeList.Count > 0)
            {
                for (int j = 0, n = table.m_tablePropId.InnerNodeList.Count; j < n; j++)
                {
                    XmlReader reader = ConvertOmmlInnerNodeToString((table.m_tablePropId).InnerNodeList[j]);
                    // The true argument makes WriteNode copy default attributes as well as those
                    // written explicitly in the stored node.
                    m_docXmlWriter.WriteNode(reader, true);
                }
            }

            // A previous revision item on this row format means the old property set is written
            // inside tblPrExChange by a nested call with table null, so no second tblPr is opened.
            if (rowFormat.RevisionProps != null && rowFormat.RevisionProps.PreviousItem != null)
            {
                WriteStartElement("tblPrExChange");

                WriteTableProperties(rowFormat.RevisionProps.OldProperties, null);

                m_docXmlWriter.WriteEndElement();
            }

            // Writes the table's old format inside tblPrChange. m_IsWriteTablePropChanged is
            // raised for the nested call so that it cannot open another tblPrChange inside this
            // one, and is lowered again once the element is closed.
            if (rowFormat.PrevRowFormatSiblingNode != null && rowFormat.PrevRowFormatSiblingNode is Table &&
                        (rowFormat.PrevRowFormatSiblingNode as Table).m_tblPrChange != null && !m_IsWriteTablePropChanged)
            {
                m_IsWriteTablePropChanged = true;
                WriteStartElement("tblPrChange");

                WriteTableProperties(((rowFormat.PrevRowFormatSiblingNode as Table).m_ParaRevisionItem).OldTableFormat, null);

                m_docXmlWriter.WriteEndElement();

                m_IsWriteTablePropChanged = false;
            }

            WriteFormattingRevision(rowFormat);

            // Closes the tblPr opened at the top; nothing was opened when table is null, so
            // nothing is closed.
            if (table != null)
            {
                m_docXmlWriter.WriteEndElement();
            }

        }

        /// <summary>
        /// Emits empty del or ins marker elements for revision tracking. The first check uses the
        /// table that owns the revision properties; the second uses the row that precedes this
        /// format. Delete is tested before insert in both, so at most one marker is written per
        /// source.
        /// </summary>
        private void WriteFormattingRevision(RowFormat rowFormat)
        {
            if ((rowFormat.RevisionProps != null) && (rowFormat.RevisionProps.Owner != null))
            {
                Table table = rowFormat.RevisionProps.Owner;
                if (table.IsDeleteRevision)
                {
                    WriteStartElement("del");
                    m_docXmlWriter.WriteEndElement();
                }
                else if (table.IsInsertRevision)
                {
                    WriteStartElement("ins");
                    m_docXmlWriter.WriteEndElement();
                }
            }
            if (rowFormat.PrevRowFormatSiblingNode != null && rowFormat.PrevRowFormatSiblingNode is TableRow)
            {
                TableRow row = rowFormat.PrevRowFormatSiblingNode as TableRow;
                if (row.DeleteMarkInDeleteParentRow)
                {
                    WriteStartElement("del");
                    m_docXmlWriter.WriteEndElement();
                }
                else if (row.InsertMarkInDeleteParentRow)
                {
                    WriteStartElement("ins");
                    m_docXmlWriter.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Writes tblCellMar when any padding is set or the format holds key 3, so the element is
        /// written even when every padding side is empty but that key is present.
        /// </summary>
        private void WriteTableCellMar(RowFormat rowFormat)
        {
            if (!rowFormat.Paddings.IsEmpty || rowFormat.ContainsKey(3))
            {
                m_docXmlWriter.WriteStartElement("tblCellMar", WordMLConsts.WordML2006MainNameSpace);

                WritePaddings(rowFormat.Paddings);
                m_docXmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes one margin element per side, in top, left, bottom, right order. A side is written
        /// only when its value is non-negative and its own key is present in the Paddings, so
        /// defaults left unset are not written out. Values are scaled by 20 to dxa; a top padding
        /// of 5 becomes w=100.
        /// </summary>
        private void WritePaddings(Paddings paddings)
        {
            if (paddings.Top >= 0 && paddings.HasKey(2))
            {
                m_docXmlWriter.WriteStartElement("top", WordMLConsts.WordML2006MainNameSpace);
                m_docXmlWriter.WriteAttributeString("w", WordMLConsts.WordML2006MainNameSpace, IntToString(paddings.Top * 20));
                m_docXmlWriter.WriteAttributeString("type", WordMLConsts.WordML2006MainNameSpace, "dxa");
                m_docXmlWriter.WriteEndElement();
            }
            if (paddings.Left >= 0 && paddings.HasKey(1))
            {
                m_docXmlWriter.WriteStartElement("left", WordMLConsts.WordML2006MainNameSpace);
                m_docXmlWriter.WriteAttributeString("w", WordMLConsts.WordML2006MainNameSpace, IntToString(paddings.Left * 20));
                m_docXmlWriter.WriteAttributeString("type", WordMLConsts.WordML2006MainNameSpace, "dxa");
                m_docXmlWriter.WriteEndElement();
            }
            if (paddings.Bottom >= 0 && paddings.HasKey(3))
            {
                m_docXmlWriter.WriteStartElement("bottom", WordMLConsts.WordML2006MainNameSpace);
                m_docXmlWriter.WriteAttributeString("w", WordMLConsts.WordML2006MainNameSpace, IntToString(paddings.Bottom * 20));
                m_docXmlWriter.WriteAttributeString("type", WordMLConsts.WordML2006MainNameSpace, "dxa");
                m_docXmlWriter.WriteEndElement();
            }
            if (paddings.Right >= 0 && paddings.HasKey(4))
            {
                m_docXmlWriter.WriteStartElement("right", WordMLConsts.WordML2006MainNameSpace);
                m_docXmlWriter.WriteAttributeString("w", WordMLConsts.WordML2006MainNameSpace, IntToString(paddings.Right * 20));
                m_docXmlWriter.WriteAttributeString("type", WordMLConsts.WordML2006MainNameSpace, "dxa");
                m_docXmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Fixed layout is written only when all three hold: no auto-resize, a preferred width of
        /// exactly 100 and left table alignment; otherwise tblLayout is left out.
        /// </summary>
        private void WriteTableLayout(RowFormat rowFormat)
        {
            if (!rowFormat.IsAutoResized && rowFormat.PreferredWidth == 100 && rowFormat.TableAlignment == TableAlignment.Left)
            {
                m_docXmlWriter.WriteStartElement("tblLayout", WordMLConsts.WordML2006MainNameSpace);
                m_docXmlWriter.WriteAttributeString("type", WordMLConsts.WordML2006MainNameSpace, "fixed");
                m_docXmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes shading when there is a background color or a texture. A color whose Name equals
        /// the six-digit string below is written as fill="auto"; any other non-empty color goes
        /// through GetHexDigit. The val pattern attribute is always written once shd is opened,
        /// even for a color with no texture.
        /// </summary>
        private void WriteTableShd(RowFormat rowFormat)
        {
            if (rowFormat.BackColor != Color.Empty || rowFormat.TextureStyle != TextureStyle.TextureNone)
            {
                m_docXmlWriter.WriteStartElement("shd", WordMLConsts.WordML2006MainNameSpace);

                if (rowFormat.BackColor.Name == "ffffff")
                    m_docXmlWriter.WriteAttributeString("fill", WordMLConsts.WordML2006MainNameSpace, "auto");
                else if (rowFormat.BackColor != Color.Empty)
                    m_docXmlWriter.WriteAttributeString("fill", WordMLConsts.WordML2006MainNameSpace, GetHexDigit(rowFormat.BackColor));

                string texturePattern = GetTexturePatternValue(rowFormat.TextureStyle);

                m_docXmlWriter.WriteAttributeString("w", "val", WordMLConsts.WordML2006MainNameSpace, texturePattern);
                m_docXmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// tblBorders is always written, even when no border is set; the 8 passed to WriteBorders
        /// is a value of that helper and is used as given.
        /// </summary>
        private void WriteTableBorders(RowFormat rowFormat)
        {
            m_docXmlWriter.WriteStartElement("tblBorders", WordMLConsts.WordML2006MainNameSpace);
            WriteBorders(rowFormat.Borders, 8);
            m_docXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// float.MinValue marks an indent that was never set, in which case tblInd is left out.
        /// </summary>
        private void WriteTableInd(RowFormat rowFormat)
        {
            if (rowFormat.IndAfterTableWidth != float.MinValue)
            {
                m_docXmlWriter.WriteStartElement("tblInd", WordMLConsts.WordML2006MainNameSpace);

                int firstRowIndent;
                // An explicit IndAfterTableWidth is used when non-zero, or when it is zero but key
                // 107 shows it was set on purpose. Otherwise the indent is derived from LeftIndent
                // plus left padding, and the left border width is added only when it exceeds 0.5.
                // Example: LeftIndent 5, border 1, padding 5.4 gives (5+1+5.4)*20 = 228 dxa.
                if ((rowFormat.HasKey(107) && rowFormat.IndAfterTableWidth == 0) || rowFormat.IndAfterTableWidth != 0)
                    firstRowIndent = (int)Math.Round(rowFormat.IndAfterTableWidth * 20);
                else if (rowFormat.Borders.Left.LineWidth > 0.5f)
                    firstRowIndent = (int)Math.Round((rowFormat.LeftIndent + rowFormat.Borders.Left.LineWidth + rowFormat.Paddings.Left) * 20);
                else
                    firstRowIndent = (int)Math.Round((rowFormat.LeftIndent + rowFormat.Paddings.Left) * 20);

                m_docXmlWriter.WriteAttributeString("w", WordMLConsts.WordML2006MainNameSpace, firstRowIndent.ToString());
                m_docXmlWriter.WriteAttributeString("type", WordMLConsts.WordML2006MainNameSpace, "dxa");
                m_docXmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Cell spacing is written only when it is positive; zero or negative spacing leaves the
        /// element out.
        /// </summary>
        private void WriteTableCellSpacing(RowFormat rowFormat)
        {
            if (rowFormat.CellSpacing > 0)
            {
                m_docXmlWriter.WriteStartElement("tblCellSpacing", WordMLConsts.WordML2006MainNameSpace);
                m_docXmlWriter.WriteAttributeString("w", WordMLConsts.WordML2006MainNameSpace, IntToString(rowFormat.CellSpacing * 20));
                m_docXmlWriter.WriteAttributeString("type", WordMLConsts.WordML2006MainNameSpace, "dxa");
                m_docXmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Chooses one of three width forms. Auto (w=0) needs both the table format and the
        /// property holder's format to be auto-resized. A preferred width other than 100 is written
        /// as pct in fiftieths of a percent, so 80 becomes 4000. Otherwise an absolute dxa width is
        /// computed below.
        /// </summary>
        private void WriteTableWidth(Table table)
        {
            m_docXmlWriter.WriteStartElement("tblW", WordMLConsts.WordML2006MainNameSpace);
            if (table.TableFormat.IsAutoResized && table.m_tablePropId.Format.IsAutoResized)
            {
                m_docXmlWriter.WriteAttributeString("w", WordMLConsts.WordML2006MainNameSpace, "0");
                m_docXmlWriter.WriteAttributeString("type", WordMLConsts.WordML2006MainNameSpace, "auto");
            }
            else if (table.TableFormat.PreferredWidth != 100)
            {
                m_docXmlWriter.WriteAttributeString("w", WordMLConsts.WordML2006MainNameSpace, IntToString(table.TableFormat.PreferredWidth * 50));
                m_docXmlWriter.WriteAttributeString("type", WordMLConsts.WordML2006MainNameSpace, "pct");
            }
            else
            {
                m_docXmlWriter.WriteAttributeString("type", WordMLConsts.WordML2006MainNameSpace, "dxa");
                // The dxa width comes from the last column position when the stored preferred
                // width is empty; from the stored twips width when it is non-zero and the table is
                // not auto-resized; from the span between the first and last column positions
                // otherwise. With no columns, Width*20 is used instead. Example: columns [0, 1440,
                // 3600] with a non-empty preferred width and no stored width give 3600.
                int width = 0;
                if (table.Columns.Count > 0 && table.m_tablePropId.PreferredWidthIsEmpty)
                {
                    width = (int)table.Columns[table.Columns.Count - 1];
                }
                else if (table.Columns.Count > 0)
                {
                    if (table.m_tableWidth.WidthInTwips != 0 && !table.TableFormat.IsAutoResized)
                        width = table.m_tableWidth.WidthInTwips;
                    else
                        width = (int)(table.Columns[table.Columns.Count - 1] - table.Columns[0]);
                }
                else
                    width = (int)Math.Round(table.Width * 20);

                m_docXmlWriter.WriteAttributeString("w", WordMLConsts.WordML2006MainNameSpace, width.ToString());
            }
            m_docXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Always writes jc. When Bidi is set it also writes bidiVisual and mirrors the alignment:
        /// Right becomes "left", anything other than Center becomes "right", and Center stays
        /// "center". The early return keeps the non-bidi jc below from being written a second time.
        /// </summary>
        private void WriteTableBidi(RowFormat rowFormat)
        {
            if (rowFormat.Bidi)
            {
                m_docXmlWriter.WriteStartElement("bidiVisual", WordMLConsts.WordML2006MainNameSpace);
                m_docXmlWriter.WriteEndElement();

                m_docXmlWriter.WriteStartElement("jc", WordMLConsts.WordML2006MainNameSpace);

                switch (rowFormat.HorizontalAlignment)
                {
                    case RowAlignment.Right:
                        m_docXmlWriter.WriteAttributeString("w", "val", WordMLConsts.WordML2006MainNameSpace, "left");
                        break;
                    case RowAlignment.Center:
                        m_docXmlWriter.WriteAttributeString("w", "val", WordMLConsts.WordML2006MainNameSpace, "center");
                        break;
                    default:
                        m_docXmlWriter.WriteAttributeString("w", "val", WordMLConsts.WordML2006MainNameSpace, "right");
                        break;
                }
                m_docXmlWriter.WriteEndElement();
                return;
            }

            m_docXmlWriter.WriteStartElement("jc", WordMLConsts.WordML2006MainNameSpace);
            switch (rowFormat.HorizontalAlignment)
            {
                case RowAlignment.Right:
                    m_docXmlWriter.WriteAttributeString("w", "val", WordMLConsts.WordML2006MainNameSpace, "right");
                    break;
                case RowAlignment.Center:
                    m_docXmlWriter.WriteAttributeString("w", "val", WordMLConsts.WordML2006MainNameSpace, "center");
                    break;
                default:
                    m_docXmlWriter.WriteAttributeString("w", "val", WordMLConsts.WordML2006MainNameSpace, "left");
                    break;
            }
            m_docXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes tblpPr for a table that text wraps around, with offsets scaled by 20 to dxa. X,
        /// Y, top and bottom distances and the absolute X/Y specs are written only when non-zero,
        /// while the left and right distances and vertAnchor are always written; horzAnchor is
        /// written only when the horizontal relation is non-zero.
        /// </summary>
        private void WriteTableOverlap(TablePositioning positioning)
        {
            m_docXmlWriter.WriteStartElement("tblpPr", WordMLConsts.WordML2006MainNameSpace);

            string strValue = null;
            if (positioning.HorizPosition != 0)
            {
                strValue = IntToString(positioning.HorizPosition * 20);
                m_docXmlWriter.WriteAttributeString("tblpX", WordMLConsts.WordML2006MainNameSpace, strValue);
            }
            if (positioning.VertPosition != 0)
            {
                strValue = IntToString(positioning.VertPosition * 20);
                m_docXmlWriter.WriteAttributeString("tblpY", WordMLConsts.WordML2006MainNameSpace, strValue);
            }
            if (positioning.DistanceFromTop != 0)
            {
                strValue = IntToString(positioning.DistanceFromTop * 20);
                m_docXmlWriter.WriteAttributeString("topFromText", WordMLConsts.WordML2006MainNameSpace, strValue);
            }
            if (positioning.DistanceFromBottom != 0)
            {
                strValue = IntToString(positioning.DistanceFromBottom * 20);
                m_docXmlWriter.WriteAttributeString("bottomFromText", WordMLConsts.WordML2006MainNameSpace, strValue);
            }
            strValue = IntToString(positioning.DistanceFromLeft * 20);
            m_docXmlWriter.WriteAttributeString("leftFromText", WordMLConsts.WordML2006MainNameSpace, strValue);
            strValue = IntToString(positioning.DistanceFromRight * 20);
            m_docXmlWriter.WriteAttributeString("rightFromText", WordMLConsts.WordML2006MainNameSpace, strValue);

            WriteRelativeToValue(positioning.VertRelationTo);

            if (positioning.HorizRelationTo != 0)
                WriteRelativeToValue(positioning.HorizRelationTo);

            if (positioning.HorizPositionAbs != 0)
                WriteTablePosXValue(positioning.HorizPositionAbs);

            if (positioning.VertPositionAbs != 0)
                WriteTablePosYValue(positioning.VertPositionAbs);

            m_docXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Maps an absolute horizontal position to the tblpXSpec attribute; the caller skips this
        /// for the zero value.
        /// </summary>
        private void WriteTablePosXValue(AbsoluteHorizontalPosition value)
        {
            string strBuf = null;

            switch (value)
            {
                case AbsoluteHorizontalPosition.Center:
                    strBuf = "center";
                    break;
                case AbsoluteHorizontalPosition.Right:
                    strBuf = "right";
                    break;
                case AbsoluteHorizontalPosition.Inside:
                    strBuf = "inside";
                    break;
                case AbsoluteHorizontalPosition.Outside:
                    strBuf = "outside";
                    break;
            }
            m_docXmlWriter.WriteAttributeString("tblpXSpec", WordMLConsts.WordML2006MainNameSpace, strBuf);
        }

        /// <summary>
        /// Maps an absolute vertical position to the tblpYSpec attribute; the caller skips this for
        /// the zero value.
        /// </summary>
        private void WriteTablePosYValue(AbsoluteVerticalPosition value)
        {
            string strBuf = null;

            switch (value)
            {
                case AbsoluteVerticalPosition.Top:
                    strBuf = "top";
                    break;
                case AbsoluteVerticalPosition.Center:
                    strBuf = "center";
                    break;
                case AbsoluteVerticalPosition.Bottom:
                    strBuf = "bottom";
                    break;
                case AbsoluteVerticalPosition.Inside:
                    strBuf = "inside";
                    break;
                case AbsoluteVerticalPosition.Outside:
                    strBuf = "outside";
                    break;
            }
            m_docXmlWriter.WriteAttributeString("tblpYSpec", WordMLConsts.WordML2006MainNameSpace, strBuf);
        }

        /// <summary>
        /// Writes vertAnchor; a position relative to the paragraph is expressed as "text".
        /// </summary>
        private void WriteRelativeToValue(RelativeVerticalPosition value)
        {
            string strBuf = null;

            switch (value)
            {
                case RelativeVerticalPosition.Paragraph:
                    strBuf = "text";
                    break;
                case RelativeVerticalPosition.Page:
                    strBuf = "page";
                    break;
                case RelativeVerticalPosition.Margin:
                    strBuf = "margin";
                    break;
            }
            m_docXmlWriter.WriteAttributeString("vertAnchor", WordMLConsts.WordML2006MainNameSpace, strBuf);
        }

        /// <summary>
        /// Writes horzAnchor; a position relative to the column is expressed as "text".
        /// </summary>
        private void WriteRelativeToValue(RelativeHorizontalPosition value)
        {
            string strBuf = null;

            switch (value)
            {
                case RelativeHorizontalPosition.Column:
                    strBuf = "text";
                    break;
                case RelativeHorizontalPosition.Margin:
                    strBuf = "margin";
                    break;
                case RelativeHorizontalPosition.Page:
                    strBuf = "page";
                    break;
            }
            m_docXmlWriter.WriteAttributeString("horzAnchor", WordMLConsts.WordML2006MainNameSpace, strBuf);
        }

        /// <summary>
        /// Writes tblStyle, defaulting to "TableGrid". It writes nothing when the preceding sibling
        /// is a Table whose property holder has an empty preferred width, a non-empty format and no
        /// style name.
        /// </summary>
        private void WriteTableStyle(RowFormat rowFormat)
        {
            Table tbl = null;
            if (rowFormat.PrevRowFormatSiblingNode != null && rowFormat.PrevRowFormatSiblingNode is Table)
            {
                tbl = rowFormat.PrevRowFormatSiblingNode as Table;
                if (tbl.m_tablePropId.PreferredWidthIsEmpty && !tbl.m_tablePropId.Format.IsEmpty && string.IsNullOrEmpty(tbl.m_tablePropId.StyleName))
                    return;
            }

            string styleName = "TableGrid";

            // A preceding Table sibling supplies its own stored style name if it has one. A
            // preceding TableRow supplies its owner table's stored style name, which is replaced
            // by a reverse lookup whenever the owner table's StyleName is non-null; only a null
            // result keeps the default.
            if (tbl != null)
            {
                if (!string.IsNullOrEmpty(tbl.m_tablePropId.StyleName))
                    styleName = (rowFormat.PrevRowFormatSiblingNode as Table).m_tablePropId.StyleName;
            }
            else if (rowFormat.PrevRowFormatSiblingNode is TableRow && ((TableRow)rowFormat.PrevRowFormatSiblingNode).OwnerTable != null)
            {
                string rowStyle = ((TableRow)rowFormat.PrevRowFormatSiblingNode).OwnerTable.m_tablePropId.StyleName;
                if (((TableRow)rowFormat.PrevRowFormatSiblingNode).OwnerTable.StyleName != null)
                    rowStyle = GetStyleNameFromId(((TableRow)rowFormat.PrevRowFormatSiblingNode).OwnerTable.StyleName);
                if (rowStyle != null)
                    styleName = rowStyle;
            }
            m_docXmlWriter.WriteStartElement("tblStyle", WordMLConsts.WordML2006MainNameSpace);
            m_docXmlWriter.WriteAttributeString("w", "val", WordMLConsts.WordML2006MainNameSpace, styleName);
            m_docXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Reverse lookup in the document's name-to-id map: a linear scan that returns the first
        /// name whose id matches, or string.Empty if no entry matches.
        /// </summary>
        private string GetStyleNameFromId(string styleId)
        {
            string name = string.Empty;
            foreach (KeyValuePair<string, string> key in m_document.StyleNameToIdMap)
            {
                if (key.Value == styleId)
                {
                    name = key.Key;
                    break;
                }
            }
            return name;
        }

        /// <summary>
        /// Writes tblLook both as a packed hex val and as the individual on/off attributes. Banding
        /// flags are inverted into noHBand/noVBand, so a table with banding applied writes 0 for
        /// them.
        /// </summary>
        private void WriteTableLook(Table table)
        {
            string firstRow = "0";
            string lastRow = "0";
            string firstColumn = "0";
            string lastColumn = "0";
            string noHBand = "0";
            string noVBand = "0";

            if (table.ApplyFirstRowFormat)
                firstRow = "1";
            if (table.ApplyLastRowFormat)
                lastRow = "1";
            if (table.ApplyFirstColumnFormat)
                firstColumn = "1";
            if (table.ApplyLastColumnFormat)
                lastColumn = "1";
            if (!table.ApplyHorizontalBandingFormat)
                noHBand = "1";
            if (!table.ApplyVerticalBandingFormat)
                noVBand = "1";

            string value;
            // The six flags form a binary string, highest bit first, followed by five zero bits,
            // which is parsed as base 2 and printed as hex padded to four digits. Example:
            // firstRow=1, firstColumn=1, noVBand=1 gives 10010100000 = 0x4A0, written as "04A0".
            value = noVBand + noHBand + lastColumn + firstColumn + lastRow + firstRow + "00000";
               value = String.Format("{0:X}", Convert.ToInt64(value, 2)).PadLeft(4, '0');

            m_docXmlWriter.WriteStartElement("tblLook", WordMLConsts.WordML2006MainNameSpace);
            m_docXmlWriter.WriteAttributeString("w", "val", WordMLConsts.WordML2006MainNameSpace, value);

            m_docXmlWriter.WriteAttributeString("w", "firstRow", WordMLConsts.WordML2006MainNameSpace, firstRow);
            m_docXmlWriter.WriteAttributeString("w", "lastRow", WordMLConsts.WordML2006MainNameSpace, lastRow);
            m_docXmlWriter.WriteAttributeString("w", "firstColumn", WordMLConsts.WordML2006MainNameSpace, firstColumn);
            m_docXmlWriter.WriteAttributeString("w", "lastColumn", WordMLConsts.WordML2006MainNameSpace, lastColumn);
            m_docXmlWriter.WriteAttributeString("w", "noHBand", WordMLConsts.WordML2006MainNameSpace, noHBand);
            m_docXmlWriter.WriteAttributeString("w", "noVBand", WordMLConsts.WordML2006MainNameSpace, noVBand);

            m_docXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// tblGrid is always written, even for a table with no columns. A grid change is written
        /// only when the change object exists and has columns, and it takes its id from
        /// GetContinuousIndex.
        /// </summary>
        private void WriteTableGrid(Table table)
        {
            m_docXmlWriter.WriteStartElement("tblGrid", WordMLConsts.WordML2006MainNameSpace);

            if (table.Columns.Count != 0)
            {
                WriteTableGridCol(table.Columns);
            }

            if (table.m_tblGridChange != null && table.GridChangeColumns.Count != 0)
            {
                m_docXmlWriter.WriteStartElement("tblGridChange", WordMLConsts.WordML2006MainNameSpace);
                m_docXmlWriter.WriteAttributeString("id", WordMLConsts.WordML2006MainNameSpace, GetContinuousIndex());
                WriteTableGridCol(table.GridChangeColumns);
                m_docXmlWriter.WriteEndElement();
            }

            m_docXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Column values are cumulative positions, so each gridCol width is the difference between
        /// neighbours: [0, 1440, 3600] writes 1440 and 2160. The list must hold at least one value
        /// because element 0 is read unconditionally; a single value writes no gridCol. Callers
        /// check Count first.
        /// </summary>
        private void WriteTableGridCol(List<float> columnWidths)
        {
            float pre = columnWidths[0];
            float cur = 0;
            for (int i = 1, n = columnWidths.Count; i < n; i++)
            {
                cur = columnWidths[i];
                WriteTableGrid(cur - pre);
                pre = cur;
            }
        }

        /// <summary>
        /// Rounds the width to the nearest integer with no ×20 scaling, so column positions are
        /// taken to be in the same units as the dxa table width.
        /// </summary>
        private void WriteTableGrid(float value)
        {
            int size = (int)Math.Round(value);
            m_docXmlWriter.WriteStartElement("gridCol", WordMLConsts.WordML2006MainNameSpace);
            m_docXmlWriter.WriteAttributeString("w", WordMLConsts.WordML2006MainNameSpace, size.ToString());
            m_docXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes one w:p: its pPr first, then its items in order. A null paragraph throws
        /// ArgumentException, and a deleted paragraph with empty text is skipped entirely with
        /// nothing written. writeAsFieldChar is not read here.
        /// </summary>
        private void WriteParagraph(Paragraph paragraph, bool writeAsFieldChar)
        {
            if (paragraph == null) throw new ArgumentException("Paragraph should not be null");
            if (paragraph.Text == string.Empty && paragraph.m_IsDeletedPara) return;

            // The page break for PageBreakAfter is emitted before the w:p element opens, not after
            // it.
            if (paragraph.ParagraphFormat.PageBreakAfter)
                WritePageBreak(paragraph);

            m_docXmlWriter.WriteStartElement("w", "p", WordMLConsts.WordML2006MainNameSpace);
            m_docXmlWriter.WriteStartElement("pPr", WordMLConsts.WordML2006MainNameSpace);

            WriteParagraphMainProperties(paragraph.ParagraphFormat, paragraph);
            m_docXmlWriter.WriteEndElement();

            TraverseParagraphItems(paragraph);

            m_docXmlWriter.WriteEndElement();

            // Flushes pending range-end markup after the paragraph closes and clears both fields
            // so it is written only once. Because && binds tighter than ||, a pending text-range
            // end alone is enough, while section properties must also be non-empty.
            if (m_textRangePropertiesEnd != null || m_sectionPropertiesEnd != null && m_sectionPropertiesEnd.Length > 0)
            {
                WriteMarkupRangeElementProperties();
                m_textRangePropertiesEnd = null;
                m_sectionPropertiesEnd = null;
            }

            WriteParagraphColumnBreak(paragraph);
        }

        /// <summary>
        /// Handles ColumnBreakAfter only for a paragraph that has a previous sibling. If the next
        /// sibling is a paragraph, a column Break is inserted at the front of its items, changing
        /// the model, so the break is written when that paragraph is traversed. Otherwise the break
        /// is written right here, after the closed w:p.
        /// </summary>
        private void WriteParagraphColumnBreak(INode node)
        {
            if (node is Paragraph)
            {
                if ((node as Paragraph).ParagraphFormat.ColumnBreakAfter)
                {
                    if (node.PreviousSibling != null)
                    {
                        if (node.NextSibling is Paragraph)
                        {
                            Paragraph para = node.NextSibling as Paragraph;
                            para.Items.Insert(0, new Break(para.Document, BreakType.ColumnBreak));
                        }
                        else
                        {
                            WriteBreak(BreakType.ColumnBreak);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Count is re-read on each pass, so items added to this paragraph's list while it is being
        /// written are also visited.
        /// </summary>
        private void TraverseParagraphItems(Paragraph paragraph)
        {
            for (int i = 0; i < paragraph.Items.Count; i++)
            {
                ParagraphItem item = paragraph.Items[i];
                WriteParagraphItem(item);
            }
        }

        /// <summary>
        /// Writes one paragraph item. A floating watermark is written before the first item of a
        /// watermark header, items that IsWriteVMLWatermark flags are dropped, and every other item
        /// goes to its type-specific writer.
        /// </summary>
        private void WriteParagraphItem(ParagraphItem item)
        {
            if (IsWriteFloatingDrawingWatermark(item))
            {
                WriteWatermark(item.Document.Watermark);
            }

            if (IsWriteVMLWatermark(item))
            {
                return;
            }

            // WriteParameters reports whether it opened a wrapping element; if so, that element is
            // closed after the item is written.
            bool insertedParameter = WriteParameters(item);

            switch (item.NodeType)
            {
                case NodeType.Break:
                    Break br = item as Break;
                    WriteBreak(br.BreakType);
                    break;
                case NodeType.BookmarkStart:
                    WriteBookmarkStart(item as BookmarkStart);
                    break;
                case NodeType.BookmarkEnd:
                    WriteBookmarkEnd(item as BookmarkEnd);
                    break;
                case NodeType.Picture:
                    WritePicture(item as Picture);
                    break;
                case NodeType.TOC:
                    WriteTableOfContentItem(item as TableOfContent);
                    break;
                case NodeType.FieldMark:
                    WriteFieldMark(item as FieldMark);
                    break;
                case NodeType.MergeField:
                    WriteMergeField(item as MergeField);
                    break;
                case NodeType.Symbol:
                    WriteSymbol(item as Symbol);
                    break;
                case NodeType.TextBox:
                    WriteTextBox(item as TextBox);
                    break;
                case NodeType.Shape:
                    {
                        // Inside a header or footer the shape is written as a watermark shape,
                        // with m_headerFooterType set for WriteShape. m_IsWatermarkShape is reset
                        // after every shape, but m_headerFooterType keeps its last value.
                        if ((GetParentHeaders(item.OwnerParagraph)) is HeaderFooter)
                        {
                            HeaderFooter headerFooter = GetParentHeaders(item.OwnerParagraph) as HeaderFooter;
                            m_headerFooterType = headerFooter.HeaderFooterType;
                            m_IsWatermarkShape = true;
                        }
                        ShapeObject shapeObject = item as ShapeObject;
                        BaseShape shape = shapeObject.Shape;
                        WriteShape(shape);
                        m_IsWatermarkShape = false;
                        break;
                    }
                case NodeType.Comment:
                    WriteComment(item as Comment);
                    break;
                case NodeType.CommentMark:
                    WriteCommentMark(item as CommentMark);
                    break;
                case NodeType.DropDownFormField:
                    WriteComboField(item as DropDownFormField);
                    break;
                case NodeType.TextFormField:
                    WriteTextField(item as TextFormField);
                    break;
                case NodeType.CheckBox:
                    WriteCheckField(item as CheckBoxFormField);
                    break;
                case NodeType.SeqField:
                    WriteSequenceField(item as SequenceField);
                    break;
                case NodeType.Footnote:
                    WriteFootnote(item as Footnote);
                    break;
                case NodeType.Field:
                    WriteWordField(item as WordField);
                    break;
                case NodeType.XmlParaItem:
                    WriteXmlParagrafItem(item as XmlParagrafItem);
                    break;
                default:
                    {
                        WriteOtherNode(item);
                        break;
                    }
            }
            if (insertedParameter)
                m_docXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// True only when the document has a watermark and the item is the first in a paragraph (no
        /// previous sibling) of a header marked as holding the watermark. The header/footer is
        /// found directly from the paragraph's body or, inside a table cell, through row, table and
        /// the table's body. Any footer of the owning section returns false.
        /// </summary>
        private bool IsWriteFloatingDrawingWatermark(ParagraphItem item)
        {
            if (item.Document.Watermark.Type != WatermarkType.None)
            {
                TableCell cell = item.OwnerParagraph.OwnerBody as TableCell;
                HeaderFooter headerFooter = null;
                if (cell != null)
                    headerFooter = cell.OwnerRow.OwnerTable.OwnerBody as HeaderFooter;
                else
                    headerFooter = item.OwnerParagraph.OwnerBody as HeaderFooter;
                if (headerFooter != null)
                {
                    Section section = headerFooter.Owner as Section;
                    if (section.HeadersFooters[HeaderFooterType.EvenFooter] == headerFooter ||
                        section.HeadersFooters[HeaderFooterType.FirstPageFooter] == headerFooter ||
                        section.HeadersFooters[HeaderFooterType.OddFooter] == headerFooter)
                        return false;
                    if (headerFooter.m_IsWatermarkParagraph && item.PreviousSibling == null)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Any watermark type other than text is passed on as a picture watermark; the caller calls
        /// this only when the type is not None.
        /// </summary>
        private void WriteWatermark(Watermark watermark)
        {
            if (watermark.Type == WatermarkType.TextWatermark)
                WriteTextWatermark(watermark as TextWatermark);
            else
                WritePictureWatermark(watermark as PictureWatermark);
        }

        #endregion
    }
}
