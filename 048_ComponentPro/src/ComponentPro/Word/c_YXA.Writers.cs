// Written from its callers (the DOCX writer's parts c_YXA*.cs): the helpers and element writers they call that no
// part of c_YXA holds; where the twin c_JXA (049) has the same member, it is written the same way.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace ComponentPro.Word
{
    internal partial class c_YXA
    {
        private const string c_W8Z = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>
        /// RRGGBB in uppercase hex, alpha dropped: the w:color, w:fill and VML colour value.
        /// </summary>
        private string c_HOH(Color color)
        {
            return color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        /// <summary>
        /// Writes an on/off run property (w:b, w:i, w:caps, ...) with its value in the format: "1" on, "0" off. A
        /// toggle stored by the .doc reader is read against the inherited value.
        /// </summary>
        private void WriteOnOffProperty(int key, string elementName, CharacterFormat format)
        {
            c_VGR.WriteStartElement(elementName, c_W8Z);
            c_VGR.WriteAttributeString("w", "val", c_W8Z, format.GetBoolValue(key) ? "1" : "0");
            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// The run names its fonts (the font name, key 2), or, in a document whose c_P5W is null, holds key 0: the
        /// same test as c_JXA's c_KCZ.
        /// </summary>
        private bool CharacterHasFont(CharacterFormat format)
        {
            if (format.c_VFX(2))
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
        private void c_SF0(ListFormat listFormat)
        {
            c_O8W(c_FBZ(listFormat), listFormat.ListLevelNumber);
        }

        /// <summary>
        /// Writes the paragraph properties inside the w:pPr the caller opened, in the schema's order: style, keep
        /// with next, keep lines, page break before, widow control, the list (for a paragraph), borders, tabs,
        /// right to left, spacing (twips; a multiple line spacing in 240ths of a line), indentation and alignment.
        /// A list level's format comes with no paragraph.
        /// </summary>
        private void c_EB0(ParagraphFormat format, Paragraph paragraph)
        {
            if (format == null)
            {
                return;
            }
            if (paragraph != null && !string.IsNullOrEmpty(paragraph.StyleName))
            {
                c_VGR.WriteStartElement("pStyle", c_W8Z);
                c_VGR.WriteAttributeString("w", "val", c_W8Z, paragraph.StyleName.Replace(" ", string.Empty));
                c_VGR.WriteEndElement();
            }
            if (format.KeepFollow)
            {
                c_VGR.WriteStartElement("keepNext", c_W8Z);
                c_VGR.WriteEndElement();
            }
            if (format.Keep)
            {
                c_VGR.WriteStartElement("keepLines", c_W8Z);
                c_VGR.WriteEndElement();
            }
            if (format.PageBreakBefore)
            {
                c_VGR.WriteStartElement("pageBreakBefore", c_W8Z);
                c_VGR.WriteEndElement();
            }
            c_VGR.WriteStartElement("widowControl", c_W8Z);
            c_VGR.WriteAttributeString("w", "val", c_W8Z, format.WidowControl ? "1" : "0");
            c_VGR.WriteEndElement();
            if (paragraph != null)
            {
                CollectListInfo(paragraph);
            }
            WriteWordBorderSettings(format, 8);
            if (format.Tabs != null && format.Tabs.Count > 0)
            {
                WriteTabSettings(format.Tabs);
            }
            if (c_XDZ(paragraph != null ? paragraph.ParaStyle as ParagraphStyle : null, format))
            {
                c_VGR.WriteStartElement("bidi", c_W8Z);
                c_VGR.WriteEndElement();
            }

            c_VGR.WriteStartElement("spacing", c_W8Z);
            c_VGR.WriteAttributeString("w", "before", c_W8Z, c_EQC(format.BeforeSpacing * 20));
            c_VGR.WriteAttributeString("w", "after", c_W8Z, c_EQC(format.AfterSpacing * 20));
            if (format.LineSpacing > 0)
            {
                switch (format.LineSpacingRule)
                {
                    case LineSpacingRule.Multiple:
                        // Points of a 12-point line: 12 is single spacing, 240 in the markup.
                        c_VGR.WriteAttributeString("w", "line", c_W8Z, c_EQC(format.LineSpacing * 20));
                        c_VGR.WriteAttributeString("w", "lineRule", c_W8Z, "auto");
                        break;
                    case LineSpacingRule.Exactly:
                        c_VGR.WriteAttributeString("w", "line", c_W8Z, c_EQC(format.LineSpacing * 20));
                        c_VGR.WriteAttributeString("w", "lineRule", c_W8Z, "exact");
                        break;
                    default:
                        c_VGR.WriteAttributeString("w", "line", c_W8Z, c_EQC(format.LineSpacing * 20));
                        c_VGR.WriteAttributeString("w", "lineRule", c_W8Z, "atLeast");
                        break;
                }
            }
            c_VGR.WriteEndElement();

            c_VGR.WriteStartElement("ind", c_W8Z);
            c_VGR.WriteAttributeString("w", "left", c_W8Z, c_EQC(format.LeftIndent * 20));
            c_VGR.WriteAttributeString("w", "right", c_W8Z, c_EQC(format.RightIndent * 20));
            if (format.FirstLineIndent >= 0)
            {
                c_VGR.WriteAttributeString("w", "firstLine", c_W8Z, c_EQC(format.FirstLineIndent * 20));
            }
            else
            {
                c_VGR.WriteAttributeString("w", "hanging", c_W8Z, c_EQC(-format.FirstLineIndent * 20));
            }
            c_VGR.WriteEndElement();

            c_VGR.WriteStartElement("jc", c_W8Z);
            switch (format.HorizontalAlignment)
            {
                case HorizontalAlignment.Center:
                    c_VGR.WriteAttributeString("w", "val", c_W8Z, "center");
                    break;
                case HorizontalAlignment.Right:
                    c_VGR.WriteAttributeString("w", "val", c_W8Z, "right");
                    break;
                case HorizontalAlignment.Justify:
                    c_VGR.WriteAttributeString("w", "val", c_W8Z, "both");
                    break;
                default:
                    c_VGR.WriteAttributeString("w", "val", c_W8Z, "left");
                    break;
            }
            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// The platform newline is collapsed before lone line feeds are handled, so "\r\n" gives one "\r"; the
        /// bell and backspace characters are dropped (as c_JXA's c_BZX).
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
        /// column); an indent beyond the grid appends the rest to the table's grid as one more column.
        /// </summary>
        private int c_OUY(TableRow row)
        {
            float target = 0f;
            int result = 0;
            float targetValue = 0f, currentValue = 0f;
            List<float> list = row.c_APW.c_QXA;
            float indent = row.RowFormat.LeftIndent * 20;
            for (int i = 1; i < list.Count; i++)
            {
                targetValue = list[i];
                currentValue = list[i - 1];
                target += (targetValue - currentValue);
                if (target >= indent || currentValue == indent)
                {
                    break;
                }
                result++;
            }
            if (target < indent && currentValue != indent)
            {
                list.Add(indent - target);
                result++;
            }
            return result;
        }

        /// <summary>
        /// How many grid columns a cell covers: its width (in twips) walked across the table grid from where the
        /// spans of the cells before it end. The span is kept on the cell (c_VUY) for the cells after it.
        /// </summary>
        private int c_VD0(TableCell cell)
        {
            float width = cell.Width;
            int index = cell.c_WMW();
            Table table = cell.OwnerRow.c_APW;
            if (width == table.Width)
            {
                return table.c_QXA.Count - 1;
            }
            int target = 1;
            TableCell previous = cell.PreviousSibling as TableCell;
            while (previous != null)
            {
                target += previous.c_VUY;
                previous = previous.PreviousSibling as TableCell;
            }
            float currentWidth = width * 20f;
            if (target >= table.c_QXA.Count)
            {
                return 1;
            }
            float rightValue = table.c_QXA[target];
            float leftValue = index > 0 ? table.c_QXA[target - 1] : table.c_QXA[0];
            if (Math.Round(currentWidth, 2) <= Math.Round(rightValue - leftValue, 2))
            {
                cell.c_VUY = 1;
                return 1;
            }
            int next = target + 1;
            int gridSpan = 1;
            while (currentWidth > (rightValue - leftValue))
            {
                if (next == table.c_QXA.Count)
                {
                    break;
                }
                rightValue = table.c_QXA[next];
                gridSpan++;
                next++;
            }
            cell.c_VUY = gridSpan;
            return gridSpan;
        }

        /// <summary>
        /// A paragraph with a page break after it: the break goes into the next paragraph as a leading break item,
        /// or, with no next paragraph, into a paragraph of its own after this one (as c_HB0 does for a column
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
                c_YC0(BreakType.PageBreak);
            }
        }
    }
}
