// Written from its callers (the WordprocessingML writer c_VXA: its styles part, tables and notes in
// 048_ComponentPro/src/c_VXA.cs and ComponentPro/Word/c_VXA.cs): the writer's state and the helpers those parts call,
// which no part of c_VXA holds. Its twins are 049's DocxDocumentWriter (DocxDocumentWriter.CellAndRowProperties.cs, DocxDocumentWriter.ListsAndStyles.cs, DocxDocumentWriter.Tables.cs: the
// same row, cell and table-style writers under other names) and 048's WordWriter (not built: the same fields under
// readable names: writer, xmlns, footnotes/endnotes, hasFootnotes, hasSectionFootnoteSettings, the pending tab
// paragraph).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace ComponentPro.Word
{
    internal partial class c_VXA
    {
        private const string WordprocessingNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>The prefix of the namespace declarations a part's root element carries.</summary>
        private const string c_D8Z = "xmlns";

        /// <summary>The writer of the part being made; StartPart opens it on the part's stream.</summary>
        private XmlWriter writer;

        /// <summary>The document written.</summary>
        private WordDocument wordDocument;

        /// <summary>Set while the styles part is written (WriteStyles).</summary>
        private bool writingStyles;

        /// <summary>
        /// The id the next note reference takes (c_PB0). Footnotes and endnotes share it; 0 and 1 are the separator
        /// and continuation separator notes c_OD0 writes, so the first note is 2.
        /// </summary>
        private int nextNoteId = 2;

        /// <summary>The document has footnotes (hasFootnotes) or endnotes (hasEndnotes): their parts are written.</summary>
        private bool hasFootnotes;
        private bool hasEndnotes;

        /// <summary>
        /// The section being written has footnotes (c_N7Z) or endnotes (c_O7Z), so its section properties take
        /// footnotePr and endnotePr (WriteFootnoteProperties, WriteEndnoteProperties).
        /// </summary>
        private bool c_N7Z;
        private bool c_O7Z;

        /// <summary>The footnotes and endnotes by the id their references carry; created on first use.</summary>
        private Dictionary<int, Footnote> c_ELY;
        private Dictionary<int, Footnote> c_FLY;

        /// <summary>
        /// The ids the kept endnote (c_LMY) and footnote (c_NMY) nodes of the document (EndnoteNodes, FootnoteNodes)
        /// take in the notes part, one per node in the same order (c_PD0).
        /// </summary>
        private List<int> c_LMY = new List<int>();
        private List<int> c_NMY = new List<int>();

        /// <summary>
        /// A paragraph held back to go before, or (with pendingIntoNext set) its first item into, the next body item
        /// (c_Z8Z).
        /// </summary>
        private Paragraph pendingParagraph;
        private bool pendingIntoNext;

        /// <summary>The id of the next revision mark (c_UC0).</summary>
        private int revisionId;

        /// <summary>The paragraph style whose properties WriteStyle has WriteParagraphProperties write (with its numbering), or null.</summary>
        private ParagraphStyle numberingStyle;

        /// <summary>The ids bookmarkStart and bookmarkEnd share, by bookmark name (WriteBodyItem).</summary>
        private Dictionary<string, int> bookmarkIds = new Dictionary<string, int>();

        internal c_VXA(WordDocument document)
        {
            wordDocument = document;
        }

        private Dictionary<int, Footnote> c_LSW
        {
            get
            {
                if (c_ELY == null)
                    c_ELY = new Dictionary<int, Footnote>();
                return c_ELY;
            }
        }

        private Dictionary<int, Footnote> c_NSW
        {
            get
            {
                if (c_FLY == null)
                    c_FLY = new Dictionary<int, Footnote>();
                return c_FLY;
            }
        }

        /// <summary>
        /// Opens writer on a part's stream. The declaration is written as a processing instruction so that it carries
        /// standalone="yes".
        /// </summary>
        private void StartPart(Stream stream)
        {
            writer = new XmlTextWriter(stream, Encoding.UTF8);
            writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"");
        }

        /// <summary>A measure (twips, fiftieths of a percent) rounded to a whole number, in the invariant culture.</summary>
        private string ToMeasureString(float value)
        {
            return ((int)Math.Round(value)).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Opens a revision mark (ins, del, ...) with its id and author; the caller closes it.</summary>
        private void c_UC0(string elementName)
        {
            writer.WriteStartElement(elementName, WordprocessingNamespace);
            writer.WriteAttributeString("id", WordprocessingNamespace, (revisionId++).ToString(CultureInfo.InvariantCulture));
            string author = wordDocument.BuiltinDocumentProperties != null ? wordDocument.BuiltinDocumentProperties.Author : string.Empty;
            writer.WriteAttributeString("author", WordprocessingNamespace, author ?? string.Empty);
        }

        /// <summary>True when the document has its own normal table style, so the fallback one is not written.</summary>
        private bool c_PBZ()
        {
            foreach (string name in new string[] { "Normal Table", "Table Normal", "NormalTable", "TableNormal" })
            {
                if (wordDocument.Styles.FindByName(name) != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The numId of a list format: the position of its list style among the document's list styles, from 1
        /// (the numbering part numbers them in that order).
        /// </summary>
        private int c_QAZ(ListFormat listFormat)
        {
            int listId = 0;
            foreach (ListStyle listStyle in listFormat.Document.ListStyles)
            {
                if (listStyle.Name == listFormat.CustomStyleName)
                    break;
                listId++;
            }
            return listId + 1;
        }

        /// <summary>Writes numPr; -1 leaves out the level (ilvl) or the list (numId).</summary>
        private void c_Y7W(int listId, int level)
        {
            writer.WriteStartElement("numPr", WordprocessingNamespace);
            if (level != -1)
                WriteValueElement("ilvl", level.ToString(CultureInfo.InvariantCulture));
            if (listId != -1)
                WriteValueElement("numId", listId.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a run's properties (rPr) the format itself sets (IsSet; what it inherits is left to its style and
        /// the document defaults), in schema order: character style, fonts, toggles (written off too where the format
        /// turns one off), colour, spacing, position, sizes in half points, underline, shading, vertical alignment.
        /// A null format writes nothing.
        /// </summary>
        private void WriteRunProperties(CharacterFormat format)
        {
            if (format == null)
                return;
            writer.WriteStartElement("rPr", WordprocessingNamespace);
            if (!string.IsNullOrEmpty(format.CharStyleName))
                WriteValueElement("rStyle", GetStyleId(format.CharStyleName));
            if (format.IsSet(2) || format.IsSet(68) || format.IsSet(69) || format.IsSet(61))
            {
                // The ASCII and complex-script fonts fall back on the run's font; the East Asian one is written
                // only when set.
                writer.WriteStartElement("rFonts", WordprocessingNamespace);
                string ascii = format.IsSet(68) ? format.FontNameAscii : format.FontName;
                if (!string.IsNullOrEmpty(ascii))
                {
                    writer.WriteAttributeString("ascii", WordprocessingNamespace, ascii);
                    writer.WriteAttributeString("hAnsi", WordprocessingNamespace, ascii);
                }
                if (format.IsSet(69) && !string.IsNullOrEmpty(format.FontNameFarEast))
                    writer.WriteAttributeString("eastAsia", WordprocessingNamespace, format.FontNameFarEast);
                string complex = format.IsSet(61) ? format.FontNameBidi : format.FontName;
                if (!string.IsNullOrEmpty(complex))
                    writer.WriteAttributeString("cs", WordprocessingNamespace, complex);
                writer.WriteEndElement();
            }
            WriteSetToggle(format, 4, "b", format.Bold);
            WriteSetToggle(format, 59, "bCs", format.BoldBidi);
            WriteSetToggle(format, 5, "i", format.Italic);
            WriteSetToggle(format, 60, "iCs", format.ItalicBidi);
            WriteSetToggle(format, 54, "caps", format.AllCaps);
            WriteSetToggle(format, 55, "smallCaps", format.SmallCaps);
            WriteSetToggle(format, 6, "strike", format.Strikeout);
            WriteSetToggle(format, 14, "dstrike", format.DoubleStrike);
            WriteSetToggle(format, 53, "vanish", format.Hidden);
            if (format.IsSet(1))
                WriteValueElement("color", format.TextColor.IsEmpty ? "auto" : ColorHandler.ConvertFromColor(format.TextColor));
            if (format.IsSet(18))
                WriteValueElement("spacing", ToMeasureString(format.CharacterSpacing * 20));
            if (format.IsSet(11))
                WriteValueElement("position", ToMeasureString(format.Position * 2));
            if (format.IsSet(3))
                WriteValueElement("sz", ToMeasureString(format.FontSize * 2));
            if (format.IsSet(62))
                WriteValueElement("szCs", ToMeasureString(format.FontSizeBidi * 2));
            if (format.IsSet(7))
                WriteValueElement("u", UnderlineText(format.UnderlineStyle));
            if (format.IsSet(9) && !format.TextBackgroundColor.IsEmpty)
            {
                writer.WriteStartElement("shd", WordprocessingNamespace);
                writer.WriteAttributeString("val", WordprocessingNamespace, "clear");
                writer.WriteAttributeString("color", WordprocessingNamespace, "auto");
                writer.WriteAttributeString("fill", WordprocessingNamespace, ColorHandler.ConvertFromColor(format.TextBackgroundColor));
                writer.WriteEndElement();
            }
            if (format.IsSet(10))
            {
                switch (format.SubSuperScript)
                {
                    case SubSuperScript.SuperScript: WriteValueElement("vertAlign", "superscript"); break;
                    case SubSuperScript.SubScript: WriteValueElement("vertAlign", "subscript"); break;
                    default: WriteValueElement("vertAlign", "baseline"); break;
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the paragraph properties the format itself sets (IsSet) inside the pPr the caller opened, in
        /// schema order: keep with next, keep lines, page break before, widow control, the paragraph's or style's
        /// list (numPr; a style's through WriteStyleNumbering), right-to-left, spacing (twips; a multiple in 240ths
        /// of a line), indentation and alignment.
        /// </summary>
        private void WriteParagraphProperties(ParagraphFormat format, Paragraph paragraph)
        {
            if (format == null)
                return;
            WriteSetToggle(format, ParagraphFormat.c_EDZ, "keepNext", format.KeepFollow);
            WriteSetToggle(format, ParagraphFormat.c_FDZ, "keepLines", format.Keep);
            WriteSetToggle(format, ParagraphFormat.c_GDZ, "pageBreakBefore", format.PageBreakBefore);
            WriteSetToggle(format, ParagraphFormat.c_KDZ, "widowControl", format.WidowControl);
            if (paragraph != null && paragraph.ListFormat.CurrentListStyle != null)
                c_Y7W(c_QAZ(paragraph.ListFormat), paragraph.ListFormat.ListLevelNumber);
            else if (paragraph == null && numberingStyle != null)
                WriteStyleNumbering(numberingStyle);
            WriteSetToggle(format, ParagraphFormat.c_NEY, "bidi", format.Bidi);

            bool before = format.IsSet(ParagraphFormat.c_AEZ);
            bool after = format.IsSet(ParagraphFormat.c_CEZ);
            bool line = format.IsSet(ParagraphFormat.c_EEZ) && format.LineSpacing > 0;
            if (before || after || line)
            {
                writer.WriteStartElement("spacing", WordprocessingNamespace);
                if (before)
                    writer.WriteAttributeString("before", WordprocessingNamespace, ToMeasureString(format.BeforeSpacing * 20));
                if (after)
                    writer.WriteAttributeString("after", WordprocessingNamespace, ToMeasureString(format.AfterSpacing * 20));
                if (line)
                {
                    // A multiple counts points of a 12-point line: 12 is single spacing, 240 in the markup.
                    writer.WriteAttributeString("line", WordprocessingNamespace, ToMeasureString(format.LineSpacing * 20));
                    writer.WriteAttributeString("lineRule", WordprocessingNamespace,
                        format.LineSpacingRule == LineSpacingRule.Multiple ? "auto" : format.LineSpacingRule == LineSpacingRule.Exactly ? "exact" : "atLeast");
                }
                writer.WriteEndElement();
            }

            bool left = format.IsSet(ParagraphFormat.c_UBZ);
            bool right = format.IsSet(ParagraphFormat.c_YDZ);
            bool first = format.IsSet(ParagraphFormat.c_ZDZ);
            if (left || right || first)
            {
                writer.WriteStartElement("ind", WordprocessingNamespace);
                if (left)
                    writer.WriteAttributeString("left", WordprocessingNamespace, ToMeasureString(format.LeftIndent * 20));
                if (right)
                    writer.WriteAttributeString("right", WordprocessingNamespace, ToMeasureString(format.RightIndent * 20));
                if (first && format.FirstLineIndent >= 0)
                    writer.WriteAttributeString("firstLine", WordprocessingNamespace, ToMeasureString(format.FirstLineIndent * 20));
                else if (first)
                    writer.WriteAttributeString("hanging", WordprocessingNamespace, ToMeasureString(-format.FirstLineIndent * 20));
                writer.WriteEndElement();
            }

            if (format.IsSet(ParagraphFormat.c_WDZ))
            {
                switch (format.HorizontalAlignment)
                {
                    case HorizontalAlignment.Center: WriteValueElement("jc", "center"); break;
                    case HorizontalAlignment.Right: WriteValueElement("jc", "right"); break;
                    case HorizontalAlignment.Justify: WriteValueElement("jc", "both"); break;
                    default: WriteValueElement("jc", "left"); break;
                }
            }
        }

        /// <summary>
        /// Writes a body item: a table through WriteTable, a paragraph with its properties and runs (text, tabs, breaks,
        /// symbols, note references) and bookmarks. A paragraph whose format breaks the page after it hands the break
        /// on first (c_HC0).
        /// </summary>
        private void WriteBodyItem(BodyItem item, bool isNested)
        {
            if (item is Table)
            {
                WriteTable(item as Table);
                return;
            }
            Paragraph paragraph = item as Paragraph;
            if (paragraph == null)
                return;
            if (paragraph.ParagraphFormat.PageBreakAfter)
                c_HC0(paragraph);

            writer.WriteStartElement("p", WordprocessingNamespace);
            writer.WriteStartElement("pPr", WordprocessingNamespace);
            if (!string.IsNullOrEmpty(paragraph.StyleName))
                WriteValueElement("pStyle", GetStyleId(paragraph.StyleName));
            WriteParagraphProperties(paragraph.ParagraphFormat, paragraph);
            WriteRunProperties(paragraph.ParagraphBreakFormat);
            writer.WriteEndElement();

            foreach (ParagraphItem paragraphItem in paragraph.Items)
            {
                if (paragraphItem is Footnote)
                {
                    c_PB0(paragraphItem as Footnote);
                }
                else if (paragraphItem is TextRange)
                {
                    TextRange textRange = paragraphItem as TextRange;
                    writer.WriteStartElement("r", WordprocessingNamespace);
                    WriteRunProperties(textRange.CharacterFormat);
                    string[] parts = (textRange.Text ?? string.Empty).Split('\t');
                    for (int i = 0; i < parts.Length; i++)
                    {
                        if (i > 0)
                        {
                            writer.WriteStartElement("tab", WordprocessingNamespace);
                            writer.WriteEndElement();
                        }
                        if (parts[i].Length > 0)
                        {
                            writer.WriteStartElement("t", WordprocessingNamespace);
                            writer.WriteAttributeString("xml", "space", null, "preserve");
                            writer.WriteString(parts[i]);
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }
                else if (paragraphItem is Symbol)
                {
                    // The character as "F0" and its code in upper-case hex: 0x2A is "F02A".
                    Symbol symbol = paragraphItem as Symbol;
                    writer.WriteStartElement("r", WordprocessingNamespace);
                    WriteRunProperties(symbol.CharacterFormat);
                    writer.WriteStartElement("sym", WordprocessingNamespace);
                    writer.WriteAttributeString("font", WordprocessingNamespace, symbol.FontName);
                    writer.WriteAttributeString("char", WordprocessingNamespace, "F0" + Convert.ToString(symbol.CharacterCode, 16).ToUpper());
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                else if (paragraphItem is BookmarkStart || paragraphItem is BookmarkEnd)
                {
                    bool start = paragraphItem is BookmarkStart;
                    string name = start ? (paragraphItem as BookmarkStart).Name : (paragraphItem as BookmarkEnd).Name;
                    int id;
                    if (!bookmarkIds.TryGetValue(name, out id))
                    {
                        id = bookmarkIds.Count;
                        bookmarkIds.Add(name, id);
                    }
                    writer.WriteStartElement(start ? "bookmarkStart" : "bookmarkEnd", WordprocessingNamespace);
                    writer.WriteAttributeString("id", WordprocessingNamespace, id.ToString(CultureInfo.InvariantCulture));
                    if (start)
                        writer.WriteAttributeString("name", WordprocessingNamespace, name);
                    writer.WriteEndElement();
                }
                else if (paragraphItem is Break)
                {
                    writer.WriteStartElement("r", WordprocessingNamespace);
                    writer.WriteStartElement("br", WordprocessingNamespace);
                    switch ((paragraphItem as Break).BreakType)
                    {
                        case BreakType.PageBreak:
                            writer.WriteAttributeString("type", WordprocessingNamespace, "page");
                            break;
                        case BreakType.ColumnBreak:
                            writer.WriteAttributeString("type", WordprocessingNamespace, "column");
                            break;
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// After the item before index is written: a held-back paragraph (pendingParagraph) goes into the items, its
        /// first item into the next paragraph when pendingIntoNext asks so, else the paragraph itself before the next
        /// item (or at the end).
        /// Both are cleared, so a second call does nothing.
        /// </summary>
        private void c_Z8Z(BodyItemCollection items, int index)
        {
            if (pendingParagraph == null)
                return;
            BodyItem next = index < items.Count ? items[index] : null;
            if (pendingIntoNext && next is Paragraph)
            {
                (next as Paragraph).Items.Insert(0, pendingParagraph.Items[0]);
            }
            else
            {
                Paragraph copy = pendingParagraph.Clone() as Paragraph;
                if (next != null)
                    items.Insert(index, copy);
                else
                    items.Add(copy);
            }
            pendingParagraph = null;
            pendingIntoNext = false;
        }

        /// <summary>
        /// Gives the cell's last paragraph mark the cell's original revisions it lacks (by revision id); nothing when
        /// either side has none.
        /// </summary>
        private void c_YSY(CharacterFormat paragraphMarkFormat, CharacterFormat cellFormat)
        {
            SprmList markRevisions = paragraphMarkFormat.c_NTW;
            SprmList cellRevisions = cellFormat == null ? null : cellFormat.c_NTW;
            if (markRevisions == null || cellRevisions == null)
                return;
            for (int i = 0, count = cellRevisions.Count; i < count; i++)
            {
                c_Y5A revision = cellRevisions.c_VTY(i);
                if (markRevisions[revision.RevisionId] == null)
                    markRevisions.c_XTY.Add(revision);
            }
        }

        /// <summary>
        /// Writes the table properties (inside tblPr, or a row's tblPrEx, which has no table) in schema order: style,
        /// floating position, right-to-left and width (c_MC0; a table's only), alignment, cell spacing, indent,
        /// borders, shading and cell margins.
        /// </summary>
        private void c_KC0(RowFormat format, Table table)
        {
            if (table != null)
            {
                if (!string.IsNullOrEmpty(table.StyleName))
                    WriteValueElement("tblStyle", GetStyleId(table.StyleName));
                if (format.WrapTextAround)
                    c_GD0(format.Positioning);
                if (format.Bidi)
                {
                    writer.WriteStartElement("bidiVisual", WordprocessingNamespace);
                    writer.WriteEndElement();
                }
                c_MC0(table);
            }
            // In a right-to-left table the sides swap: Right is written as "left", the default as "right".
            switch (format.HorizontalAlignment)
            {
                case RowAlignment.Right: WriteValueElement("jc", format.Bidi ? "left" : "right"); break;
                case RowAlignment.Center: WriteValueElement("jc", "center"); break;
                default: WriteValueElement("jc", format.Bidi ? "right" : "left"); break;
            }
            if (format.CellSpacing > 0)
                WritePadding("tblCellSpacing", format.CellSpacing);
            if (format.LeftIndent != 0)
                WritePadding("tblInd", format.LeftIndent);
            writer.WriteStartElement("tblBorders", WordprocessingNamespace);
            WriteBorders(format.Borders, true);
            writer.WriteEndElement();
            WriteShading(format.BackColor, Color.Empty, format.TextureStyle);
            if (!format.Paddings.IsPaddingEmpty)
            {
                writer.WriteStartElement("tblCellMar", WordprocessingNamespace);
                WritePaddings(format.Paddings);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes tblGrid: one gridCol per column, the gap between neighbouring grid positions (twips). A table with
        /// no grid of its own takes the cell edges of its rows (GetCellEdges).
        /// </summary>
        private void WriteTableGrid(Table table)
        {
            List<float> positions = table.c_NXA;
            if (positions.Count == 0)
            {
                positions = GetCellEdges(table);
                positions.Insert(0, 0f);
            }
            writer.WriteStartElement("tblGrid", WordprocessingNamespace);
            for (int i = 1; i < positions.Count; i++)
            {
                writer.WriteStartElement("gridCol", WordprocessingNamespace);
                writer.WriteAttributeString("w", WordprocessingNamespace, ToMeasureString(positions[i] - positions[i - 1]));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the row's cnfStyle (first and last row, horizontal bands) when the table's style has conditional
        /// formats; each flag also needs the table's switch. Nothing when no flag is set.
        /// </summary>
        private void c_SC0(TableRow row)
        {
            Table table = row.c_MOW;
            if (string.IsNullOrEmpty(table.StyleName))
                return;
            c_A1A style = wordDocument.Styles.FindByName(table.StyleName) as c_A1A;
            if (style == null || style.ConditionalStyles.Count == 0)
                return;
            int rowIndex = row.GetRowIndex();
            int last = table.Rows.Count - 1;
            bool firstRow = false, lastRow = false, oddBand = false, evenBand = false;
            foreach (TableStyleOverrideType type in style.ConditionalStyles.Keys)
            {
                switch (type)
                {
                    case TableStyleOverrideType.A: firstRow = rowIndex == 0 && table.ApplyFirstRowFormat; break;
                    // A one-row table's row is a first row, never a last row.
                    case TableStyleOverrideType.B: lastRow = rowIndex != 0 && rowIndex == last && table.ApplyLastRowFormat; break;
                    case TableStyleOverrideType.C: oddBand = rowIndex != last && rowIndex % 2 == 1 && table.ApplyHorizontalBandingFormat; break;
                    case TableStyleOverrideType.D: evenBand = rowIndex != 0 && rowIndex != last && rowIndex % 2 == 0 && table.ApplyHorizontalBandingFormat; break;
                }
            }
            if (!firstRow && !lastRow && !oddBand && !evenBand)
                return;
            string f = firstRow ? "1" : "0", l = lastRow ? "1" : "0", o = oddBand ? "1" : "0", e = evenBand ? "1" : "0";
            writer.WriteStartElement("cnfStyle", WordprocessingNamespace);
            writer.WriteAttributeString("w", "val", WordprocessingNamespace, f + l + "0000" + o + e + "0000");
            writer.WriteAttributeString("w", "firstRow", WordprocessingNamespace, f);
            writer.WriteAttributeString("w", "lastRow", WordprocessingNamespace, l);
            writer.WriteAttributeString("w", "oddHBand", WordprocessingNamespace, o);
            writer.WriteAttributeString("w", "evenHBand", WordprocessingNamespace, e);
            writer.WriteEndElement();
        }

        /// <summary>Copies the row properties kept as read (unknown trPr elements) into trPr as they are.</summary>
        private void WriteKeptRowProperties(RowFormat format)
        {
            foreach (Stream stream in format.DirectCharacterProps)
            {
                stream.Position = 0;
                XmlReader reader = XmlReader.Create(stream);
                reader.MoveToContent();
                writer.WriteNode(reader, false);
            }
        }

        /// <summary>
        /// Writes a cell's properties (tcPr): width, grid span, merges, borders, shading, no-wrap, margins, text
        /// direction, fit text and vertical alignment.
        /// </summary>
        private void c_XC0(CellFormat format)
        {
            TableCell cell = format.c_XMW as TableCell;
            writer.WriteStartElement("tcPr", WordprocessingNamespace);
            if (cell != null)
            {
                WritePadding("tcW", cell.Width);
                // A cell with no span of its own has it worked out from its width over the table's grid (GetGridSpan,
                // which keeps it in the cell for the cells after it). The columns the row's gridBefore already
                // covers are taken off.
                int span = cell.GridSpan > 1 ? cell.GridSpan : GetGridSpan(cell);
                int skipped = Math.Max(0, c_YTY(cell.OwnerRow) - cell.c_GMW());
                if (span - skipped > 1)
                    WriteValueElement("gridSpan", (span - skipped).ToString(CultureInfo.InvariantCulture));
            }
            WriteMerge("hMerge", format.HorizontalMerge);
            WriteMerge("vMerge", format.VerticalMerge);
            writer.WriteStartElement("tcBorders", WordprocessingNamespace);
            WriteBorders(format.Borders, false);
            writer.WriteEndElement();
            WriteShading(format.BackColor, format.ForeColor, format.TextureStyle);
            if (!format.TextWrap)
            {
                writer.WriteStartElement("noWrap", WordprocessingNamespace);
                writer.WriteEndElement();
            }
            if (!format.SamePaddingsAsTable)
            {
                writer.WriteStartElement("tcMar", WordprocessingNamespace);
                WritePaddings(format.Paddings);
                writer.WriteEndElement();
            }
            switch (format.TextDirection)
            {
                case TextDirection.VerticalBottomToTop: WriteValueElement("textDirection", "btLr"); break;
                case TextDirection.VerticalTopToBottom: WriteValueElement("textDirection", "tbRl"); break;
            }
            WriteToggle("tcFitText", format.FitText);
            WriteVerticalAlignment(format.VerticalAlignment);
            writer.WriteEndElement();
        }

        /// <summary>A table style's table properties (tblPr): band sizes, alignment, spacing, indent, borders, shading, margins.</summary>
        private void WriteTableStyleTableProperties(TableStyleTableFormat format)
        {
            writer.WriteStartElement("tblPr", WordprocessingNamespace);
            if (format.IsSet(5))
                WriteValueElement("tblStyleRowBandSize", format.c_BDY.ToString(CultureInfo.InvariantCulture));
            if (format.IsSet(4))
                WriteValueElement("tblStyleColBandSize", format.c_DDY.ToString(CultureInfo.InvariantCulture));
            if (format.IsSet(9))
                WriteValueElement("jc", format.c_PZW == RowAlignment.Right ? "right" : format.c_PZW == RowAlignment.Center ? "center" : "left");
            if (format.IsSet(6))
                WritePadding("tblCellSpacing", format.c_EDY);
            if (format.IsSet(7))
                WritePadding("tblInd", format.c_FDY);
            if (format.IsSet(1) && !format.c_N4X.c_LVX)
            {
                writer.WriteStartElement("tblBorders", WordprocessingNamespace);
                WriteBorders(format.c_N4X, true);
                writer.WriteEndElement();
            }
            if (format.IsSet(10) || format.IsSet(11) || format.IsSet(12))
                WriteShading(format.c_AAL, format.c_WUN, format.c_AWX);
            if (format.IsSet(3) && !format.c_GDY.c_LVX)
            {
                writer.WriteStartElement("tblCellMar", WordprocessingNamespace);
                WritePaddings(format.c_GDY);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>A table style's row properties (trPr): hidden, header, cannot split, cell spacing, alignment.</summary>
        private void WriteTableStyleRowProperties(TableStyleRowFormat format)
        {
            writer.WriteStartElement("trPr", WordprocessingNamespace);
            WriteToggle("hidden", format.c_KDY);
            WriteToggle("tblHeader", format.c_MDY);
            WriteToggle("cantSplit", !format.c_LDY);
            if (format.IsSet(1))
                WritePadding("tblCellSpacing", format.c_EDY);
            if (format.IsSet(5))
                WriteValueElement("jc", format.c_PZW == RowAlignment.Right ? "right" : format.c_PZW == RowAlignment.Center ? "center" : "left");
            writer.WriteEndElement();
        }

        /// <summary>
        /// A table style's cell properties (tcPr): shading, no-wrap, margins, vertical alignment; the schema gives the
        /// whole style's tcPr no borders (the table's borders are its tblBorders).
        /// </summary>
        private void WriteTableStyleCellProperties(TableStyleCellFormat format)
        {
            WriteStyleCellProperties(format, false);
        }

        // A table style's or one of its conditional formats' cell properties; only the latter take borders.
        private void WriteStyleCellProperties(TableStyleCellFormat format, bool borders)
        {
            writer.WriteStartElement("tcPr", WordprocessingNamespace);
            if (borders && format.IsSet(1) && !format.c_N4X.c_LVX)
            {
                writer.WriteStartElement("tcBorders", WordprocessingNamespace);
                WriteBorders(format.c_N4X, false);
                writer.WriteEndElement();
            }
            if (format.IsSet(6) || format.IsSet(7) || format.IsSet(8))
                WriteShading(format.c_AAL, format.c_WUN, format.c_AWX);
            WriteToggle("noWrap", !format.c_NDY);
            if (format.IsSet(3) && !format.c_GDY.c_LVX)
            {
                writer.WriteStartElement("tcMar", WordprocessingNamespace);
                WritePaddings(format.c_GDY);
                writer.WriteEndElement();
            }
            WriteVerticalAlignment(format.c_QZW);
            writer.WriteEndElement();
        }

        /// <summary>One conditional format of a table style (tblStylePr): the part it formats and its properties.</summary>
        private void c_JE0(TableStyleOverrideType type, ConditionalTableStyle conditionalStyle)
        {
            writer.WriteStartElement("w", "tblStylePr", WordprocessingNamespace);
            writer.WriteAttributeString("type", WordprocessingNamespace, ConditionText(type));
            if (!conditionalStyle.c_VCY.c_LVX)
            {
                writer.WriteStartElement("pPr", WordprocessingNamespace);
                WriteParagraphProperties(conditionalStyle.c_VCY, null);
                writer.WriteEndElement();
            }
            if (!conditionalStyle.CharacterFormat.c_LVX)
                WriteRunProperties(conditionalStyle.CharacterFormat);
            if (!conditionalStyle.c_LCY.c_LVX)
                WriteTableStyleTableProperties(conditionalStyle.c_LCY);
            if (!conditionalStyle.c_OCY.c_LVX)
                WriteTableStyleRowProperties(conditionalStyle.c_OCY);
            if (!conditionalStyle.c_QCY.c_LVX)
                WriteStyleCellProperties(conditionalStyle.c_QCY, true);
            writer.WriteEndElement();
        }

        // ST_TblStyleOverrideType of a table part; an unknown one gives an empty type.
        private static string ConditionText(TableStyleOverrideType type)
        {
            switch (type)
            {
                case TableStyleOverrideType.A: return "firstRow";
                case TableStyleOverrideType.B: return "lastRow";
                case TableStyleOverrideType.C: return "band1Horz";
                case TableStyleOverrideType.D: return "band2Horz";
                case TableStyleOverrideType.E: return "firstCol";
                case TableStyleOverrideType.F: return "lastCol";
                case TableStyleOverrideType.G: return "band1Vert";
                case TableStyleOverrideType.H: return "band2Vert";
                case TableStyleOverrideType.J: return "neCell";
                case TableStyleOverrideType.K: return "nwCell";
                case TableStyleOverrideType.L: return "swCell";
                case TableStyleOverrideType.M: return "seCell";
            }
            return string.Empty;
        }

        // The id a style is written under (WriteStyle's rule): the key the document read it under, else its name
        // without spaces.
        private string GetStyleId(string name)
        {
            foreach (KeyValuePair<string, string> pair in wordDocument.NameMap)
            {
                if (pair.Value == name)
                    return pair.Key;
            }
            return (name == "Normal Table" ? "TableNormal" : name).Replace(" ", string.Empty);
        }

        private void WriteToggle(string elementName, bool on)
        {
            if (on)
            {
                writer.WriteStartElement(elementName, WordprocessingNamespace);
                writer.WriteEndElement();
            }
        }

        // A toggle the format sets: on as the bare element, off with val 0.
        private void WriteSetToggle(FormatBase format, int key, string elementName, bool on)
        {
            if (!format.IsSet(key))
                return;
            writer.WriteStartElement(elementName, WordprocessingNamespace);
            if (!on)
                writer.WriteAttributeString("w", "val", WordprocessingNamespace, "0");
            writer.WriteEndElement();
        }

        private void WriteMerge(string elementName, CellMerge merge)
        {
            if (merge == CellMerge.None)
                return;
            writer.WriteStartElement(elementName, WordprocessingNamespace);
            if (merge == CellMerge.Start)
                writer.WriteAttributeString("w", "val", WordprocessingNamespace, "restart");
            else if (merge == CellMerge.Continue)
                writer.WriteAttributeString("w", "val", WordprocessingNamespace, "continue");
            writer.WriteEndElement();
        }

        private void WriteVerticalAlignment(VerticalAlignment alignment)
        {
            switch (alignment)
            {
                case VerticalAlignment.Top: WriteValueElement("vAlign", "top"); break;
                case VerticalAlignment.Middle: WriteValueElement("vAlign", "center"); break;
                case VerticalAlignment.Bottom: WriteValueElement("vAlign", "bottom"); break;
            }
        }

        /// <summary>
        /// The sides of a border collection that have a line (top, left, bottom, right, and for a table the inside
        /// lines): style, width in eighths of a point, space in points, colour.
        /// </summary>
        private void WriteBorders(BorderCollection borders, bool inside)
        {
            WriteBorder("top", borders.Top);
            WriteBorder("left", borders.Left);
            WriteBorder("bottom", borders.Bottom);
            WriteBorder("right", borders.Right);
            if (inside)
            {
                WriteBorder("insideH", borders.Horizontal);
                WriteBorder("insideV", borders.Vertical);
            }
        }

        private void WriteBorder(string elementName, Border border)
        {
            if (border == null || !border.IsBorderDefined)
                return;
            writer.WriteStartElement(elementName, WordprocessingNamespace);
            writer.WriteAttributeString("val", WordprocessingNamespace, BorderText(border.BorderType));
            writer.WriteAttributeString("sz", WordprocessingNamespace, ToMeasureString(border.LineWidth * 8));
            writer.WriteAttributeString("space", WordprocessingNamespace, ToMeasureString(border.Space));
            writer.WriteAttributeString("color", WordprocessingNamespace, border.Color.IsEmpty ? "auto" : ColorHandler.ConvertFromColor(border.Color));
            writer.WriteEndElement();
        }

        // ST_Border of the common line styles; others are written as a single line.
        private static string BorderText(BorderStyle style)
        {
            switch (style)
            {
                case BorderStyle.None: return "none";
                case BorderStyle.Cleared: return "nil";
                case BorderStyle.Double: return "double";
                case BorderStyle.Triple: return "triple";
                case BorderStyle.Thick: return "thick";
                case BorderStyle.Dot: return "dotted";
                case BorderStyle.DashLargeGap: return "dashed";
                case BorderStyle.DashSmallGap: return "dashSmallGap";
                case BorderStyle.DotDash: return "dotDash";
                case BorderStyle.DotDotDash: return "dotDotDash";
                case BorderStyle.Wave: return "wave";
                case BorderStyle.DoubleWave: return "doubleWave";
            }
            return "single";
        }

        /// <summary>Cell margins (top, left, bottom, right) in twips.</summary>
        private void WritePaddings(Paddings paddings)
        {
            WritePadding("top", paddings.Top);
            WritePadding("left", paddings.Left);
            WritePadding("bottom", paddings.Bottom);
            WritePadding("right", paddings.Right);
        }

        // An element with a length in twips (w, type dxa): a cell margin, and as well a cell spacing, an indent, a width.
        private void WritePadding(string elementName, float points)
        {
            writer.WriteStartElement(elementName, WordprocessingNamespace);
            writer.WriteAttributeString("w", WordprocessingNamespace, ToMeasureString(points * 20));
            writer.WriteAttributeString("type", WordprocessingNamespace, "dxa");
            writer.WriteEndElement();
        }

        /// <summary>
        /// A shd element when there is a fill, a pattern colour or a pattern: white is written as "auto"; a solid
        /// pattern as "solid", no pattern as "clear", any other as "pct50".
        /// </summary>
        private void WriteShading(Color fill, Color color, TextureStyle texture)
        {
            if (fill.IsEmpty && color.IsEmpty && texture == TextureStyle.TextureNone)
                return;
            writer.WriteStartElement("shd", WordprocessingNamespace);
            writer.WriteAttributeString("w", "val", WordprocessingNamespace,
                texture == TextureStyle.TextureNone ? "clear" : texture == TextureStyle.TextureSolid ? "solid" : "pct50");
            if (!color.IsEmpty)
                writer.WriteAttributeString("color", WordprocessingNamespace, color.Name == "ffffff" ? "auto" : ColorHandler.ConvertFromColor(color));
            if (!fill.IsEmpty)
                writer.WriteAttributeString("fill", WordprocessingNamespace, fill.Name == "ffffff" ? "auto" : ColorHandler.ConvertFromColor(fill));
            writer.WriteEndElement();
        }

        // ST_Underline's name for the style.
        private static string UnderlineText(UnderlineStyle style)
        {
            switch (style)
            {
                case UnderlineStyle.None: return "none";
                case UnderlineStyle.Words: return "words";
                case UnderlineStyle.Double: return "double";
                case UnderlineStyle.Dotted: return "dotted";
                case UnderlineStyle.Thick: return "thick";
                case UnderlineStyle.Dash: return "dash";
                case UnderlineStyle.DotDash: return "dotDash";
                case UnderlineStyle.DotDotDash: return "dotDotDash";
                case UnderlineStyle.Wavy: return "wave";
            }
            return "single";
        }
    }
}
