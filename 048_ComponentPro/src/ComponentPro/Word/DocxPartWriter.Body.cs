/*
 * Writes a document's body as WordprocessingML through the XML writer c_VGR. Body items go either
 * to the table writer or to WriteParagraph. WriteParagraph writes the paragraph properties, adds
 * section properties on the last paragraph of a non-nested body, and then passes each item through
 * a switch on its node type to the run, field, symbol and break writers. Some state is shared
 * between calls: fields are pushed on c_MSX when they start and popped at their end mark, splitRun
 * and splitRunParagraph carry a run that is split after its paragraph closes, a non-empty c_LLY
 * lets only fields and field marks through, and c_MLY collects symbol font names. Table grids are
 * written as column widths taken from lists of boundary positions.
 */
using System;
using System.Collections.Generic;
using ComponentPro.Word;
using mod = ComponentPro.Word;

namespace ComponentPro.Word
{
    /// <summary>
    /// Docx写出类
    /// </summary>
    internal partial class DocxPartWriter
    {
        /// <summary>
        /// Writes the table's w:tblGrid element. The current grid comes from table.Columns, and the
        /// grid written inside tblGridChange comes from c_OYX. Both are read as boundary positions,
        /// so each gridCol is the gap between two neighbouring positions. The Count checks here
        /// keep the position overload from reading index 0 of an empty list.
        /// </summary>
        private void WriteTableGrid(Table table)
        {
            #region Grid

            c_VGR.WriteStartElement("tblGrid", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (table.Columns.Count != 0)
            {
                this.WriteTableGrid(table.Columns);
            }
            // tblGridChange is written inside tblGrid, after the current columns. It is written
            // only when TableGrids is set and the other boundary list has entries.
            if (table.TableGrids != null && table.c_OYX.Count != 0)
            {
                c_VGR.WriteStartElement("tblGridChange", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // The id value comes from c_DXY, which is called once for each tblGridChange
                // written.
                c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", this.c_DXY());

                this.WriteTableGrid(table.c_OYX);

                c_VGR.WriteEndElement();
            }

            // tblGrid is always closed and written, so two empty lists still give an empty grid
            // element.
            c_VGR.WriteEndElement();

            #endregion
        }

        /// <summary>
        /// Turns N boundary positions into N-1 gridCol widths by subtracting each position from the
        /// next. For positions 0, 1440 and 3600 it writes widths 1440 and 2160. A single position
        /// writes no columns, and an empty list throws at positions[0], which is why callers check
        /// Count first.
        /// </summary>
        private void WriteTableGrid(List<float> positions)
        {
            float a_tbl = positions[0];
            float a_grid = 0F;

            for (int i = 1, len = positions.Count; i < len; ++i)
            {
                a_grid = positions[i];
                this.WriteGridColumn(a_grid - a_tbl);
                a_tbl = a_grid;
            }
        }

        private void WriteGridColumn(float width)
        {
            // Math.Round rounds half to even by default, so 1440.5 gives 1440 and 1441.5 gives
            // 1442. The result is written as a whole number in the w attribute.
            int a_col_w = (int)Math.Round(width);

            c_VGR.WriteStartElement("gridCol", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", a_col_w.ToString());
            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Only tables have their own writer here. Every other node type is cast to Paragraph, and
        /// isNested only matters to paragraphs.
        /// </summary>
        private void WriteBodyItem(BodyItem item, bool isNested)
        {
            if (item.NodeType == mod.NodeType.Table)
            {
                this.WriteTable(item as mod.Table);
            }
            else
            {
                this.WriteParagraph(item as mod.Paragraph, isNested);
            }
        }

        /// <summary>
        /// Writes one w:p: a pPr holding the paragraph's properties (and, for the last paragraph of
        /// a non-nested body, the section's sectPr), followed by the items. Work tied to this
        /// paragraph also happens around it: c_BB0 runs before it, the pending-run split and the
        /// column break follow the closing tag, and the writer is flushed at the end.
        /// </summary>
        private void WriteParagraph(Paragraph paragraph, bool isNested)
        {
            // This runs before the skip check below, so a paragraph with PageBreakAfter reaches
            // c_XC0 even when the paragraph itself is left out.
            this.c_BB0(paragraph);
            #region 可以跳过的段落

            // A paragraph is left out only when its text is empty and IsEmptiedByMerge is set.
            if (paragraph.Text == string.Empty && paragraph.IsEmptiedByMerge)
            {
                return;
            }

            #endregion

            c_VGR.WriteStartElement("p", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            c_VGR.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            // The paragraph's properties come before the section's, which the schema puts last in pPr.
            this.c_EB0(paragraph.ParagraphFormat, paragraph);

            // Nested paragraphs, as flagged by the caller's isNested, never carry section
            // properties.
            if (!isNested)
            {
                #region 处理章节

                // NextSibling is null only for the last item of its collection. Only that
                // paragraph gets c_CB0 and, below, the section's properties, which end up inside
                // its pPr.
                if (paragraph.NextSibling == null)
                {
                    this.c_CB0(paragraph);
                }

                if (paragraph.NextSibling == null && paragraph.OwnerBody != null)
                {
                    Section a_section = paragraph.OwnerBody.Owner as Section;
                    // The separator test below is run on the text returned by c_BZX, not on
                    // paragraph.Text itself.
                    string a_text = this.c_BZX(paragraph.Text);

                    if (a_section != null)
                    {
                        // When the text contains the carriageReturn separator, sectPr is not written here.
                        // The text is split and written by SplitPendingRun once this paragraph is closed.
                        if (!a_text.Contains(carriageReturn.ToString()))
                        {
                            this.WriteSectionProperties(a_section);
                        }
                    }
                }

                #endregion
            }

            c_VGR.WriteEndElement();

            this.WriteParagraphItems(paragraph.Items);

            c_VGR.WriteEndElement();

            // splitRun is cleared after use, so the split runs at most once for each pending run.
            if (splitRun != null)
            {
                // This runs after the closing tag, so the paragraphs that SplitPendingRun writes
                // follow this one as siblings instead of nesting inside it.
                this.SplitPendingRun();
                splitRun = null;
            }

            // This also runs after the closing tag. The column break lands either in the next
            // paragraph's items or in a break paragraph written right here.
            this.MoveColumnBreak(paragraph);

            // The writer is flushed once for each written paragraph; skipped paragraphs return
            // before this point.
            c_VGR.Flush();
        }

        /// <summary>
        /// Writes w:sectPr for the section; a null section writes nothing. Footnote properties go
        /// in only when c_D8Z is set, and endnote properties only when endnotesWritten is set.
        /// </summary>
        private void WriteSectionProperties(Section section)
        {
            if (section != null)
            {
                c_VGR.WriteStartElement("sectPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                // The header and footer references and the note properties come first in the schema's order.
                WriteHeaderFooterReferences(section.HeadersFooters);

                if (c_D8Z)
                {
                    this.c_H9Z(section);
                }

                if (endnotesWritten)
                {
                    this.c_J9Z(section);
                }

                c_VGR.WriteStartElement("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // Any break type without its own case is written as continuous.
                switch (section.BreakType)
                {
                    case SectionBreakType.NewColumn:
                        // This overload writes the attribute with the w prefix, the local name val
                        // and the main namespace.
                        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "nextColumn");
                        break;
                    case SectionBreakType.NewPage:
                        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "nextPage");
                        break;
                    case SectionBreakType.EvenPage:
                        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "evenPage");
                        break;
                    case SectionBreakType.Oddpage:
                        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "oddPage");
                        break;
                    default:
                        c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "continuous");
                        break;
                }
                c_VGR.WriteEndElement();

                // Page setup and columns follow the type element in this order.
                c_K9Z(section.PageSetup);
                WriteColumns(section.Columns, section.PageSetup.c_HJY);

                WriteTextDirection(section);

                c_VGR.WriteEndElement();
            }
        }

        /// <summary>
        /// This splits the pending run splitRun at the carriageReturn separator. Everything before the first
        /// separator stays in the run. Each later piece except the last is written at once as its
        /// own paragraph. The last piece goes into a new paragraph held in splitRunParagraph. Writing the
        /// separator as |, the text "a|b|c" writes "b" now, holds "c" in splitRunParagraph, and cuts the run's
        /// text to "a|b".
        /// </summary>
        private void SplitPendingRun()
        {
            string a_text = splitRun.Text;
            // IndexOf returns -1 when there is no separator, which makes index 0 and keeps the
            // whole text in s_end. For "a|b|c", index is 2 and s_end is "b|c".
            int index = a_text.IndexOf(carriageReturn) + 1;

            string s_end = a_text.Substring(index);

            // Each element is one piece after the first separator; "b|c" gives "b" and "c".
            string[] e_string = s_end.Split(carriageReturn);

            Paragraph a_paragraph = splitRun.OwnerParagraph;
            // The clone only supplies the pPr for the pieces written at once; it is not added to
            // the document here.
            Paragraph s_paragraph = a_paragraph.Clone() as Paragraph;

            CharacterFormat a_format = splitRun.CharacterFormat;

            s_paragraph.ParagraphBreakFormat.c_MMW(a_paragraph.ParagraphBreakFormat);

            string txt = string.Empty;

            for (int i = 0, len = e_string.Length; i < len; ++i)
            {
                txt = e_string[i];
                // The last piece is not written now. It becomes a new paragraph, kept in
                // splitRunParagraph, that copies the owner paragraph's format, style, break format
                // and list format and holds a clone of the run.
                if (i == len - 1)
                {
                    splitRunParagraph = new mod.Paragraph(a_paragraph.Document);
                    splitRunParagraph.ParagraphFormat.c_MMW(a_paragraph.ParagraphFormat);

                    if (a_paragraph.StyleName != null)
                    {
                        splitRunParagraph.ApplyStyle(a_paragraph.StyleName);
                    }
                    splitRunParagraph.ParagraphBreakFormat.c_MMW(a_paragraph.ParagraphBreakFormat);
                    if (a_paragraph.ListFormat != null)
                    {
                        splitRunParagraph.ListFormat.c_MMW(a_paragraph.ListFormat);
                    }

                    // Cloning the run keeps its character format for the held piece; only the text
                    // is replaced.
                    TextRange a_range = splitRun.Clone() as TextRange;
                    a_range.Text = txt;
                    splitRunParagraph.Items.Add(a_range);

                    // The run is truncated at the last separator, which drops the final piece now
                    // held in splitRunParagraph.
                    int last = a_text.LastIndexOf(carriageReturn.ToString());
                    // last is found in a_text, read at the start, so for "a|b|c" it is 3 and the
                    // run keeps "a|b".
                    splitRun.Text = splitRun.Text.Substring(0, last);
                }
                else
                {
                    // Clearing these on the clone keeps page breaks out of the pPr written for the
                    // extra paragraphs.
                    s_paragraph.ParagraphFormat.PageBreakAfter = false;
                    s_paragraph.ParagraphFormat.PageBreakBefore = false;

                    // Each middle piece is written as a complete w:p with a single run, after
                    // WriteParagraph has already closed the owner paragraph.
                    c_VGR.WriteStartElement("p", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    c_VGR.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    this.c_EB0(s_paragraph.ParagraphFormat, s_paragraph);
                    c_VGR.WriteEndElement();

                    c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    this.c_MB0(a_format);
                    // A piece that is exactly backslash followed by t becomes a w:tab element
                    // instead of text, the same rule WritePlainRun uses.
                    if (txt == backslash + "t")
                    {
                        c_VGR.WriteStartElement("tab", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        c_VGR.WriteEndElement();
                    }
                    else
                    {
                        bool preserve = a_format.c_O3W;
                        this.c_LB0(txt, preserve);
                    }
                    c_VGR.WriteEndElement();

                    c_VGR.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// After each item, InsertHeldBackParagraph is called with the index of the next item. For the last item,
        /// that index equals Count.
        /// </summary>
        private void WriteBodyItems(ComponentPro.Word.BodyItemCollection items, bool isNested)
        {
            // Count is read again on every pass, so items added to the collection at index i or
            // later while writing are also written.
            int i = 0;
            while (i < items.Count)
            {
                ComponentPro.Word.BodyItem bodyItem = items[i];
                this.WriteBodyItem(bodyItem, isNested);
                ++i;
                this.InsertHeldBackParagraph(items, i);
            }
        }

        private void WriteParagraphItems(ParagraphItemCollection items)
        {
            ParagraphItem a_item = null;
            // Count is read on every pass. A Break that MoveColumnBreak inserted at index 0 before
            // this paragraph was written is written first.
            for (int i = 0; i < items.Count; i++)
            {
                a_item = items[i];
                this.WriteParagraphItem(a_item);
            }
        }

        /// <summary>
        /// Writes one paragraph item by its node type. The watermark comes first when c_MUW accepts
        /// the item, c_PXY can then drop the item, and c_PB0 runs for every item that is kept.
        /// After the switch, one extra element is closed for insert and delete revisions.
        /// </summary>
        private void WriteParagraphItem(ParagraphItem item)
        {
            if (this.c_MUW(item))
            {
                // The watermark is written before c_PXY is checked, so it still goes out when the
                // item itself is skipped.
                this.WriteWatermark(item.Document.Watermark);
            }

            // c_PXY returns true only when c_LLY has entries and the item is neither a field nor a
            // field mark. While that list is non-empty, only fields and field marks are written.
            if (this.c_PXY(item))
            {
                return;
            }


            this.c_PB0(item);

            switch (item.NodeType)
            {
                case ComponentPro.Word.NodeType.Picture:
                    this.c_QB0(item);
                    break;
                case ComponentPro.Word.NodeType.Shape:
                    // For a shape inside a header or footer, c_VNY takes c_RJA from that
                    // container, and c_WNY is true only while the shape's text boxes are written.
                    // c_VNY keeps its value afterwards.
                    if (this.c_CYY(item.OwnerParagraph) is HeaderFooter)
                    {
                        c_VNY = (this.c_CYY(item.OwnerParagraph) as HeaderFooter).c_RJA;
                        c_WNY = true;
                    }
                    TextBoxList a_shapes = (item as mod.ShapeObject).TextBoxes;
                    this.c_RB0(a_shapes);
                    c_WNY = false;
                    break;
                case ComponentPro.Word.NodeType.BookmarkStart:
                    ComponentPro.Word.BookmarkStart a_start = item as ComponentPro.Word.BookmarkStart;
                    this.c_SB0(a_start);
                    break;
                case ComponentPro.Word.NodeType.BookmarkEnd:
                    this.c_TB0(item as BookmarkEnd);
                    break;
                case ComponentPro.Word.NodeType.Field:
                    // When c_F5Y accepts the field, nothing is written and the field is not
                    // pushed.
                    if (this.c_F5Y(item))
                    {
                        break;
                    }

                    // The field is pushed before its start is written. WriteFieldMark pops it at the
                    // field's end mark.
                    c_MSX.Push(item as WordField);
                    this.c_UB0(item as WordField);
                    break;
                case ComponentPro.Word.NodeType.MergeField:
                    this.WriteSimpleMergeField(item as MergeField);
                    break;
                case ComponentPro.Word.NodeType.TOC:
                    this.WriteTocFieldStart(item as TableOfContent);
                    break;
                case ComponentPro.Word.NodeType.FieldMark:
                    this.c_XB0(item as FieldMark);
                    break;
                case ComponentPro.Word.NodeType.DropDownFormField:
                    this.WriteDropDownFormField(item as DropDownFormField);
                    break;
                case ComponentPro.Word.NodeType.TextFormField:
                    this.WriteTextFormField(item as TextFormField);
                    break;
                case ComponentPro.Word.NodeType.CheckBox:
                    this.WriteCheckBoxFormField(item as CheckBoxFormField);
                    break;
                case ComponentPro.Word.NodeType.SeqField:
                    this.WriteSequenceField(item as SequenceField);
                    break;
                case ComponentPro.Word.NodeType.Comment:
                    this.WriteCommentReference(item as Comment);
                    break;
                case ComponentPro.Word.NodeType.TextBox:
                    this.c_DC0(item);
                    break;
                case ComponentPro.Word.NodeType.Footnote:
                    this.WriteNoteReference(item as ComponentPro.Word.Footnote);
                    break;
                case ComponentPro.Word.NodeType.Symbol:
                    Symbol a_symbol = item as Symbol;

                    c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    this.c_MB0(a_symbol.CharacterFormat);
                    c_VGR.WriteStartElement("sym", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                    // The char attribute is F0 followed by the character code in upper-case hex,
                    // so a code of 65 gives F041.
                    c_VGR.WriteAttributeString("char", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "F0" + Convert.ToString(a_symbol.CharacterCode, 16).ToUpper());
                    c_VGR.WriteAttributeString("font", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", a_symbol.FontName);

                    // c_MLY is created on first use and holds each symbol font name once, in the
                    // order first seen.
                    if (c_MLY == null)
                    {
                        c_MLY = new List<string>();
                    }

                    if (!c_MLY.Contains(a_symbol.FontName))
                    {
                        c_MLY.Add(a_symbol.FontName);
                    }

                    c_VGR.WriteEndElement();
                    c_VGR.WriteEndElement();

                    break;
                case ComponentPro.Word.NodeType.Break:
                    c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    ComponentPro.Word.Break @break = item as ComponentPro.Word.Break;
                    
                    this.c_MB0(@break.c_C1W.CharacterFormat);
                    c_VGR.WriteStartElement("br", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    // A line break, and any type other than page or column, gets a bare w:br with
                    // no type attribute.
                    if (@break.BreakType != BreakType.LineBreak)
                    {
                        switch (@break.BreakType)
                        {
                            case BreakType.PageBreak:
                                c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "page");
                                break;
                            case BreakType.ColumnBreak:
                                c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "column");
                                break;
                        }
                    }
                    c_VGR.WriteEndElement();
                    c_VGR.WriteEndElement();
                    break;
                case ComponentPro.Word.NodeType.XmlParaItem:
                    this.c_FC0(item as KeptXmlItem);
                    break;
                case ComponentPro.Word.NodeType.CommentMark:
                    this.WriteCommentMark(item as ComponentPro.Word.CommentMark);
                    break;
                case ComponentPro.Word.NodeType.OleObject:
                    this.c_HC0(item as ComponentPro.Word.OleObject);
                    break;
                // EmbededField items produce no output here.
                case ComponentPro.Word.NodeType.EmbededField:
                    break;
                default:
                    this.WritePlainRun(item);
                    break;
            }

            // One more element is closed for items marked as an insert or delete revision. A
            // matching start element must already be open for this item, so changing either side
            // alone breaks the XML nesting.
            if (item.IsDeleteRevision || item.IsInsertRevision)
            {
                c_VGR.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes a TextRange as a w:r with its run properties and either a w:tab or the text
        /// through c_KC0. Non-text items, items accepted by c_F5Y and an item two places after a
        /// FILENAME field write nothing.
        /// </summary>
        private void WritePlainRun(ParagraphItem item)
        {
            if (item.PreviousSibling != null)
            {
                // Checks the sibling two places back; when it is a FILENAME field, this item is
                // left out. WriteFieldMark likewise writes no field marks for FILENAME fields.
                if (item.PreviousSibling.PreviousSibling != null)
                {
                    mod.WordField pdfn = item.PreviousSibling.PreviousSibling as mod.WordField;
                    if (pdfn != null)
                    {
                        if (pdfn.FieldType == FieldType.FieldFileName)
                        {
                            return;
                        }
                    }
                }
            }

            if (this.c_F5Y(item))
            {
                return;
            }

            TextRange a_range = item as TextRange;

            if (a_range == null)
            {
                return;
            }

            c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_MB0(a_range.CharacterFormat);
            if (a_range.Text == backslash + "t")
            {
                c_VGR.WriteStartElement("tab", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                c_VGR.WriteEndElement();
            }
            else
            {
                this.c_KC0(item);
            }
            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Maps a field type to its field-code keyword, most of them followed by one space, so
        /// FieldPage gives "PAGE ". FieldFormula maps to "= " and FieldIndexEntry to "XE ". Any
        /// type without a case returns an empty string.
        /// </summary>
        private string c_MC0(FieldType fieldType)
        {
            switch (fieldType)
            {
                case FieldType.FieldAdvance:
                    return "ADVANCE ";
                case FieldType.FieldAuthor:
                    return "AUTHOR ";
                case FieldType.FieldAutoNum:
                    return "AUTONUM ";
                case FieldType.FieldAutoNumLegal:
                    return "AUTONUMLGL ";
                case FieldType.FieldAutoNumOutline:
                    return "AUTONUMOUT ";
                case FieldType.FieldAutoText:
                    return "AUTOTEXT ";
                case FieldType.FieldAutoTextList:
                    return "AUTOTEXTLIST ";
                case FieldType.FieldAsk:
                    return "ASK ";
                case FieldType.FieldBarCode:
                    return "BARCODE ";
                case FieldType.FieldComments:
                    return "COMMENTS ";
                case FieldType.FieldCreateDate:
                    return "CREATEDATE ";
                case FieldType.FieldDate:
                    return "DATE ";
                case FieldType.FieldDocProperty:
                    return "DOCPROPERTY ";
                case FieldType.FieldDocVariable:
                    return "DOCVARIABLE ";
                case FieldType.FieldEditTime:
                    return "EDITTIME ";
                case FieldType.FieldIf:
                    return "IF ";
                case FieldType.FieldFillIn:
                    return "FILLIN ";
                case FieldType.FieldFileName:
                    return "FILENAME ";
                case FieldType.FieldFileSize:
                    return "FILESIZE ";
                case FieldType.FieldFormCheckBox:
                    return "FORMCHECKBOX ";
                case FieldType.FieldFormDropDown:
                    return "FORMDROPDOWN ";
                case FieldType.FieldFormTextInput:
                    return "FORMTEXT ";
                case FieldType.FieldFormula:
                    return "= ";
                case FieldType.FieldGoToButton:
                    return "GOTOBUTTON ";
                case FieldType.FieldHyperlink:
                    return "HYPERLINK ";
                case FieldType.FieldIncludePicture:
                    return "INCLUDEPICTURE ";
                case FieldType.FieldIncludeText:
                    return "INCLUDETEXT ";
                case FieldType.FieldIndex:
                    return "INDEX ";
                case FieldType.FieldInfo:
                    return "INFO ";
                case FieldType.FieldKeyWord:
                    return "KEYWORD ";
                case FieldType.FieldLastSavedBy:
                    return "LASTSAVEDBY ";
                case FieldType.FieldLink:
                    return "LINK ";
                case FieldType.FieldListNum:
                    return "LISTNUM ";
                case FieldType.FieldMacroButton:
                    return "MACROBUTTON ";
                case FieldType.FieldMergeField:
                    return "MERGEFIELD ";
                case FieldType.FieldNoteRef:
                    return "NOTEREF ";
                case FieldType.FieldNumChars:
                    return "NUMCHARS ";
                case FieldType.FieldNumPages:
                    return "NUMPAGES ";
                case FieldType.FieldNumWords:
                    return "NUMWORDS ";
                case FieldType.FieldPage:
                    return "PAGE ";
                case FieldType.FieldPageRef:
                    return "PAGEREF ";
                case FieldType.FieldPrint:
                    return "PRINT ";
                case FieldType.FieldPrintDate:
                    return "PRINTDATE ";
                case FieldType.FieldPrivate:
                    return "PRIVATE ";
                case FieldType.FieldQuote:
                    return "QUOTE ";
                case FieldType.FieldRef:
                    return "REF ";
                case FieldType.FieldRevisionNum:
                    return "REVNUM ";
                case FieldType.FieldSaveDate:
                    return "SAVEDATE ";
                case FieldType.FieldSection:
                    return "SECTION ";
                case FieldType.FieldSectionPages:
                    return "SECTIONPAGES ";
                case FieldType.FieldSequence:
                    return "SEQ ";
                case FieldType.FieldSet:
                    return "SET ";
                case FieldType.FieldStyleRef:
                    return "STYLEREF ";
                case FieldType.FieldSubject:
                    return "SUBJECT ";
                case FieldType.FieldSymbol:
                    return "SYMBOL ";
                case FieldType.FieldTemplate:
                    return "TEMPLATE ";
                case FieldType.FieldTime:
                    return "TIME ";
                case FieldType.FieldTitle:
                    return "TITLE ";
                case FieldType.FieldTOA:
                    return "TOA ";
                case FieldType.FieldTOC:
                    return "TOC ";
                case FieldType.FieldUserAddress:
                    return "USERADDRESS ";
                case FieldType.FieldUserInitials:
                    return "USERINITIALS ";
                case FieldType.FieldUserName:
                    return "USERNAME ";
                case FieldType.FieldAddin:
                    return "ADDIN ";
                case FieldType.FieldAddressBlock:
                    return "ADDRESSBLOCK";
                case FieldType.FieldBidiOutline:
                    return "BIDIOUTLINE";
                case FieldType.FieldIndexEntry:
                    return "XE ";
            }
            return string.Empty;
        }

        /// <summary>
        /// Maps a TextFormat to a \* format switch built on backslash, so Uppercase gives \* Upper.
        /// Any other value gives an empty string.
        /// </summary>
        private string c_LC0(TextFormat textFormat)
        {
            switch (textFormat)
            {
                case TextFormat.Uppercase:
                    return backslash + "* Upper";
                case TextFormat.Lowercase:
                    return backslash + "* Lower";
                case TextFormat.FirstCapital:
                    return backslash + "* FirstCap";
                case TextFormat.Titlecase:
                    return backslash + "* Caps";
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes fldCharType on whatever element is open, so it must be called right after the
        /// fldChar start and before any child or end element.
        /// </summary>
        private void c_NC0(string charType)
        {
            c_VGR.WriteAttributeString("fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", charType);
        }

        /// <summary>
        /// Writes the sibling chain from item onward: field starts through c_UB0, marks through
        /// WriteFieldMark and TextRanges as runs, while other item types are passed over. depth
        /// counts the fields opened during the walk. Starting just after a field start with depth
        /// 0, a nested field raises depth to 1 and its end lowers it to 0; the next end mark is
        /// then written and ends the walk.
        /// </summary>
        private void c_PC0(ParagraphItem item, int depth = 0)
        {
            if (item == null)
            {
                return;
            }

            if (item is WordField)
            {
                ++depth;
                this.c_UB0(item as WordField);
            }
            else if (item is mod.FieldMark)
            {
                this.WriteFieldMark(item as mod.FieldMark);
                if ((item as mod.FieldMark).Type == FieldMarkType.FieldEnd)
                {
                    if (depth == 0)
                    {
                        return;
                    }
                    --depth;
                }
            }
            else if (item is TextRange)
            {
                c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                this.c_MB0((item as TextRange).CharacterFormat);
                this.c_KC0(item);

                c_VGR.WriteEndElement();
            }
            // The walk also ends when NextSibling is null or not a ParagraphItem. Each sibling
            // visited adds one call to the stack.
            this.c_PC0(item.NextSibling as ParagraphItem, depth);
        }

        /// <summary>
        /// Writes a separate or end run for a field mark, using the field returned by c_D5Y. Marks
        /// of some field types produce no run. An end mark pops c_MSX whenever c_XSW is set,
        /// whether or not its run was written.
        /// </summary>
        private void WriteFieldMark(ComponentPro.Word.FieldMark fieldMark)
        {
            WordField pdfn = c_D5Y(fieldMark) as WordField;


            // With UpdateFields on and a DocVariable field in c_XSW, an end mark first gets the
            // separator and run that c_SC0 writes.
            if (this.c_U7Q.UpdateFields && this.c_XSW != null)
            {
                if (this.c_XSW.FieldType == FieldType.FieldDocVariable)
                {
                    if (fieldMark.Type == FieldMarkType.FieldEnd)
                    {
                        this.c_SC0(fieldMark);
                    }
                }
            }

            // A run is written when no field is found, or when the field's type is none of the
            // eleven listed here.
            if (pdfn == null || (pdfn != null && pdfn.FieldType != FieldType.FieldCompare
                && pdfn.FieldType != FieldType.FieldDatabase && pdfn.FieldType != FieldType.FieldMergeRec && pdfn.FieldType != FieldType.FieldMergeSeq
                && (pdfn.FieldType != FieldType.FieldNext && pdfn.FieldType != FieldType.FieldNextIf && pdfn.FieldType != FieldType.FieldSkipIf
                && pdfn.FieldType != FieldType.FieldShape && pdfn.FieldType != FieldType.FieldHyperlink && pdfn.FieldType != FieldType.FieldFileName
                && pdfn.FieldType != FieldType.FieldIncludePicture)))
            {
                c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // When c_LVX is set on the mark's format, that format is overwritten with the
                // field's character format, which changes the mark itself.
                if (fieldMark.c_FLW.c_LVX && pdfn != null)
                {
                    fieldMark.c_FLW.c_MMW(pdfn.CharacterFormat);
                }

                // c_XSW's character format wins over the mark's own whenever c_XSW is set.
                CharacterFormat a_format = this.c_XSW != null ? this.c_XSW.CharacterFormat : fieldMark.c_FLW;

                this.c_MB0(a_format);

                c_VGR.WriteStartElement("fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // Every mark type other than FieldSeparator is written as end.
                string operate = (fieldMark.Type == FieldMarkType.FieldSeparator) ? "separate" : "end";
                this.c_NC0(operate);
                c_VGR.WriteEndElement();

                c_VGR.WriteEndElement();

                // After the separator of a text form field, c_UC0 writes more output directly
                // after the separate run.
                if (fieldMark.Type == FieldMarkType.FieldSeparator && pdfn != null && pdfn.FieldType == FieldType.FieldFormTextInput)
                {
                    TextFormField field = pdfn as TextFormField;
                    if (field != null)
                    {
                        this.c_UC0(field);
                    }
                }
            }

            // Pops the field pushed in WriteParagraphItem, but only when a current field exists.
            if (fieldMark.Type == FieldMarkType.FieldEnd && this.c_XSW != null)
            {
                c_MSX.Pop();
            }
        }

        /// <summary>
        /// Acts only on an end mark whose previous sibling is a field, while UpdateFields is on, so
        /// the field has no separator of its own. It writes a separate mark and a run, both with
        /// the end mark's format, before the end mark is written. The new mark is a separator, so
        /// the nested WriteFieldMark call does not come back here and does not pop c_MSX.
        /// </summary>
        private void c_SC0(FieldMark fieldMark)
        {
            if (fieldMark.PreviousSibling as WordField != null && this.c_U7Q.UpdateFields && fieldMark.Type == FieldMarkType.FieldEnd)
            {
                ComponentPro.Word.FieldMark a_fieldmark = new FieldMark(this.c_U7Q, FieldMarkType.FieldSeparator);
                a_fieldmark.c_FLW.c_MMW(fieldMark.c_FLW);
                this.WriteFieldMark(a_fieldmark);

                TextRange a_textrange = new TextRange(this.c_U7Q);
                a_textrange.CharacterFormat.c_MMW(fieldMark.c_FLW);
                a_textrange.c_DNW(fieldMark.OwnerParagraph);
                this.WritePlainRun(a_textrange);
            }
        }

        /// <summary>
        /// Looks exactly two siblings back from the picture. When that node is a HYPERLINK field,
        /// writes a:hlinkClick with its own declaration of the a namespace and lets c_WC0 fill it.
        /// With fewer than two siblings, or any other node there, nothing is written.
        /// </summary>
        private void c_VC0(Picture picture)
        {
            INode node = picture;
            int i = 0;
            while (i < 2)
            {
                node = node.PreviousSibling;
                if (node == null)
                {
                    break;
                }
                ++i;
            }

            if (node != null && node as WordField != null)
            {
                WordField field = node as WordField;
                if (field.FieldType != FieldType.FieldHyperlink)
                {
                    return;
                }
                c_VGR.WriteStartElement("hlinkClick", "http://schemas.openxmlformats.org/drawingml/2006/main");
                c_VGR.WriteAttributeString(XmlnsPrefix, "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
                this.c_WC0(field);
                c_VGR.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes each text box of a shape with the same c_DC0 that TextBox items use.
        /// </summary>
        private void c_RB0(TextBoxList shapes)
        {
            foreach (TextBox textbox in shapes)
            {
                this.c_DC0(textbox);
            }
        }

        /// <summary>
        /// Finds the container a picture belongs to, using the OLE object's paragraph when the
        /// picture sits inside one. For a table cell, the body is the OwnerBody reached through the
        /// row's c_APW; otherwise it is the paragraph's owner. The result is a HeaderFooter when
        /// that body is one, or when it belongs to a text box whose paragraph lies in a
        /// HeaderFooter; otherwise it is the body's owner.
        /// </summary>
        private INode c_B6Y(Picture picture)
        {
            Paragraph paragraph = picture.OwnerParagraph;

            if (picture.Owner as ComponentPro.Word.OleObject != null)
            {
                paragraph = (picture.Owner as ComponentPro.Word.OleObject).OwnerParagraph;
            }

            TableCell a_cell = paragraph.Owner as TableCell;

            Node a_owner = paragraph.Owner.Owner;

            INode o_body;
            if (a_cell != null)
            {
                o_body = a_cell.OwnerRow.c_APW.OwnerBody;
            }
            else
            {
                o_body = paragraph.Owner;
            }

            a_owner = o_body.Owner;


            mod.HeaderFooter pic_in_hf;
            if (a_owner as TextBox != null && (a_owner as TextBox).OwnerParagraph != null)
            {
                pic_in_hf = (a_owner as TextBox).OwnerParagraph.OwnerBody as mod.HeaderFooter;
            }
            else
            {
                pic_in_hf = o_body as mod.HeaderFooter;
            }

            if (pic_in_hf != null)
            {
                return pic_in_hf;
            }

            return a_owner;
        }

        private bool c_PXY(ParagraphItem item)
        {
            if (item is WordField || item is mod.FieldMark)
            {
                return false;
            }

            if (c_LLY == null || c_LLY.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// WriteParagraph calls this before starting the paragraph's own w:p, so whatever c_XC0
        /// writes comes ahead of it.
        /// </summary>
        private void c_BB0(Paragraph paragraph)
        {
            if (paragraph.ParagraphFormat.PageBreakAfter)
            {
                this.c_XC0(paragraph);
            }
        }

        /// <summary>
        /// For a paragraph with ColumnBreakAfter that is not first in its collection, moves the
        /// break forward. It goes into the next paragraph as a leading Break item or, when no
        /// paragraph follows, into a break paragraph written right away. Inserting the Break
        /// changes the document model, and the Break case of WriteParagraphItem writes it later.
        /// </summary>
        private void MoveColumnBreak(ComponentPro.Word.INode node)
        {
            if (node as mod.Paragraph != null && (node as mod.Paragraph).ParagraphFormat.ColumnBreakAfter
                && node.PreviousSibling != null)
            {
                if (node.NextSibling as mod.Paragraph != null)
                {
                    mod.Paragraph a_para = node.NextSibling as mod.Paragraph;
                    a_para.Items.Insert(0, new mod.Break(a_para.Document, BreakType.ColumnBreak));
                }
                else
                {
                    this.WriteBreakParagraph(ComponentPro.Word.BreakType.ColumnBreak);
                }
            }
        }

        /// <summary>
        /// Writes a bare paragraph with a single break run and no pPr or rPr. Only column and page
        /// breaks get a type attribute.
        /// </summary>
        private void WriteBreakParagraph(BreakType breakType)
        {
            c_VGR.WriteStartElement("p", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteStartElement("br", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (breakType == mod.BreakType.ColumnBreak)
            {
                c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "column");
            }
            else if (breakType == mod.BreakType.PageBreak)
            {
                c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "page");
            }
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
        }
    }
}
