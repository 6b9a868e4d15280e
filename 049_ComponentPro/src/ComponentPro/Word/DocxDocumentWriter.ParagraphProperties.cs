// Written from its callers (the Word 2010 writer DocxDocumentWriter, for paragraphs, list levels, styles and headers/footers): the
// properties inside a w:pPr the caller opened, which no part of DocxDocumentWriter writes.
using System.Globalization;

namespace ComponentPro.Word
{
    internal partial class DocxDocumentWriter
    {
        /// <summary>
        /// Writes the paragraph properties the format itself sets (IsSet; inherited values are left to the style and
        /// defaults they come from) in the order the schema wants them: keep with next, keep lines, page break before,
        /// widow control, the paragraph's (or the style's, SaveStyle's numberingStyle) list numbering, tab stops, right-to-left, spacing (before, after and line,
        /// in twips; a multiple line spacing in 240ths of a line), indentation (left, right, first line or hanging)
        /// and alignment.
        /// </summary>
        private void SaveParagraphProperties(ParagraphFormat format, Paragraph paragraph)
        {
            if (format == null)
                return;
            WriteSetToggle(format, ParagraphFormat.c_EDZ, "keepNext", format.KeepFollow);
            WriteSetToggle(format, ParagraphFormat.c_FDZ, "keepLines", format.Keep);
            WriteSetToggle(format, ParagraphFormat.c_GDZ, "pageBreakBefore", format.PageBreakBefore);
            WriteSetToggle(format, ParagraphFormat.c_KDZ, "widowControl", format.WidowControl);
            if (paragraph != null)
            {
                saveNumbering(paragraph);
            }
            else if (numberingStyle != null)
            {
                saveStyleNumbering(numberingStyle);
            }
            saveTabs(format.Tabs);
            WriteSetToggle(format, ParagraphFormat.c_NEY, "bidi", format.Bidi);

            bool before = format.IsSet(ParagraphFormat.c_AEZ);
            bool after = format.IsSet(ParagraphFormat.c_CEZ);
            bool line = format.IsSet(ParagraphFormat.c_EEZ) && format.LineSpacing > 0;
            if (before || after || line)
            {
                _writer.WriteStartElement("spacing", WordprocessingNamespace);
                if (before)
                    _writer.WriteAttributeString("before", WordprocessingNamespace, Twips(format.BeforeSpacing));
                if (after)
                    _writer.WriteAttributeString("after", WordprocessingNamespace, Twips(format.AfterSpacing));
                if (line)
                {
                    switch (format.LineSpacingRule)
                    {
                        case LineSpacingRule.Multiple:
                            // The line spacing counts points of a 12-point line: 12 is single spacing, 240 in the markup.
                            _writer.WriteAttributeString("line", WordprocessingNamespace, ((int)(format.LineSpacing * 20)).ToString(CultureInfo.InvariantCulture));
                            _writer.WriteAttributeString("lineRule", WordprocessingNamespace, "auto");
                            break;
                        case LineSpacingRule.Exactly:
                            _writer.WriteAttributeString("line", WordprocessingNamespace, Twips(format.LineSpacing));
                            _writer.WriteAttributeString("lineRule", WordprocessingNamespace, "exact");
                            break;
                        default:
                            _writer.WriteAttributeString("line", WordprocessingNamespace, Twips(format.LineSpacing));
                            _writer.WriteAttributeString("lineRule", WordprocessingNamespace, "atLeast");
                            break;
                    }
                }
                _writer.WriteEndElement();
            }

            bool left = format.IsSet(ParagraphFormat.c_UBZ);
            bool right = format.IsSet(ParagraphFormat.c_YDZ);
            bool first = format.IsSet(ParagraphFormat.c_ZDZ);
            if (left || right || first)
            {
                _writer.WriteStartElement("ind", WordprocessingNamespace);
                if (left)
                    _writer.WriteAttributeString("left", WordprocessingNamespace, Twips(format.LeftIndent));
                if (right)
                    _writer.WriteAttributeString("right", WordprocessingNamespace, Twips(format.RightIndent));
                if (first)
                {
                    if (format.FirstLineIndent >= 0)
                        _writer.WriteAttributeString("firstLine", WordprocessingNamespace, Twips(format.FirstLineIndent));
                    else
                        _writer.WriteAttributeString("hanging", WordprocessingNamespace, Twips(-format.FirstLineIndent));
                }
                _writer.WriteEndElement();
            }

            if (format.IsSet(ParagraphFormat.c_WDZ))
            {
                switch (format.HorizontalAlignment)
                {
                    case HorizontalAlignment.Center: WriteValue("jc", "center"); break;
                    case HorizontalAlignment.Right: WriteValue("jc", "right"); break;
                    case HorizontalAlignment.Justify: WriteValue("jc", "both"); break;
                    default: WriteValue("jc", "left"); break;
                }
            }
        }

        // A toggle the format (a paragraph's or a run's) sets: on as the bare element, off with val 0.
        private void WriteSetToggle(FormatBase format, int key, string name, bool on)
        {
            if (!format.IsSet(key))
                return;
            _writer.WriteStartElement(name, WordprocessingNamespace);
            if (!on)
                _writer.WriteAttributeString("val", WordprocessingNamespace, "0");
            _writer.WriteEndElement();
        }

        // The paragraph style whose properties SaveStyle has SaveParagraphProperties write (with its numbering), or null.
        private ParagraphStyle numberingStyle;

        // A list paragraph's numbering (w:numPr): the numbering instance c_FBZ gives its list, its level.
        private void saveNumbering(Paragraph paragraph)
        {
            ListFormat listFormat = paragraph.ListFormat;
            if (listFormat != null && listFormat.ListType != ListType.NoList && listFormat.CurrentListStyle != null)
            {
                c_O8W(c_FBZ(listFormat), listFormat.ListLevelNumber);
            }
        }

        // The tab stops (w:tabs): each one's alignment, leader and position in twips.
        private void saveTabs(TabCollection tabs)
        {
            if (tabs == null || tabs.Count == 0)
                return;
            _writer.WriteStartElement("tabs", WordprocessingNamespace);
            for (int i = 0; i < tabs.Count; i++)
            {
                Tab tab = tabs[i];
                _writer.WriteStartElement("tab", WordprocessingNamespace);
                _writer.WriteAttributeString("val", WordprocessingNamespace, GetTabJustificationValue(tab.Justification));
                if (tab.TabLeader != TabLeader.NoLeader)
                    _writer.WriteAttributeString("leader", WordprocessingNamespace, GetTabLeaderValue(tab.TabLeader));
                _writer.WriteAttributeString("pos", WordprocessingNamespace, Twips(tab.Position));
                _writer.WriteEndElement();
            }
            _writer.WriteEndElement();
        }

        // Points as twentieths of a point.
        private static string Twips(float points)
        {
            return ((int)System.Math.Round(points * 20)).ToString(CultureInfo.InvariantCulture);
        }
    }
}
