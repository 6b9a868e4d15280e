// Written from its callers (the DOCX writer's parts DocxPartWriter*.cs): the helpers and element writers they call that no
// part of DocxPartWriter holds; where the twin DocxDocumentWriter (049) has the same member, it is written the same way.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace ComponentPro.Word
{
    internal partial class DocxPartWriter
    {
        private const string WordNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>
        /// RRGGBB in uppercase hex, alpha dropped: the w:color, w:fill and VML colour value.
        /// </summary>
        private string ColorToHex(Color color)
        {
            return color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        /// <summary>
        /// Writes an on/off run property (w:b, w:i, w:caps, ...) with its value in the format: "1" on, "0" off. A
        /// toggle stored by the .doc reader is read against the inherited value.
        /// </summary>
        private void WriteOnOffProperty(int key, string elementName, CharacterFormat format)
        {
            c_VGR.WriteStartElement(elementName, WordNamespace);
            c_VGR.WriteAttributeString("w", "val", WordNamespace, format.GetBoolValue(key) ? "1" : "0");
            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// The run names its fonts (the font name, key 2), or, in a document whose c_P5W is null, holds key 0: the
        /// same test as DocxDocumentWriter's c_KCZ.
        /// </summary>
        private bool CharacterHasFont(CharacterFormat format)
        {
            if (format.IsSet(2))
            {
                return true;
            }
            if (format.Document != null && format.Document.c_P5W == null && format.HasKey(0))
            {
                return true;
            }
            return false;
        }

        // The revision marks of a run's properties: an empty w:ins or w:del with the next revision id and the author.
        private void WriteInsertAuthor(CharacterFormat format)
        {
            c_KD0("ins");
            c_VGR.WriteEndElement();
        }

        private void WriteDelAuthor(CharacterFormat format)
        {
            if (format.c_O3W)
            {
                c_KD0("del");
                c_VGR.WriteEndElement();
            }
        }

        // The old run properties of a w:rPrChange: the languages (keys 73 and 74).
        private void c_FF0(CharacterFormat format)
        {
            WriteLocale(format);
        }

        // The kept elements of a format (the cell's, last in its w:tcPr).
        private void c_JD0(CellFormat format)
        {
            WritePreservedElements(format);
        }

        /// <summary>
        /// Writes a listed paragraph's w:numPr: the numbering id c_FBZ gives its list format, and its level.
        /// </summary>
        private void WriteNumberingProperties(ListFormat listFormat)
        {
            c_O8W(c_FBZ(listFormat), listFormat.ListLevelNumber);
        }

        /// <summary>
        /// Writes the paragraph properties inside the w:pPr the caller opened, in the schema's order: style, keep
        /// with next, keep lines, page break before, widow control, the list (a paragraph's, or a style's: styleList), borders, tabs,
        /// right to left, spacing (twips; a multiple line spacing in 240ths of a line), indentation and alignment.
        /// A list level's format comes with no paragraph.
        /// </summary>
        private void c_EB0(ParagraphFormat format, Paragraph paragraph, ListFormat styleList = null)
        {
            if (format == null)
            {
                return;
            }
            if (paragraph != null && !string.IsNullOrEmpty(paragraph.StyleName))
            {
                c_VGR.WriteStartElement("pStyle", WordNamespace);
                c_VGR.WriteAttributeString("w", "val", WordNamespace, paragraph.StyleName.Replace(" ", string.Empty));
                c_VGR.WriteEndElement();
            }
            if (format.KeepFollow)
            {
                c_VGR.WriteStartElement("keepNext", WordNamespace);
                c_VGR.WriteEndElement();
            }
            if (format.Keep)
            {
                c_VGR.WriteStartElement("keepLines", WordNamespace);
                c_VGR.WriteEndElement();
            }
            if (format.PageBreakBefore)
            {
                c_VGR.WriteStartElement("pageBreakBefore", WordNamespace);
                c_VGR.WriteEndElement();
            }
            c_VGR.WriteStartElement("widowControl", WordNamespace);
            c_VGR.WriteAttributeString("w", "val", WordNamespace, format.WidowControl ? "1" : "0");
            c_VGR.WriteEndElement();
            if (paragraph != null)
            {
                CollectListInfo(paragraph);
            }
            else if (styleList != null)
            {
                // A paragraph style's list, at the same place.
                WriteNumberingProperties(styleList);
            }
            WriteWordBorderSettings(format, 8);
            if (format.Tabs != null && format.Tabs.Count > 0)
            {
                WriteTabSettings(format.Tabs);
            }
            if (c_XDZ(paragraph != null ? paragraph.ParaStyle as ParagraphStyle : null, format))
            {
                c_VGR.WriteStartElement("bidi", WordNamespace);
                c_VGR.WriteEndElement();
            }

            c_VGR.WriteStartElement("spacing", WordNamespace);
            c_VGR.WriteAttributeString("w", "before", WordNamespace, c_EQC(format.BeforeSpacing * 20));
            c_VGR.WriteAttributeString("w", "after", WordNamespace, c_EQC(format.AfterSpacing * 20));
            if (format.LineSpacing > 0)
            {
                switch (format.LineSpacingRule)
                {
                    case LineSpacingRule.Multiple:
                        // Points of a 12-point line: 12 is single spacing, 240 in the markup.
                        c_VGR.WriteAttributeString("w", "line", WordNamespace, c_EQC(format.LineSpacing * 20));
                        c_VGR.WriteAttributeString("w", "lineRule", WordNamespace, "auto");
                        break;
                    case LineSpacingRule.Exactly:
                        c_VGR.WriteAttributeString("w", "line", WordNamespace, c_EQC(format.LineSpacing * 20));
                        c_VGR.WriteAttributeString("w", "lineRule", WordNamespace, "exact");
                        break;
                    default:
                        c_VGR.WriteAttributeString("w", "line", WordNamespace, c_EQC(format.LineSpacing * 20));
                        c_VGR.WriteAttributeString("w", "lineRule", WordNamespace, "atLeast");
                        break;
                }
            }
            c_VGR.WriteEndElement();

            c_VGR.WriteStartElement("ind", WordNamespace);
            c_VGR.WriteAttributeString("w", "left", WordNamespace, c_EQC(format.LeftIndent * 20));
            c_VGR.WriteAttributeString("w", "right", WordNamespace, c_EQC(format.RightIndent * 20));
            if (format.FirstLineIndent >= 0)
            {
                c_VGR.WriteAttributeString("w", "firstLine", WordNamespace, c_EQC(format.FirstLineIndent * 20));
            }
            else
            {
                c_VGR.WriteAttributeString("w", "hanging", WordNamespace, c_EQC(-format.FirstLineIndent * 20));
            }
            c_VGR.WriteEndElement();

            c_VGR.WriteStartElement("jc", WordNamespace);
            switch (format.HorizontalAlignment)
            {
                case HorizontalAlignment.Center:
                    c_VGR.WriteAttributeString("w", "val", WordNamespace, "center");
                    break;
                case HorizontalAlignment.Right:
                    c_VGR.WriteAttributeString("w", "val", WordNamespace, "right");
                    break;
                case HorizontalAlignment.Justify:
                    c_VGR.WriteAttributeString("w", "val", WordNamespace, "both");
                    break;
                default:
                    c_VGR.WriteAttributeString("w", "val", WordNamespace, "left");
                    break;
            }
            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// The platform newline is collapsed before lone line feeds are handled, so "\r\n" gives one "\r"; the
        /// bell and backspace characters are dropped (as DocxDocumentWriter's c_BZX).
        /// </summary>
        private string c_BZX(string text)
        {
            text = text.Replace(Environment.NewLine, '\r'.ToString());
            text = text.Replace('\n', '\r');
            text = text.Replace("\x0007", string.Empty);
            text = text.Replace("\x0008", string.Empty);
            return text;
        }

        /// <summary>
        /// Climbs from the node's owner, never testing the node itself, to the first Section or HeaderFooter; a
        /// node with no owner is returned as is, else the topmost ancestor when neither is met.
        /// </summary>
        private Node c_CYY(Node node)
        {
            Node parent = node;
            while (true)
            {
                if (parent.Owner == null)
                {
                    return parent;
                }
                parent = parent.Owner;
                if (parent is Section || parent is HeaderFooter)
                {
                    break;
                }
            }
            return parent;
        }

        /// <summary>
        /// How many grid columns lie left of the row's indent (its left indent in twips, added up column by
        /// column); an indent beyond the grid appends its position to the table's grid as one more column.
        /// </summary>
        private int CountIndentColumns(TableRow row)
        {
            float target = 0f;
            int result = 0;
            float targetValue = 0f, currentValue = 0f;
            List<float> list = row.c_APW.Columns;
            float indent = row.RowFormat.LeftIndent * 20;
            for (int i = 1; i < list.Count; i++)
            {
                targetValue = list[i];
                currentValue = list[i - 1];
                target += (targetValue - currentValue);
                if (target > indent || currentValue == indent)
                {
                    break;
                }
                result++;
            }
            if (target < indent && currentValue != indent)
            {
                list.Add(indent);
                result++;
            }
            return result;
        }

        /// <summary>
        /// How many grid columns a cell covers: its width (in twips) walked across the table grid from where the
        /// spans of the cells before it end. The span is kept on the cell (c_VUY) for the cells after it.
        /// </summary>
        private int GetGridSpan(TableCell cell)
        {
            float width = cell.Width;
            int index = cell.c_WMW();
            Table table = cell.OwnerRow.c_APW;
            if (width == table.Width)
            {
                return table.Columns.Count - 1;
            }
            int target = 1;
            TableCell previous = cell.PreviousSibling as TableCell;
            while (previous != null)
            {
                target += previous.c_VUY;
                previous = previous.PreviousSibling as TableCell;
            }
            float currentWidth = width * 20f;
            if (target >= table.Columns.Count)
            {
                return 1;
            }
            float rightValue = table.Columns[target];
            float leftValue = index > 0 ? table.Columns[target - 1] : table.Columns[0];
            if (Math.Round(currentWidth, 2) <= Math.Round(rightValue - leftValue, 2))
            {
                cell.c_VUY = 1;
                return 1;
            }
            int next = target + 1;
            int gridSpan = 1;
            while (currentWidth > (rightValue - leftValue))
            {
                if (next == table.Columns.Count)
                {
                    break;
                }
                rightValue = table.Columns[next];
                gridSpan++;
                next++;
            }
            cell.c_VUY = gridSpan;
            return gridSpan;
        }

        /// <summary>
        /// A paragraph with a page break after it: the break goes into the next paragraph as a leading break item,
        /// or, with no next paragraph, into a paragraph of its own after this one (as MoveColumnBreak does for a column
        /// break).
        /// </summary>
        private void c_XC0(Paragraph paragraph)
        {
            Paragraph next = paragraph.NextSibling as Paragraph;
            if (next != null)
            {
                if (!(next.Items.Count > 0 && next.Items[0] is Break && (next.Items[0] as Break).BreakType == BreakType.PageBreak))
                {
                    next.Items.Insert(0, new Break(next.Document, BreakType.PageBreak));
                }
            }
            else
            {
                WriteBreakParagraph(BreakType.PageBreak);
            }
        }

        /// <summary>
        /// After a body item: the paragraph SplitPendingRun holds back (the last piece of a run split at line breaks) goes
        /// into the items at the index of the next item, so the loop writes it next, and it takes the section
        /// properties where it is the body's last paragraph.
        /// </summary>
        private void InsertHeldBackParagraph(BodyItemCollection items, int index)
        {
            if (splitRunParagraph != null)
            {
                Paragraph held = splitRunParagraph;
                splitRunParagraph = null;
                items.Insert(index, held);
            }
        }

        // The body's last paragraph is split at the page break markers of its runs first.
        private void c_CB0(Paragraph paragraph)
        {
            ArrangeParagraphs(paragraph);
        }

        // A run whose text goes on past a line break is split after its paragraph (SplitPendingRun) where the paragraph is
        // a body's item and the run its last item, so the pieces can follow it (the one run splitRun holds; items
        // after it would come before its pieces).
        private bool c_CB0(TextRange textRange)
        {
            return textRange.NextSibling == null && textRange.OwnerParagraph != null && textRange.OwnerParagraph.OwnerBody != null;
        }

        /// <summary>
        /// A note's reference run: the note is kept under the next note id for the notes part (CreateNotesStream), the notes
        /// part and the section's note properties are flagged, and a note that is not auto-numbered writes its
        /// custom mark (a symbol or text) after the reference, as DocxDocumentWriter's c_LYY.
        /// </summary>
        private void WriteNoteReference(Footnote footnote)
        {
            footnote.EnsureParagraph();
            bool isEndnote = footnote.FootnoteType == FootnoteType.Endnote;
            if (isEndnote)
            {
                HasEndnotes = true;
                endnotesWritten = true;
                c_CTW.Add(c_ZLY, footnote);
            }
            else
            {
                HasFootnotes = true;
                c_D8Z = true;
                c_BTW.Add(c_ZLY, footnote);
            }
            c_VGR.WriteStartElement("r", WordNamespace);
            c_MB0(footnote.MarkerCharacterFormat);
            c_VGR.WriteStartElement(isEndnote ? "endnoteReference" : "footnoteReference", WordNamespace);
            c_VGR.WriteAttributeString("w", "customMarkFollows", WordNamespace, footnote.IsAutoNumbered ? "0" : "1");
            c_VGR.WriteAttributeString("w", "id", WordNamespace, c_ZLY.ToString());
            c_VGR.WriteEndElement();
            c_ZLY++;
            if (!footnote.IsAutoNumbered)
            {
                if (footnote.SymbolCode != 0)
                {
                    c_VGR.WriteStartElement("sym", WordNamespace);
                    c_VGR.WriteAttributeString("w", "char", WordNamespace, "F0" + Convert.ToString(footnote.SymbolCode, 16).ToUpper());
                    c_VGR.WriteAttributeString("w", "font", WordNamespace, footnote.SymbolFontName);
                    c_VGR.WriteEndElement();
                }
                else if (footnote.CustomMarker != string.Empty)
                {
                    c_VGR.WriteElementString("t", WordNamespace, footnote.CustomMarker);
                }
            }
            c_VGR.WriteEndElement();
        }

        // The document's footnote (c_JE0) and endnote (c_N9Y) settings: where the notes go and when their numbers
        // restart.
        private void c_JE0()
        {
            string position;
            switch (c_U7Q.FootnotePosition)
            {
                case FootnotePosition.BeneathText:
                    position = "beneathText";
                    break;
                case FootnotePosition.DisplayEndOfSection:
                    position = "sectEnd";
                    break;
                default:
                    position = "pageBottom";
                    break;
            }
            c_VGR.WriteStartElement("pos", WordNamespace);
            c_VGR.WriteAttributeString("w", "val", WordNamespace, position);
            c_VGR.WriteEndElement();
            c_VGR.WriteStartElement("numRestart", WordNamespace);
            c_VGR.WriteAttributeString("w", "val", WordNamespace, c_U7Q.RestartIndexForFootnotes == FootnoteNumberingRule.RestartPage ? "eachPage"
                : c_U7Q.RestartIndexForFootnotes == FootnoteNumberingRule.RestartSection ? "eachSect" : "continuous");
            c_VGR.WriteEndElement();
        }

        private void c_N9Y()
        {
            c_VGR.WriteStartElement("pos", WordNamespace);
            c_VGR.WriteAttributeString("w", "val", WordNamespace, c_U7Q.EndnotePosition == EndnotePosition.EndOfSection ? "sectEnd" : "docEnd");
            c_VGR.WriteEndElement();
            c_VGR.WriteStartElement("numRestart", WordNamespace);
            c_VGR.WriteAttributeString("w", "val", WordNamespace, c_U7Q.RestartIndexForEndnote == EndnoteNumberingRule.RestartPage ? "eachPage"
                : c_U7Q.RestartIndexForEndnote == EndnoteNumberingRule.RestartSection ? "eachSect" : "continuous");
            c_VGR.WriteEndElement();
        }

        // A section's note properties, written once its body has written notes (WriteNoteReference sets c_D8Z and endnotesWritten).
        private void c_H9Z(Section section)
        {
            c_VGR.WriteStartElement("footnotePr", WordNamespace);
            c_JE0();
            c_VGR.WriteEndElement();
        }

        private void c_J9Z(Section section)
        {
            c_VGR.WriteStartElement("endnotePr", WordNamespace);
            c_N9Y();
            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// A section's header and footer references: each header or footer with content (or one carrying the
        /// watermark) gets a new relationship id and is registered under its type (RegisterHeaderFooter) for its part.
        /// </summary>
        private void WriteHeaderFooterReferences(HeaderFooterManager headersFooters)
        {
            HeaderFooterType[] types = new HeaderFooterType[]
            {
                HeaderFooterType.EvenHeader, HeaderFooterType.OddHeader, HeaderFooterType.EvenFooter,
                HeaderFooterType.OddFooter, HeaderFooterType.FirstPageHeader, HeaderFooterType.FirstPageFooter
            };
            foreach (HeaderFooterType type in types)
            {
                HeaderFooter headerFooter = headersFooters[type];
                if (headerFooter == null || (headerFooter.c_FTD.Count == 0 && !headerFooter.c_MUW))
                {
                    continue;
                }
                bool isHeader = type == HeaderFooterType.EvenHeader || type == HeaderFooterType.OddHeader
                    || type == HeaderFooterType.FirstPageHeader;
                string id = NextRelationshipId();
                RegisterHeaderFooter(headerFooter, type, id);
                c_VGR.WriteStartElement(isHeader ? "headerReference" : "footerReference", WordNamespace);
                c_VGR.WriteAttributeString("w", "type", WordNamespace, type == HeaderFooterType.EvenHeader || type == HeaderFooterType.EvenFooter
                    ? "even" : type == HeaderFooterType.FirstPageHeader || type == HeaderFooterType.FirstPageFooter ? "first" : "default");
                c_VGR.WriteAttributeString("r", "id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", id);
                c_VGR.WriteEndElement();
            }
        }

        /// <summary>
        /// A section's columns (w:cols): their number, the line between them, and each column's width and the space
        /// after it, in twips; a section with no columns of its own writes the default half-inch space.
        /// </summary>
        private void WriteColumns(ColumnCollection columns, bool lineBetween)
        {
            c_VGR.WriteStartElement("cols", WordNamespace);
            if (columns.Count > 0)
            {
                c_VGR.WriteAttributeString("w", "num", WordNamespace, columns.Count.ToString());
                if (lineBetween)
                {
                    c_VGR.WriteAttributeString("w", "sep", WordNamespace, "1");
                }
                c_VGR.WriteAttributeString("w", "equalWidth", WordNamespace, "0");
                for (int i = 0; i < columns.Count; i++)
                {
                    Column column = columns[i];
                    c_VGR.WriteStartElement("col", WordNamespace);
                    c_VGR.WriteAttributeString("w", "w", WordNamespace, c_EQC(column.Width * 20));
                    c_VGR.WriteAttributeString("w", "space", WordNamespace, c_EQC(column.Space * 20));
                    c_VGR.WriteEndElement();
                }
            }
            else
            {
                c_VGR.WriteAttributeString("w", "space", WordNamespace, "720");
            }
            c_VGR.WriteEndElement();
        }

        // A section's text direction, where it is not the default LeftToRight, by DocTextDirection's values as the
        // readers (ReadTextDirection) and the readable writers (WordWriter's AddTextDirection) map them.
        private void WriteTextDirection(Section section)
        {
            string[] directions = new string[] { null, "lrTb", "tbRl", "tbLrV", "lrTbV", "tbRlV" };
            int direction = (int)section.TextDirection;
            if (direction > 0 && direction < directions.Length)
            {
                c_VGR.WriteStartElement("textDirection", WordNamespace);
                c_VGR.WriteAttributeString("w", "val", WordNamespace, directions[direction]);
                c_VGR.WriteEndElement();
            }
        }

        /// <summary>
        /// The table's grid (positions in twips) made anew from its rows' cell edges where an edge is not on it:
        /// cells resized after reading (117 fits them to the page) leave the grid read, by which LibreOffice lays
        /// the table out and GetGridSpan counts a cell's span.
        /// </summary>
        private void FitGridToCells(Table table)
        {
            List<float> grid = table.Columns;
            List<float> edges = new List<float> { 0f };
            foreach (TableRow row in table.Rows)
            {
                float position = 0f;
                foreach (TableCell cell in row.Cells)
                {
                    if (cell.Width <= 0)
                    {
                        return;
                    }
                    position += (float)Math.Round(cell.Width * 20f);
                    if (!edges.Contains(position))
                    {
                        edges.Add(position);
                    }
                }
            }
            if (grid.Count < 2 || edges.TrueForAll(edge => grid.Exists(at => Math.Abs(at - grid[0] - edge) <= 1f)))
            {
                return;
            }
            edges.Sort();
            grid.Clear();
            grid.AddRange(edges);
        }

        /// <summary>
        /// A table (w:tbl): its properties (style, alignment, indent, cell spacing, borders, cell margins), its
        /// grid, and its rows (w:tr with the row's conditional format, height and header flag) of cells (w:tc
        /// with their properties and body; a cell always holds a paragraph).
        /// </summary>
        private void WriteTable(Table table)
        {
            RowFormat format = table.TableFormat;
            c_VGR.WriteStartElement("tbl", WordNamespace);
            c_VGR.WriteStartElement("tblPr", WordNamespace);
            if (!string.IsNullOrEmpty(table.StyleName))
            {
                c_VGR.WriteStartElement("tblStyle", WordNamespace);
                c_VGR.WriteAttributeString("w", "val", WordNamespace, table.StyleName.Replace(" ", string.Empty));
                c_VGR.WriteEndElement();
            }
            if (format.Bidi)
            {
                c_VGR.WriteStartElement("bidiVisual", WordNamespace);
                c_VGR.WriteEndElement();
            }
            c_VGR.WriteStartElement("tblW", WordNamespace);
            c_VGR.WriteAttributeString("w", "w", WordNamespace, "0");
            c_VGR.WriteAttributeString("w", "type", WordNamespace, "auto");
            c_VGR.WriteEndElement();
            if (format.HorizontalAlignment != RowAlignment.Left)
            {
                c_VGR.WriteStartElement("jc", WordNamespace);
                c_VGR.WriteAttributeString("w", "val", WordNamespace, format.HorizontalAlignment == RowAlignment.Center ? "center" : "right");
                c_VGR.WriteEndElement();
            }
            if (format.CellSpacing > 0)
            {
                c_VGR.WriteStartElement("tblCellSpacing", WordNamespace);
                c_VGR.WriteAttributeString("w", "w", WordNamespace, c_EQC(format.CellSpacing * 20));
                c_VGR.WriteAttributeString("w", "type", WordNamespace, "dxa");
                c_VGR.WriteEndElement();
            }
            if (format.LeftIndent != 0)
            {
                c_VGR.WriteStartElement("tblInd", WordNamespace);
                c_VGR.WriteAttributeString("w", "w", WordNamespace, c_EQC(format.LeftIndent * 20));
                c_VGR.WriteAttributeString("w", "type", WordNamespace, "dxa");
                c_VGR.WriteEndElement();
            }
            c_VGR.WriteStartElement("tblBorders", WordNamespace);
            c_S9Z(format.Borders, 8);
            c_VGR.WriteEndElement();
            c_VGR.WriteStartElement("tblCellMar", WordNamespace);
            WritePaddings(format.Paddings);
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();

            FitGridToCells(table);
            WriteTableGrid(table);

            foreach (TableRow row in table.Rows)
            {
                c_VGR.WriteStartElement("tr", WordNamespace);
                c_VGR.WriteStartElement("trPr", WordNamespace);
                c_HD0(row);
                if (row.Height != 0)
                {
                    c_VGR.WriteStartElement("trHeight", WordNamespace);
                    c_VGR.WriteAttributeString("w", "val", WordNamespace, c_EQC(Math.Abs(row.Height) * 20f));
                    if (row.HeightType == TableRowHeightType.Exactly)
                    {
                        c_VGR.WriteAttributeString("w", "hRule", WordNamespace, "exact");
                    }
                    else if (row.HeightType == TableRowHeightType.AtLeast)
                    {
                        c_VGR.WriteAttributeString("w", "hRule", WordNamespace, "atLeast");
                    }
                    c_VGR.WriteEndElement();
                }
                if (row.IsHeader)
                {
                    c_VGR.WriteStartElement("tblHeader", WordNamespace);
                    c_VGR.WriteEndElement();
                }
                c_VGR.WriteEndElement();
                foreach (TableCell cell in row.Cells)
                {
                    c_VGR.WriteStartElement("tc", WordNamespace);
                    WriteCellProperties(cell.CellFormat);
                    WriteBodyItems(cell.c_FTD, true);
                    if (cell.c_FTD.Count == 0 || !(cell.c_FTD[cell.c_FTD.Count - 1] is Paragraph))
                    {
                        c_VGR.WriteStartElement("p", WordNamespace);
                        c_VGR.WriteEndElement();
                    }
                    c_VGR.WriteEndElement();
                }
                c_VGR.WriteEndElement();
            }
            c_VGR.WriteEndElement();
        }
    }
}
