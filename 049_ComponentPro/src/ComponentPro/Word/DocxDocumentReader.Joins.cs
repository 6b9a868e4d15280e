// Written from their callers (the parts of the DOCX reader DocxDocumentReader: 049's DocxDocumentReader.cs, ComponentPro/Word/DocxDocumentReader.cs,
// DocxDocumentReader.RunsFieldsAndBookmarks.cs, DocxDocumentReader.Styles.cs and the 048 copy's DocxDocumentReader*.cs): the members its
// parts call and no part holds, with the 048 copy's per-child handlers over 049's readers.
using System.Globalization;
using System.IO;
using System.Xml;

namespace ComponentPro.Word
{
    internal partial class DocxDocumentReader
    {
        /// <summary>
        /// A run (w:r) of a paragraph, as the 048 copy's c_J0Z hands each run of a simple field's result: 049's
        /// ParseRun.
        /// </summary>
        private void c_SUX(XmlReader reader, INode node)
        {
            ParseRun(reader, node as Paragraph);
        }

        // The names DocxDocumentReader.Tables.cs gives the readers of DocxDocumentReader.RunsFieldsAndBookmarks.cs and DocxDocumentReader.SectionsAndBorders.cs:
        // a relationship by id, a hyperlink's runs, the border set of a table, row, cell, section or paragraph.
        private System.Collections.DictionaryEntry c_SYX(string relationshipId) { return GetRelationship(relationshipId); }
        private void c_WYX(XmlReader reader, Paragraph paragraph) { ParseHyperlink(reader, paragraph); }
        private void c_WVX(XmlReader reader, INode node) { ReadBorders(reader, node); }

        /// <summary>
        /// One child of a paragraph, as the 048 copy's c_J0Z hands each (a run, a hyperlink, a simple field, a
        /// bookmark or comment mark, the paragraph's properties), read as 049's ReadParagraphContent reads it in a whole paragraph.
        /// </summary>
        private void ReadParagraphContent(XmlReader reader, INode node)
        {
            Paragraph paragraph = node as Paragraph;
            if (paragraph == null)
                return;
            switch (reader.LocalName)
            {
                case "pPr":
                    ReadParagraphProperties(reader, paragraph.ParagraphFormat);
                    if (string.IsNullOrEmpty(paragraph.StyleName) && c_U7Q.Styles.FindByName("Normal") != null)
                        paragraph.ApplyStyle("Normal");
                    break;
                case "r":
                    ParseRun(reader, paragraph);
                    c_URX = null;
                    break;
                case "bookmarkStart":
                    ReadBookmarkStart(reader, paragraph);
                    break;
                case "bookmarkEnd":
                    ReadBookmarkEnd(reader, paragraph);
                    break;
                case "commentRangeStart":
                    ReadCommentStart(reader, paragraph);
                    break;
                case "commentRangeEnd":
                    ReadCommentEnd(reader, paragraph);
                    break;
                case "hyperlink":
                    c_TUX(reader, paragraph);
                    break;
                case "fldSimple":
                    ParseSimpleField(reader, paragraph);
                    break;
            }
        }

        /// <summary>
        /// The kind of a w:pict element's shape, as the 048 copy's c_OZX tells it from the element: a VML group
        /// (kept as its XML, B), a text box (A), a watermark (D), a picture (C), anything else kept as its XML (B).
        /// The stream is left where the element ends.
        /// </summary>
        private c_GXA GetPictShapeKind(Stream stream)
        {
            XmlReader reader = c_FXA.c_OTX(stream);
            reader.MoveToContent();
            XmlNode node = c_XWT.ReadNode(reader);
            if (node == null || HasGraphicNode(node))
                return c_GXA.B;
            if (IsTextBoxShape(node))
                return c_GXA.A;
            if (c_F5Z(node))
                return c_GXA.D;
            if (IsVmlPicture(node))
                return c_GXA.C;
            return c_GXA.B;
        }

        /// <summary>
        /// A shape or control the reader keeps as its XML (with the relationships it refers to), from the stream
        /// holding its element.
        /// </summary>
        private ParagraphItem ReadKeptShape(Stream stream)
        {
            XmlReader reader = c_FXA.c_OTX(stream);
            reader.MoveToContent();
            XmlNode node = c_XWT.ReadNode(reader);
            return node == null ? null : CreateShape(node);
        }

        /// <summary>
        /// The line style a VML border element's type names (w10:bordertop and the others); an unknown type keeps
        /// the border's own.
        /// </summary>
        private BorderStyle c_NPQ(string type, Border border)
        {
            switch (type)
            {
                case "none": return BorderStyle.None;
                case "single": return BorderStyle.Single;
                case "thick": return BorderStyle.Thick;
                case "double": return BorderStyle.Double;
                case "dot":
                case "dotted": return BorderStyle.Dot;
                case "dash":
                case "dashed": return BorderStyle.DashLargeGap;
                case "dotDash": return BorderStyle.DotDash;
                case "dashDotDot":
                case "dotDotDash": return BorderStyle.DotDotDash;
                case "triple": return BorderStyle.Triple;
                case "thinThickSmall": return BorderStyle.ThinThickSmallGap;
                case "thickThinSmall": return BorderStyle.ThickThinSmallGap;
                case "thickBetweenThinSmall": return BorderStyle.ThinThickThinSmallGap;
                case "thinThick": return BorderStyle.ThinThickMediumGap;
                case "thickThin": return BorderStyle.ThickThinMediumGap;
                case "thickBetweenThin": return BorderStyle.ThinThickThinMediumGap;
                case "thinThickLarge": return BorderStyle.ThinThickLargeGap;
                case "thickThinLarge": return BorderStyle.ThickThinLargeGap;
                case "thickBetweenThinLarge": return BorderStyle.ThinThickThinLargeGap;
                case "wave": return BorderStyle.Wave;
                case "doubleWave": return BorderStyle.DoubleWave;
                case "dashedSmall": return BorderStyle.DashSmallGap;
                case "dashDotStroked": return BorderStyle.DashDotStroker;
                case "threeDEmboss": return BorderStyle.Emboss3D;
                case "threeDEngrave": return BorderStyle.Engrave3D;
                case "HTMLOutset": return BorderStyle.Outset;
                case "HTMLInset": return BorderStyle.Inset;
            }
            return border.BorderType;
        }

        /// <summary>A text range holding one character (a tab, a non-breaking or soft hyphen) in the run's format.</summary>
        private void c_VZX(TextRange range, string text, CharacterFormat format)
        {
            range.Text = text;
            if (format != null)
                range.ApplyCharacterFormat(format);
        }

        /// <summary>
        /// A symbol (w:sym: its font and character code, "F0" and the code in hex) in the run's format, for the run
        /// reader to add; none when either is missing.
        /// </summary>
        private ParagraphItem ReadSymbolItem(XmlReader reader, Paragraph paragraph)
        {
            string fontName = reader.GetAttribute("font", WordNamespace);
            string charCode = reader.GetAttribute("char", WordNamespace);
            if (fontName == null || charCode == null)
                return null;
            int code = int.Parse(charCode, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            Symbol symbol = new Symbol(c_U7Q);
            symbol.c_G1W = (ushort)code;
            symbol.FontName = fontName;
            if (c_URX != null)
                symbol.CharacterFormat.c_MMW(c_URX);
            return symbol;
        }

        /// <summary>
        /// A run's shading (w:shd): the pattern (val) as its texture, the fill as its background colour ("auto"
        /// white), as the 048 copy's ReadCharacterProperty reads it.
        /// </summary>
        private void ReadRunShading(XmlReader reader, CharacterFormat format)
        {
            string fill = reader.GetAttribute("fill", WordNamespace);
            string pattern = reader.GetAttribute("val", WordNamespace);
            if (pattern != null)
                format.c_AWX = ParseShadingPattern(pattern);
            if (fill == null)
                return;
            format.TextBackgroundColor = fill == "auto" ? System.Drawing.Color.White : c_CWX(fill);
        }

        /// <summary>
        /// The content of a text box's v:textbox (its w:txbxContent): paragraphs and tables into the text box's body.
        /// The reader is left on the element's end tag.
        /// </summary>
        private void ReadTextBoxContent(XmlReader reader, INode node)
        {
            TextBox textBox = node as TextBox;
            if (textBox == null || reader.IsEmptyElement)
                return;
            string elementName = reader.LocalName;
            reader.Read();
            while (!reader.EOF && !(reader.NodeType == XmlNodeType.EndElement && reader.LocalName == elementName))
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "p":
                            Paragraph paragraph = textBox.Body.AddParagraph();
                            ReadParagraphContent(reader, paragraph);
                            if (!string.IsNullOrEmpty(paragraph.StyleName))
                                paragraph.ApplyStyle(paragraph.StyleName);
                            break;
                        case "tbl":
                            Table table = textBox.Body.AddTable();
                            ReadTable(reader, table);
                            break;
                    }
                }
                reader.Read();
            }
        }

        /// <summary>
        /// A text frame's position (w:framePr): x, or xAlign as the negative codes of a .doc frame (center -4, right
        /// -8, inside -12, outside -16), and y, in twips.
        /// </summary>
        private void ReadFramePosition(XmlReader reader, ParagraphFormat format)
        {
            string value = reader.GetAttribute("xAlign", WordNamespace);
            if (!string.IsNullOrEmpty(value))
            {
                switch (value)
                {
                    case "left": format.c_KGY = 0; break;
                    case "center": format.c_KGY = -4; break;
                    case "right": format.c_KGY = -8; break;
                    case "inside": format.c_KGY = -12; break;
                    case "outside": format.c_KGY = -16; break;
                }
            }
            else
            {
                value = reader.GetAttribute("x", WordNamespace);
                if (!string.IsNullOrEmpty(value))
                    format.c_KGY = (short)int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
            }
            value = reader.GetAttribute("y", WordNamespace);
            if (!string.IsNullOrEmpty(value))
                format.c_LGY = (short)int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The settings part: zoom, odd and even headers, tracked changes, the document options (automatic
        /// hyphenation, mirror margins, form field shading, page boundaries) and the default tab stop of every
        /// section, as the DOCX writer writes them.
        /// </summary>
        private void ReadSettings(Stream stream)
        {
            XmlReader reader = c_FXA.c_OTX(stream);
            reader.MoveToContent();
            if (reader.LocalName != "settings" || reader.IsEmptyElement)
                return;
            reader.Read();
            while (!reader.EOF && !(reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "settings"))
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    string value;
                    switch (reader.LocalName)
                    {
                        case "zoom":
                            value = reader.GetAttribute("percent", WordNamespace);
                            int percent;
                            if (value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out percent))
                                c_U7Q.ViewSetup.ZoomPercent = percent;
                            break;
                        case "evenAndOddHeaders":
                            if (c_U7Q.Sections.Count > 0)
                                c_U7Q.Sections[0].PageSetup.DifferentOddAndEvenPages = ReadToggle(reader);
                            break;
                        case "trackRevisions":
                            c_U7Q.TrackChanges = ReadToggle(reader);
                            break;
                        case "autoHyphenation":
                            if (c_U7Q.c_Q5W != null) c_U7Q.c_Q5W.c_A9Y = ReadToggle(reader);
                            break;
                        case "mirrorMargins":
                            if (c_U7Q.c_Q5W != null) c_U7Q.c_Q5W.c_YJY = ReadToggle(reader);
                            break;
                        case "doNotShadeFormData":
                            if (c_U7Q.c_Q5W != null) c_U7Q.c_Q5W.c_B9Y = !ReadToggle(reader);
                            break;
                        case "doNotDisplayPageBoundaries":
                            if (c_U7Q.c_Q5W != null) c_U7Q.c_Q5W.c_ZJY = ReadToggle(reader);
                            break;
                        case "defaultTabStop":
                            float width = ReadTwipsAsPoints(reader, "val", WordNamespace);
                            if (width != float.MaxValue)
                                foreach (Section section in c_U7Q.Sections)
                                    section.PageSetup.DefaultTabWidth = width;
                            break;
                    }
                }
                reader.Read();
            }
        }
    }
}
