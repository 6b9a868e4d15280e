using System;
using System.Collections;
using System.Xml;
using System.Resources;
using System.Drawing;
#if	WIN_FORM
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
#endif
#if	SILVERLIGHT
using System.Windows;
#endif
namespace ComponentPro.Word {
    internal partial class DocxDocumentReader { //OpenXML (a part of DocxDocumentReader: it reads with DocxDocumentReader's fields, and DocxDocumentReader calls its ReadShading)
        void ReadBorders(XmlReader reader, INode node) {
            BorderCollection borders = null;
            if (node is Table)
                if (c_GRX) borders = (node as Table).PreviousXmlFormat.RowFormat.Borders;
                else borders = (node as Table).XmlFormat.RowFormat.Borders;
            else if (node is TableRow)
                if (c_ERX) borders = (node as TableRow).c_AYX.Borders;
                else borders = (node as TableRow).RowFormat.Borders;
            else if (node is TableCell)
                if (c_FRX) borders = (node as TableCell).c_PVX.Borders;
                else borders = (node as TableCell).CellFormat.Borders;
            else if (node is Section)
                borders = (node as Section).PageSetup.Borders;
            else if (node is Paragraph)
                borders = (node as Paragraph).ParagraphFormat.Borders;
            if (borders != null)
                ReadBorderCollection(reader, borders);
        }
        void ReadBorderCollection(XmlReader reader, BorderCollection borders) {
            if (borders == null) throw new ArgumentException("Borders should not be null");
            if (reader.IsEmptyElement) return;
            string elementName = reader.LocalName;
            reader.Read();
            SkipToContent(reader);
            while (reader.NodeType != XmlNodeType.EndElement && reader.LocalName != elementName) {
                if (reader.NodeType == XmlNodeType.Element) {
                    switch (reader.LocalName) {
                        case "top": ReadBorderCollection(reader, borders.Top); break;
                        case "left": ReadBorderCollection(reader, borders.Left); break;
                        case "bottom": ReadBorderCollection(reader, borders.Bottom); break;
                        case "right": ReadBorderCollection(reader, borders.Right); break;
                        case "between":
                        case "insideH":
                            ReadBorderCollection(reader, borders.Horizontal); break;
                        case "bar":
                        case "insideV":
                            ReadBorderCollection(reader, borders.Vertical); break;
                        case "tl2br": ReadBorderCollection(reader, borders.DiagonalDown); break;
                        case "tr2bl": ReadBorderCollection(reader, borders.DiagonalUp); break;
                    }
                    reader.Read();
                } else reader.Read();
                SkipToContent(reader);
            }
        }
        void ReadSpacing(XmlReader reader, ParagraphFormat format) {
            if (reader.AttributeCount == 0) return;
            float value = ReadTwipsAsPoints(reader, "before", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != float.MaxValue) format.BeforeSpacing = value;
            value = ReadTwipsAsPoints(reader, "after", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != float.MaxValue) format.AfterSpacing = value;
            string autoSpacing = reader.GetAttribute("beforeAutospacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (autoSpacing != null) format.SpaceBeforeAuto = autoSpacing == "1";
            autoSpacing = reader.GetAttribute("afterAutospacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (autoSpacing != null) format.SpaceAfterAuto = autoSpacing == "1";
            ReadLineSpacing(reader, format);
        }
        void ReadLineSpacing(XmlReader reader, ParagraphFormat format) {
            float lineSpacing =ReadTwipsAsPoints (reader, "line", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (lineSpacing!=float.MaxValue) {
                format.LineSpacing = 0;
                format.LineSpacing = lineSpacing;
                string lineRule = reader.GetAttribute("lineRule", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    if (lineRule != null) {
                        switch (lineRule) {
                            case "atLeast": format.LineSpacingRule = LineSpacingRule.AtLeast; break;
                            case "exact": format.LineSpacingRule = LineSpacingRule.Exactly; break;
                            default: format.LineSpacingRule = LineSpacingRule.Multiple; break;
                        }
                    }
            }
        }
        void ReadIndentation(XmlReader reader, ParagraphFormat format) {
            if (reader.AttributeCount == 0) return;
            float value = ReadTwipsAsPoints(reader, "left", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != float.MaxValue) format.LeftIndent = value;
            value = ReadTwipsAsPoints(reader, "right", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != float.MaxValue) format.RightIndent = value;
            value = ReadTwipsAsPoints(reader, "firstLine", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != float.MaxValue) format.FirstLineIndent = value;
            value = ReadTwipsAsPoints(reader, "hanging", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != float.MaxValue) format.FirstLineIndent = -value;
        }
        void ReadJustification(XmlReader reader, ParagraphFormat format) {
            string alignment = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (alignment != null) {
                switch (alignment) {
                    case "center": format.HorizontalAlignment = HorizontalAlignment.Center; break;
                    case "right":
                    case "lowKashida":
                        format.HorizontalAlignment = HorizontalAlignment.Right; break;
                    case "both": format.HorizontalAlignment = HorizontalAlignment.Justify; break;
                    default: format.HorizontalAlignment = HorizontalAlignment.Left; break;
                }
            }
        }
        void ReadShading(XmlReader reader, ParagraphFormat format) {
            string value = reader.GetAttribute("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null) {
                if (value == "auto") format.BackColor = Color.White;
                else format.BackColor = c_CWX(value);
            }
            value = reader.GetAttribute("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null) {
                if (value == "auto") format.c_WUN = Color.White;
                else format.c_WUN = c_CWX(value);
            }
            value = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null)
                format.c_AWX = ParseShadingPattern(value);
        }
        void ReadSectionProperties(XmlReader reader, INode section) {
            if (reader.LocalName != "sectPr") throw new XmlException("Section properties");
            if (section == null) throw new ArgumentException("Section should not be null");
            if (reader.IsEmptyElement) return;
            reader.Read();
            SkipToContent(reader);
            while (reader.LocalName != "sectPr") {
                if (reader.NodeType == XmlNodeType.Element) {
                    DictionaryEntry relationship;
                    switch (reader.LocalName) {
                        case "footerReference":
                        case "headerReference":
                            relationship = c_LRX[reader.GetAttribute("r:id")];
                            string referenceType = reader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            bool isHeader =(string)relationship.Key== "http://schemas.openxmlformats.org/officeDocument/2006/relationships/header";
                            PackageFile part = c_ZUX("word/", relationship.Value.ToString());
                            c_JRX = relationship.Value.ToString() + ".rels";
                            ReadHeaderFooter(c_U7Q.LastSection.HeadersFooters, part, referenceType, isHeader);
                            c_JRX = "";
                            break;
                        case "type":
                            string breakType = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            SetSectionBreakType(section as Section, breakType); break;
                        case "pgSz":
                            ReadPageSize(reader, section as Section); break;
                        case "pgMar":
                            ReadPageMargins(reader, section as Section); break;
                        case "cols":
                            ReadColumns(reader, section as Section); break;
                        case "titlePg": (section as Section).PageSetup.DifferentFirstPage = true; break;
                        case "pgBorders":
                            ReadPageBorders(reader, section as Section); break;
                        case "docGrid":
                            ReadDocumentGrid(reader, section as Section); break;
                        case "vAlign":
                            ReadVerticalAlignment(reader, section as Section); break;
                        case "lnNumType":
                            ReadLineNumbering(reader, section as Section); break;
                        case "footnotePr": ReadNoteProperties(reader, true); break;
                        case "endnotePr": ReadNoteProperties(reader, false); break;
                        case "textDirection":
                            ReadTextDirection(reader, section as Section); break;
                        case "formProt":(section as Section).ProtectedForForms = ReadToggle(reader); break;
                        case "rtlGutter":
                            if (ReadToggle(reader)) (section as Section).PageSetup.Margins.Right += c_HRX;
                            break;
                        case "pgNumType":
                            ReadPageNumbering(reader, section as Section); break;
                        case "bidi":
                            (section as Section).PageSetup.Bidi = ReadToggle(reader); break;
                    }
                    reader.Read();
                } else reader.Read();
                SkipToContent(reader);
            }
        }
        void ReadHeaderFooter(HeaderFooterManager headersFooters, PackageFile part, string referenceType, bool isHeader) {
            INode target = null;
            XmlReader partReader=c_FXA .c_OTX (part.c_ZCG);
            switch (referenceType) {
                case "default":
                    if (isHeader) target = headersFooters.OddHeader;
                    else target = headersFooters.OddFooter;
                    break;
                case "first":
                    if (isHeader) target = headersFooters.FirstPageHeader;
                    else target = headersFooters.FirstPageFooter;
                    break;
                case "even":
                    if (isHeader) target = headersFooters.EvenHeader; 
                    else target = headersFooters.EvenFooter;
                    break;
            }
            if (target != null) {
                partReader.MoveToContent();
                ReadBody(partReader, target);
            }
        }
        void ReadNoteProperties(XmlReader reader, bool isFootnote) {
            string elementName = reader.LocalName;
            if (reader.IsEmptyElement) return;
            reader.Read();
            SkipToContent(reader);
            while (reader.LocalName != elementName) {
                switch (reader.LocalName) {
                    case "pos":
                        string position = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        if (position != null) {
                            if (position == "beneathText")
                                c_U7Q.FootnotePosition = FootnotePosition.BeneathText;
                        } break;
                    case "numFmt": ReadNoteNumberFormat(reader, isFootnote); break;
                    case "numRestart": ReadNoteRestart(reader, isFootnote); break;
                    case "numStart": ReadNoteStart(reader, isFootnote); break;
                }
                reader.Read();
                SkipToContent(reader);
            }
        }
        void ReadNoteStart(XmlReader reader, bool isFootnote) {
            string start = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (start == null) return;
            if (isFootnote)
                c_U7Q.InitialFootnoteNumber = int.Parse(start);
            else c_U7Q.InitialEndnoteNumber = int.Parse(start);
        }
        void ReadNoteNumberFormat(XmlReader reader, bool isFootnote) {
            string numberFormat = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (numberFormat == null) return;
            switch (numberFormat) {
                case "decimal":
                    if (isFootnote) c_U7Q.FootnoteNumberFormat = FootEndNoteNumberingFormat.Arabic;
                    else c_U7Q.EndnoteNumberFormat = FootEndNoteNumberingFormat.Arabic;
                    break;
                case "lowerLetter":
                    if (isFootnote) c_U7Q.FootnoteNumberFormat = FootEndNoteNumberingFormat.LowerCaseLetter;
                    else c_U7Q.EndnoteNumberFormat = FootEndNoteNumberingFormat.LowerCaseLetter;
                    break;
                case "upperLetter":
                    if (isFootnote) c_U7Q.FootnoteNumberFormat = FootEndNoteNumberingFormat.UpperCaseLetter;
                    else c_U7Q.EndnoteNumberFormat = FootEndNoteNumberingFormat.UpperCaseLetter;
                    break;
                case "lowerRoman":
                    if (isFootnote) c_U7Q.FootnoteNumberFormat = FootEndNoteNumberingFormat.LowerCaseRoman;
                    else c_U7Q.EndnoteNumberFormat = FootEndNoteNumberingFormat.LowerCaseRoman;
                    break;
                case "upperRoman":
                    if (isFootnote) c_U7Q.FootnoteNumberFormat = FootEndNoteNumberingFormat.UpperCaseRoman;
                    else c_U7Q.EndnoteNumberFormat = FootEndNoteNumberingFormat.UpperCaseRoman;
                    break;
            }
        }
        void ReadNoteRestart(XmlReader reader, bool isFootnote) {
            string restart = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (restart == null) return;
            if (restart == "eachPage")
                c_U7Q.RestartIndexForFootnotes = FootnoteNumberingRule.RestartPage;
            else if (restart == "eachSect") {
                if (isFootnote)
                    c_U7Q.RestartIndexForFootnotes = FootnoteNumberingRule.RestartSection;
                else
                     c_U7Q.RestartIndexForEndnote = EndnoteNumberingRule.RestartSection;
            }
        }
        void ReadPageNumbering(XmlReader reader, Section section) {
            string value = reader.GetAttribute("fmt", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null && value != String.Empty) {
                switch (value) {
                    case "decimal":
                        section.PageSetup.PageNumberStyle = PageNumberStyle.Arabic; break;
                    case "lowerRoman":
                        section.PageSetup.PageNumberStyle = PageNumberStyle.LowercaseRoman; break;
                    case "upperRoman":
                        section.PageSetup.PageNumberStyle = PageNumberStyle.UppercaseRoman; break;
                    case "lowerLetter":
                        section.PageSetup.PageNumberStyle = PageNumberStyle.LowercaseLetter; break;
                    case "upperLetter":
                        section.PageSetup.PageNumberStyle = PageNumberStyle.UppercaseLetter; break;
                }
            }
            value = reader.GetAttribute("start", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null && value != String.Empty) {
                section.PageSetup.RestartPageNumbering = true;
                section.PageSetup.PageStartingNumber = int.Parse(value);
            }
        }
        void ReadTextDirection(XmlReader reader, INode node) {
            string direction = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (direction == null) return;
            switch (direction) {
                case "btLr": (node as Section).c_XHY = DocTextDirection.LeftToRight; break;
                case "lrTb": (node as Section).c_XHY = DocTextDirection.TopToBottom; break;
                case "lrTbV": (node as Section).c_XHY = DocTextDirection.TopToBottomRotated; break;
                case "tbLrV": (node as Section).c_XHY = DocTextDirection.LeftToRightRotated; break;
                case "tbRl": (node as Section).c_XHY = DocTextDirection.RightToLeft; break;
                case "tbRlV": (node as Section).c_XHY = DocTextDirection.RightToLeftRotated; break;
            }
        }
        void ReadLineNumbering(XmlReader reader, Section section) {
            PageSetup pageSetup = section.PageSetup;
            pageSetup.c_ZHY = true;
            string value = reader.GetAttribute("countBy", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null)
                pageSetup.LineNumberingStep = int.Parse(value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
            value = reader.GetAttribute("start", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null)
                pageSetup.LineNumberingStartValue = int.Parse(value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture) + 1;
            float distance = ReadTwipsAsPoints(reader, "distance", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (distance != float.MaxValue)
                pageSetup.LineNumberingDistanceFromText = distance;
            value = reader.GetAttribute("restart", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null) {
                switch (value) {
                    case "newPage":
                        pageSetup.LineNumberingMode = LineNumberRestartMode.RestartPage;
                        break;
                    case "newSection":
                        pageSetup.LineNumberingMode = LineNumberRestartMode.RestartSection;
                        break;
                    case "continuous":
                        pageSetup.LineNumberingMode = LineNumberRestartMode.Continuous;
                        break;
                }
            }
        }
        void ReadVerticalAlignment(XmlReader reader, Section section) {
            string alignment = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (alignment != null) {
                switch (alignment) {
                    case "top": section.PageSetup.VerticalAlignment = PageAlignment.Top; break;
                    case "center": section.PageSetup.VerticalAlignment = PageAlignment.Middle; break;
                    case "both": section.PageSetup.VerticalAlignment = PageAlignment.Justified; break;
                    case "bottom": section.PageSetup.VerticalAlignment = PageAlignment.Bottom; break;
                }
            }
        }
        void ReadDocumentGrid(XmlReader reader, Section section) {
            float linePitch = ReadTwipsAsPoints(reader, "linePitch", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (linePitch == float.MaxValue) return;
            section.PageSetup.c_CJY = linePitch;
            string gridType = reader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (gridType != null) {
                switch (gridType) {
                    case "lines": section.PageSetup.c_DJY = GridPitchType.LinesOnly; break;
                    case "linesAndChars": section.PageSetup.c_DJY = GridPitchType.CharsAndLine; break;
                    case "snapToChars": section.PageSetup.c_DJY = GridPitchType.SnapToChars; break;
                }
            }
        }
        void ReadPageBorders(XmlReader reader, Section section) {
            string offsetFrom = reader.GetAttribute("offsetFrom", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (offsetFrom != null)
                section.PageSetup.PageBorderDistanceFrom = offsetFrom == "page" ? PageBorderDistanceFrom.PageEdge : PageBorderDistanceFrom.Text;
            string display = reader.GetAttribute("display", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (display != null && display == "firstPage")
                section.PageSetup.PageBordersApplyType = PageBorderAppliesTo.FirstPage;
            ReadBorders(reader, section);
        }
        void ReadColumns(XmlReader reader, Section section) {
            string separator = reader.GetAttribute("sep", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (separator != null && separator == "1")
                section.PageSetup.c_HJY=true;
            if (HasEqualWidthColumns(reader)) {
                section.Columns.OwnerSection.PageSetup.c_KJY=true;
                ReadEqualColumns(reader, section);
            } else {
                section.Columns.OwnerSection.PageSetup.c_KJY=false;
                ReadColumnList(reader, section);
            }
        }
        bool HasEqualWidthColumns(XmlReader reader) {
            string equalWidth = reader.GetAttribute("equalWidth", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (equalWidth == "0")
                return false;
            return true;
        }
        void ReadEqualColumns(XmlReader reader, Section section) {
            float pageWidth = section.PageSetup.PageSize.Width * 20;
            float leftMargin = section.PageSetup.Margins.Left * 20;
            float rightMargin = section.PageSetup.Margins.Right * 20;
            float space = 0;
            float columnWidth = 0;
            int columnCount = 1;
            const int maxColumnCount = 45;
            if (reader.GetAttribute("num", "http://schemas.openxmlformats.org/wordprocessingml/2006/main") != null)
                columnCount = Math.Min(int.Parse(reader.GetAttribute("num", "http://schemas.openxmlformats.org/wordprocessingml/2006/main")), maxColumnCount);
            if (reader.GetAttribute("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main") != null)
                space = float.Parse(reader.GetAttribute("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
            columnWidth = (pageWidth - leftMargin - rightMargin - space * columnCount - 1) / columnCount;
            for (int i = 0; i < columnCount; i++) {
                Column column = new Column(c_U7Q);
                column.Space =  space / 20;
                column.Width = columnWidth / 20;
                section.Columns.Add(column);
            }
        }
        void ReadColumnList(XmlReader reader, Section section) {
            string elementName = reader.LocalName;
            reader.Read();
            SkipToContent(reader);
            while (reader.LocalName != elementName) {
                switch (reader.LocalName) {
                    case "col":
                        float space = float.MaxValue;
                        float width = float.MaxValue;
                        if (reader.GetAttribute("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main") != null)
                            space = int.Parse(reader.GetAttribute("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
                        if (reader.GetAttribute("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main") != null)
                            width = int.Parse(reader.GetAttribute("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
                        Column column = new Column(c_U7Q);
                        if (space != float.MaxValue)
                            column.Space = space / 20;
                        if (width != float.MaxValue)
                            column.Width = width / 20;
                        section.Columns.Add(column);
                        break;
                }
                reader.Read();
                SkipToContent(reader);
            }
        }
        void ReadPageMargins(XmlReader reader, Section section) {
            float top=ReadMargin (reader,"top");
            float right = ReadMargin(reader,"right");
            float bottom = ReadMargin(reader,"bottom");
            float left = ReadMargin(reader,"left");
            float footer = ReadMargin(reader,"footer");
            float header =ReadMargin (reader,"header");
            float gutter = ReadMargin(reader,"gutter");
            section.PageSetup.Margins = new MarginsF(left, top, right, bottom);
            section.PageSetup.Margins.c_RJY = gutter;
            if (footer != -1)
                section.PageSetup.FooterDistance = footer;
            if (header != -1)
                section.PageSetup.HeaderDistance = header;
            c_HRX = gutter;
        }
        float ReadMargin(XmlReader reader, string attributeName) {
            float margin = (attributeName == "footer"  || attributeName=="header") ? -1 : 0;
            string value = reader.GetAttribute(attributeName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (value != null)
                margin = float.Parse(value) / 20;
            return margin;
        }
        void ReadPageSize(XmlReader reader, Section section) {
            float height = float.Parse(reader.GetAttribute("h", "http://schemas.openxmlformats.org/wordprocessingml/2006/main")) / 20;
            float width = float.Parse(reader.GetAttribute("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main")) / 20;
            section.PageSetup.PageSize = new SizeF(width, height);
            string orientation = reader.GetAttribute("orient", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (orientation != null)
                section.PageSetup.Orientation = orientation == "landscape" ? PageOrientation.Landscape : PageOrientation.Portrait;
        }
        void SetSectionBreakType(Section section, string breakType) {
            switch (breakType) {
                case "nextColumn": section.BreakType = SectionBreakType.NewColumn; break;
                case "nextPage": section.BreakType = SectionBreakType.NewPage; break;
                case "evenPage": section.BreakType = SectionBreakType.EvenPage; break;
                case "oddPage": section.BreakType = SectionBreakType.Oddpage; break;
                default: section.BreakType = SectionBreakType.NoBreak; break;
            }
        }
    }
}
