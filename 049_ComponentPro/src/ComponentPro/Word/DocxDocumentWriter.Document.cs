// Written from their callers (the Word 2010 writer DocxDocumentWriter: its body, cell, header, footer, comment and note writers):
// a paragraph with its properties and items, the text of a run, the section properties, which no part of DocxDocumentWriter
// holds. The item writers it hands each item to are DocxDocumentWriter's own (SavePicture pictures, SaveField fields, SaveFieldMark field marks,
// SaveMergeField merge fields, SaveSymbol symbols, SaveNoteReference notes, SaveOleObject OLE objects, SaveKeptXmlItem kept XML items); a text box is written
// here as a VML text box, with SaveTextBoxInset its margins and SaveTextBoxStroke its line.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace ComponentPro.Word
{
    internal partial class DocxDocumentWriter
    {
        /// <summary>
        /// Writes a paragraph: its style, properties (with its list numbering), the cell's conditional format inside a
        /// table, its mark's run properties, and, for the last paragraph of a section that is not the document's
        /// last (hasSection false), that section's properties; then its items.
        /// </summary>
        void save(Paragraph paragraph, bool hasSection)
        {
            _writer.WriteStartElement("p", WordprocessingNamespace);
            _writer.WriteStartElement("pPr", WordprocessingNamespace);
            if (!string.IsNullOrEmpty(paragraph.StyleName))
            {
                WriteValue("pStyle", styleIdOf(paragraph.StyleName));
            }
            SaveParagraphProperties(paragraph.ParagraphFormat, paragraph);
            if (paragraph.OwnerBody is TableCell)
            {
                SaveCnfStyle(paragraph);
            }
            setParagraphBreakFormat(paragraph.ParagraphBreakFormat);
            if (!hasSection && paragraph.NextSibling == null && paragraph.OwnerBody != null)
            {
                Section section = paragraph.OwnerBody.Owner as Section;
                if (section != null && section.NextSibling != null)
                {
                    saveSectionProperty(section);
                }
            }
            _writer.WriteEndElement();

            saveNoteReference();
            for (int i = 0; i < paragraph.Items.Count; i++)
            {
                saveParagraphItem(paragraph.Items[i]);
            }
            _writer.WriteEndElement();
        }

        // The style id written for a style name: the id the document read it under, else the name without spaces
        // (as the styles part writes it).
        private string styleIdOf(string name)
        {
            Dictionary<string, string> styleIds = _document.NameMap;
            if (styleIds != null && styleIds.ContainsValue(name))
            {
                foreach (string id in styleIds.Keys)
                {
                    if (styleIds[id] == name)
                    {
                        return id;
                    }
                }
            }
            if (name == "Normal Table")
            {
                name = "TableNormal";
            }
            return name.Replace(" ", string.Empty);
        }

        // The run properties of a paragraph's mark, inside its pPr.
        private void setParagraphBreakFormat(CharacterFormat format)
        {
            SaveRunProperties(format);
        }

        /// <summary>
        /// Writes one paragraph item by its kind. Items hidden by a field already written (IsProcessed), or inside a field
        /// whose result is not written (c_PXY), are left out; an inserted or deleted item is wrapped in its revision.
        /// </summary>
        private void saveParagraphItem(ParagraphItem item)
        {
            if (item == null || item.IsProcessed)
            {
                return;
            }
            if (c_PXY(item))
            {
                return;
            }
            bool revision = false;
            if (item.IsInsertRevision && !(item is FieldMark))
            {
                startRevision("ins");
                revision = true;
            }
            else if (item.IsDeleteRevision && !(item is FieldMark))
            {
                startRevision("del");
                revision = true;
            }

            if (item is Picture)
            {
                SavePicture(item as Picture);
            }
            else if (item is TextBox)
            {
                saveTextBox(item as TextBox);
            }
            else if (item is OleObject)
            {
                SaveOleObject(item as OleObject);
            }
            else if (item is KeptXmlItem)
            {
                SaveKeptXmlItem(item as KeptXmlItem);
            }
            else if (item is MergeField)
            {
                SaveMergeField(item as MergeField);
            }
            else if (item is WordField)
            {
                WordField field = item as WordField;
                if (field.FieldType == FieldType.FieldIncludePicture)
                {
                    c_WZY(field);
                }
                SaveField(field);
            }
            else if (item is TableOfContent)
            {
                // A table of contents is its TOC field's start; its marks and entries follow it.
                WordField field = (item as TableOfContent).c_K2W;
                if (field != null)
                {
                    SaveField(field);
                }
            }
            else if (item is FieldMark)
            {
                SaveFieldMark(item as FieldMark);
            }
            else if (item is Symbol)
            {
                SaveSymbol(item as Symbol);
            }
            else if (item is Footnote)
            {
                SaveNoteReference(item as Footnote);
            }
            else if (item is Comment)
            {
                saveCommentReference(item as Comment);
            }
            else if (item is CommentMark)
            {
                saveCommentMark(item as CommentMark);
            }
            else if (item is BookmarkStart)
            {
                BookmarkStart start = item as BookmarkStart;
                _writer.WriteStartElement("bookmarkStart", WordprocessingNamespace);
                _writer.WriteAttributeString("id", WordprocessingNamespace, bookmarkIdOf(start.Name).ToString(CultureInfo.InvariantCulture));
                _writer.WriteAttributeString("name", WordprocessingNamespace, start.Name);
                _writer.WriteEndElement();
            }
            else if (item is BookmarkEnd)
            {
                BookmarkEnd end = item as BookmarkEnd;
                _writer.WriteStartElement("bookmarkEnd", WordprocessingNamespace);
                _writer.WriteAttributeString("id", WordprocessingNamespace, bookmarkIdOf(end.Name).ToString(CultureInfo.InvariantCulture));
                _writer.WriteEndElement();
            }
            else if (item is Break)
            {
                saveBreak(item as Break);
            }
            else if (item is TextRange)
            {
                saveTextRange(item as TextRange);
            }

            if (revision)
            {
                _writer.WriteEndElement();
            }
        }

        /// <summary>
        /// A text box as a VML text box shape in its run: its position and size, fill and line (SaveTextBoxStroke the line's
        /// dashing and style), its text's margins (SaveTextBoxInset) or fitting, its body items, its wrapping.
        /// </summary>
        private void saveTextBox(TextBox textBox)
        {
            TextBoxFormat format = textBox.TextBoxFormat;
            _writer.WriteStartElement("r", WordprocessingNamespace);
            SaveRunProperties(textBox.c_FLW);
            _writer.WriteStartElement("pict", WordprocessingNamespace);
            _writer.WriteStartElement("v", "shape", "urn:schemas-microsoft-com:vml");
            _writer.WriteAttributeString("id", "_x0000_s" + NextShapeId().ToString(CultureInfo.InvariantCulture));
            _writer.WriteAttributeString("type", "#_x0000_t202");
            string style = "margin-left:" + format.HorizontalPosition.ToString(CultureInfo.InvariantCulture)
                + "pt;margin-top:" + format.VerticalPosition.ToString(CultureInfo.InvariantCulture)
                + "pt;width:" + format.Width.ToString(CultureInfo.InvariantCulture)
                + "pt;height:" + format.Height.ToString(CultureInfo.InvariantCulture) + "pt";
            if (format.TextWrappingStyle != TextWrappingStyle.Inline)
            {
                style = "position:absolute;" + style;
            }
            if (format.TextWrappingStyle == TextWrappingStyle.Behind)
            {
                style += ";z-index:-251658752";
            }
            _writer.WriteAttributeString("style", style);
            if (format.FillColor == Color.Empty)
            {
                _writer.WriteAttributeString("filled", "f");
            }
            else
            {
                _writer.WriteAttributeString("fillcolor", "#" + ToHexColor(format.FillColor));
            }
            if (format.LineColor != Color.Empty)
            {
                _writer.WriteAttributeString("strokecolor", "#" + ToHexColor(format.LineColor));
            }
            if (format.LineWidth > 0)
            {
                _writer.WriteAttributeString("strokeweight", format.LineWidth.ToString(CultureInfo.InvariantCulture) + "pt");
            }
            if (format.NoLine)
            {
                _writer.WriteAttributeString("stroked", "f");
            }
            else
            {
                SaveTextBoxStroke(format);
            }
            _writer.WriteStartElement("v", "textbox", "urn:schemas-microsoft-com:vml");
            if (format.FitShapeToText)
            {
                _writer.WriteAttributeString("style", "mso-fit-shape-to-text:t");
            }
            else
            {
                SaveTextBoxInset(textBox);
            }
            _writer.WriteStartElement("txbxContent", WordprocessingNamespace);
            body(textBox.Body.BodyItems, true);
            _writer.WriteEndElement();
            _writer.WriteEndElement();
            string wrap = vmlWrapTypeOf(format.TextWrappingStyle);
            if (wrap != null)
            {
                _writer.WriteStartElement("w10", "wrap", "urn:schemas-microsoft-com:office:word");
                _writer.WriteAttributeString("type", wrap);
                _writer.WriteEndElement();
            }
            _writer.WriteEndElement();
            _writer.WriteEndElement();
            _writer.WriteEndElement();
        }

        // A bookmark's id: its start and end share the one number, given in the order the names come.
        private int bookmarkIdOf(string name)
        {
            int id;
            if (!c_JLY.TryGetValue(name, out id))
            {
                id = c_JLY.Count;
                c_JLY.Add(name, id);
            }
            return id;
        }

        /// <summary>
        /// A text run. A text two places after a FILENAME field is that field's result (SaveSimpleField wrote it), the text of a
        /// hyperlink field is written inside its hyperlink element (SaveHyperlinkField), and a text form field's result after its
        /// separator (SaveTextFormFieldResult): they are left out here.
        /// </summary>
        private void saveTextRange(TextRange textRange)
        {
            if (textRange.PreviousSibling != null)
            {
                WordField field = textRange.PreviousSibling.PreviousSibling as WordField;
                if (field != null && field.FieldType == FieldType.FieldFileName)
                {
                    return;
                }
            }
            if (c_F5Y(textRange))
            {
                return;
            }
            TextFormField formField = c_D5Y(textRange) as TextFormField;
            if (formField != null && formField.FieldType == FieldType.FieldFormTextInput && formField.TextRange == textRange)
            {
                return;
            }
            SaveTextRun(textRange);
        }

        // A text range as a run: its properties and its text (deleted text as w:delText). A merge field's result
        // item of another kind is written as that item.
        private void SaveTextRun(ParagraphItem item)
        {
            TextRange textRange = item as TextRange;
            if (textRange == null)
            {
                saveParagraphItem(item);
                return;
            }
            _writer.WriteStartElement("r", WordprocessingNamespace);
            SaveRunProperties(textRange.CharacterFormat);
            SaveRunText(textRange.Text, textRange.CharacterFormat != null && textRange.CharacterFormat.c_O3W);
            _writer.WriteEndElement();
        }

        /// <summary>
        /// The text of a run: w:t (or w:delText when deleted) with its spaces kept, a tab character as w:tab, a line
        /// break (vertical tab or line feed) as w:br; carriage returns and a note's number mark (U+0002, which the
        /// note's footnoteRef or endnoteRef run stands for; DocxPartWriter drops it too) are left out.
        /// </summary>
        private void SaveRunText(string text, bool deleted)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            int start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : '\0';
                if (i < text.Length && c != '\t' && c != '\v' && c != '\n' && c != c_XNY && c != '\u0002')
                {
                    continue;
                }
                if (i > start)
                {
                    _writer.WriteStartElement(deleted ? "delText" : "t", WordprocessingNamespace);
                    _writer.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                    _writer.WriteString(text.Substring(start, i - start));
                    _writer.WriteEndElement();
                }
                if (c == '\t')
                {
                    _writer.WriteStartElement("tab", WordprocessingNamespace);
                    _writer.WriteEndElement();
                }
                else if (c == '\v' || c == '\n')
                {
                    _writer.WriteStartElement("br", WordprocessingNamespace);
                    _writer.WriteEndElement();
                }
                start = i + 1;
            }
        }

        // A break: a line break as w:br, a page or column break with its type.
        private void saveBreak(Break @break)
        {
            _writer.WriteStartElement("r", WordprocessingNamespace);
            SaveRunProperties(@break.c_C1W != null ? @break.c_C1W.CharacterFormat : null);
            _writer.WriteStartElement("br", WordprocessingNamespace);
            switch (@break.BreakType)
            {
                case BreakType.PageBreak:
                    _writer.WriteAttributeString("type", WordprocessingNamespace, "page");
                    break;
                case BreakType.ColumnBreak:
                    _writer.WriteAttributeString("type", WordprocessingNamespace, "column");
                    break;
            }
            _writer.WriteEndElement();
            _writer.WriteEndElement();
        }

        /// <summary>
        /// A comment's reference run. The comment takes the id its begin mark was given (c_KOY, by the comment's
        /// id), else the next one; it is kept under that id in c_ATW, which the comments part (SaveComments) writes.
        /// </summary>
        private void saveCommentReference(Comment comment)
        {
            string id;
            if (!c_KOY.TryGetValue(comment.Format.c_K7W, out id))
            {
                id = nextCommentId();
            }
            c_ATW[id] = comment;
            _hasComments = true;
            _writer.WriteStartElement("r", WordprocessingNamespace);
            _writer.WriteStartElement("commentReference", WordprocessingNamespace);
            _writer.WriteAttributeString("id", WordprocessingNamespace, id);
            _writer.WriteEndElement();
            _writer.WriteEndElement();
        }

        // The start and end of a commented range; a begin mark gives the comment its id.
        private void saveCommentMark(CommentMark mark)
        {
            string id;
            if (mark.Type == CommentMarkType.CommentBegin)
            {
                id = nextCommentId();
                c_KOY[mark.c_N2W] = id;
                _writer.WriteStartElement("commentRangeStart", WordprocessingNamespace);
                _writer.WriteAttributeString("id", WordprocessingNamespace, id);
                _writer.WriteEndElement();
            }
            else if (c_KOY.TryGetValue(mark.c_N2W, out id))
            {
                _writer.WriteStartElement("commentRangeEnd", WordprocessingNamespace);
                _writer.WriteAttributeString("id", WordprocessingNamespace, id);
                _writer.WriteEndElement();
            }
        }

        private string nextCommentId()
        {
            return (c_KOY.Count + c_ATW.Count).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A section's properties (w:sectPr): its headers and footers (each registered in HeaderFooterParts under a new
        /// relationship id, the id the header and footer parts and the document's relationships are written under),
        /// the break type, page size, margins, page numbering, columns, vertical alignment, first-page title page,
        /// right-to-left and the document grid.
        /// </summary>
        private void saveSectionProperty(Section section)
        {
            _writer.WriteStartElement("sectPr", WordprocessingNamespace);
            PageSetup pageSetup = section.PageSetup;
            foreach (HeaderFooter headerFooter in section.HeadersFooters.Existing())
            {
                if (headerFooter.c_FTD.Count == 0 && !headerFooter.c_MUW)
                {
                    continue;
                }
                HeaderFooterType type = headerFooter.c_RJA;
                bool isHeader = type == HeaderFooterType.EvenHeader || type == HeaderFooterType.OddHeader || type == HeaderFooterType.FirstPageHeader;
                string id = NextRelationshipId();
                if (!HeaderFooterParts.ContainsKey(type))
                {
                    HeaderFooterParts.Add(type, new Dictionary<string, HeaderFooter>());
                }
                HeaderFooterParts[type].Add(id, headerFooter);
                _writer.WriteStartElement(isHeader ? "headerReference" : "footerReference", WordprocessingNamespace);
                string kind = "default";
                if (type == HeaderFooterType.EvenHeader || type == HeaderFooterType.EvenFooter)
                {
                    kind = "even";
                }
                else if (type == HeaderFooterType.FirstPageHeader || type == HeaderFooterType.FirstPageFooter)
                {
                    kind = "first";
                }
                _writer.WriteAttributeString("type", WordprocessingNamespace, kind);
                _writer.WriteAttributeString("r", "id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", id);
                _writer.WriteEndElement();
            }

            switch (section.BreakType)
            {
                case SectionBreakType.NoBreak:
                    WriteValue("type", "continuous");
                    break;
                case SectionBreakType.NewColumn:
                    WriteValue("type", "nextColumn");
                    break;
                case SectionBreakType.EvenPage:
                    WriteValue("type", "evenPage");
                    break;
                case SectionBreakType.Oddpage:
                    WriteValue("type", "oddPage");
                    break;
            }

            _writer.WriteStartElement("pgSz", WordprocessingNamespace);
            _writer.WriteAttributeString("w", WordprocessingNamespace, Twips(pageSetup.PageSize.Width));
            _writer.WriteAttributeString("h", WordprocessingNamespace, Twips(pageSetup.PageSize.Height));
            if (pageSetup.Orientation == PageOrientation.Landscape)
            {
                _writer.WriteAttributeString("orient", WordprocessingNamespace, "landscape");
            }
            _writer.WriteEndElement();

            _writer.WriteStartElement("pgMar", WordprocessingNamespace);
            _writer.WriteAttributeString("top", WordprocessingNamespace, Twips(pageSetup.Margins.Top));
            _writer.WriteAttributeString("right", WordprocessingNamespace, Twips(pageSetup.Margins.Right));
            _writer.WriteAttributeString("bottom", WordprocessingNamespace, Twips(pageSetup.Margins.Bottom));
            _writer.WriteAttributeString("left", WordprocessingNamespace, Twips(pageSetup.Margins.Left));
            _writer.WriteAttributeString("header", WordprocessingNamespace, Twips(pageSetup.HeaderDistance));
            _writer.WriteAttributeString("footer", WordprocessingNamespace, Twips(pageSetup.FooterDistance));
            _writer.WriteAttributeString("gutter", WordprocessingNamespace, Twips(pageSetup.Margins.Gutter));
            _writer.WriteEndElement();

            _writer.WriteStartElement("pgNumType", WordprocessingNamespace);
            _writer.WriteAttributeString("fmt", WordprocessingNamespace, GetPageNumberFormat(pageSetup.PageNumberStyle));
            if (pageSetup.RestartPageNumbering)
            {
                _writer.WriteAttributeString("start", WordprocessingNamespace, pageSetup.PageStartingNumber.ToString(CultureInfo.InvariantCulture));
            }
            _writer.WriteEndElement();

            _writer.WriteStartElement("cols", WordprocessingNamespace);
            int columns = section.Columns.Count;
            if (columns > 1)
            {
                _writer.WriteAttributeString("num", WordprocessingNamespace, columns.ToString(CultureInfo.InvariantCulture));
                if (pageSetup.c_HJY)
                {
                    _writer.WriteAttributeString("sep", WordprocessingNamespace, "1");
                }
                _writer.WriteAttributeString("equalWidth", WordprocessingNamespace, pageSetup.c_KJY ? "1" : "0");
                for (int i = 0; i < columns; i++)
                {
                    Column column = section.Columns[i];
                    _writer.WriteStartElement("col", WordprocessingNamespace);
                    _writer.WriteAttributeString("w", WordprocessingNamespace, Twips(column.Width));
                    _writer.WriteAttributeString("space", WordprocessingNamespace, Twips(column.Space));
                    _writer.WriteEndElement();
                }
            }
            else
            {
                _writer.WriteAttributeString("space", WordprocessingNamespace, columns == 1 ? Twips(section.Columns[0].Space) : "720");
            }
            _writer.WriteEndElement();

            switch (pageSetup.VerticalAlignment)
            {
                case PageAlignment.Middle:
                    WriteValue("vAlign", "center");
                    break;
                case PageAlignment.Bottom:
                    WriteValue("vAlign", "bottom");
                    break;
                case PageAlignment.Justified:
                    WriteValue("vAlign", "both");
                    break;
            }
            WriteToggle("titlePg", pageSetup.DifferentFirstPage);
            WriteToggle("bidi", pageSetup.Bidi);
            if (pageSetup.LinePitch > 0)
            {
                _writer.WriteStartElement("docGrid", WordprocessingNamespace);
                _writer.WriteAttributeString("linePitch", WordprocessingNamespace, Twips(pageSetup.LinePitch));
                _writer.WriteEndElement();
            }
            _writer.WriteEndElement();
        }
    }
}
