/*
 * Writes parts of a Word document model as WordprocessingML through the shared XML writer
 * m_xWriter: text runs, footnote and endnote reference marks, the opening runs of a
 * table-of-contents field, and section properties. PrintField turns a text range into run
 * elements. When the range's text holds '\r', PrintField writes the first piece at once and
 * inserts a new paragraph after the owner holding the last piece plus the items that followed the
 * range. It leaves the middle pieces in the shared fields m_Str and m_text, and W_Text later
 * writes them as separate paragraphs. WriteRunText breaks run text at control characters into text
 * elements and break, tab or hyphen elements. WriteSectPrototype writes one sectPr by calling the
 * header/footer, page setup, column, protection, direction and grid helpers in a fixed order,
 * turning point lengths into twips by multiplying by 20.
 */
using System;
using System.Windows.Threading;
using System.Reflection;
using System.Resources;

using ComponentPro.Word; 

internal partial class DocxDocumentWriter
{
     /// <summary>
     /// Writes one paragraph item as run output; any item that is not a TextRange produces nothing.
     /// A text range also produces nothing when it sits two items after a FILENAME field, belongs
     /// to a form field, or has empty text.
     /// </summary>
     private void PrintField(ParagraphItem pg)
     {
         if (pg is TextRange)
         {
             // The item two positions back is tested, not the immediate neighbour; both siblings
             // are checked for null first so the chain never dereferences a missing node.
             if (pg.PreviousSibling != null && pg.PreviousSibling.PreviousSibling != null 
                 && pg.PreviousSibling.PreviousSibling is WordField && (pg.PreviousSibling.PreviousSibling as WordField).FieldType
                 == FieldType.FieldFileName)
                 return;

             if (IsFormField(pg))
                 return;

             TextRange para = pg as TextRange;
             // Empty text returns before any element is opened, so no empty run is written.
             if (para.Text == string.Empty)
                 return;

             // Check whether footnote/endnote symbol
             Footnote note = null;
             // note is set only when the range's paragraph lives in a body whose owner is a
             // Footnote; for ordinary body text it stays null and both tests below fail.
             if (para.OwnerParagraph != null && para.OwnerParagraph.OwnerBody != null)
                     note = para.OwnerParagraph.OwnerBody.Owner as Footnote;

            // A note mark replaces the text when the range's text is the single character 2, or
            // when the note is auto-numbered and this range is the first item of the note's first
            // paragraph. Both alternatives require a non-null note, which also means
            // OwnerParagraph is set for the second test.
            if ((note != null && para.Text == ((char)2).ToString()) || (note != null && note.IsAutoNumbered
                && para.PreviousSibling == null && para.OwnerParagraph.PreviousSibling == null))
            {
                m_xWriter.WriteStartElement("w", "r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                WriteCharacterFormatting(para.CharacterFormat);

                // The note type picks the mark element: Endnote gets endnoteRef and every other
                // type gets footnoteRef. The run holds only formatting and the mark, with no text.
                if (note.FootnoteType == FootnoteType.Endnote)
                {
                    m_xWriter.WriteStartElement("endnoteRef", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    m_xWriter.WriteEndElement();
                }
                else
                {
                    m_xWriter.WriteStartElement("footnoteRef", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    m_xWriter.WriteEndElement();
                }

                // Closes the run and returns, so the mark character itself is never written as
                // text.
                m_xWriter.WriteEndElement();
                return;
            }
             // ReplaceString runs before the '\r' search, so the split below works on its output,
             // not on the raw text.
             string temp = ReplaceString(para.Text);
             // Determine whether there are paragraph mask '\r' in the text.
             int Counts = temp.IndexOf('\r');
             // Splitting needs an owner paragraph; text with '\r' but no owner paragraph falls to
             // the else branch and is written whole as one run. Example: "A\rB\rC" splits into
             // {"A","B","C"}; "A" is written in the run below, "C" goes into the new paragraph,
             // and "B" stays in m_Str for W_Text. With a single '\r' there is no middle piece.
             if (Counts != -1 && para.OwnerParagraph != null)
             {
                 // Split the paragraph.
                 m_Str=temp.Split(new char[] { '\r' });
                 //break the text part in the paragraph
                 m_text = para;
                 //Write the first text of the paragraph.
                 m_xWriter.WriteStartElement("w", "r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                 WriteCharacterFormatting(para.CharacterFormat);
                 WriteRunText(m_Str[0], para.CharacterFormat.Regular);
                 m_xWriter.WriteEndElement();

                 //clone new Paragraph to insert data which have break
                 Paragraph newp = new Paragraph(m_document);

                 // newt carries the last piece of the split text into the new paragraph.
                 TextRange newt = new TextRange(m_document);
                 //Gets the owner paragraph and its body
                 Paragraph p = para.OwnerParagraph;
                 // The owner is cast to Body, and the new paragraph is inserted into that body's
                 // child nodes.
                 Body t = para.OwnerParagraph.Owner as Body;
                 // The new paragraph copies paragraph, list and break formatting from the
                 // original, so the text after the last '\r' keeps the look of the paragraph it
                 // came from.
                 newp.ParagraphFormat.CopyFormat(p.ParagraphFormat);
                 newp.ListFormat.CopyFormat(p.ListFormat);
                 // ApplyStyle is called only when the original paragraph has a style name.
                 if(p.StyleName!=null)
                    newp.ApplyStyle(p.StyleName);
                 newp.ParagraphBreakFormat.CopyFormat(p.ParagraphBreakFormat);
                 // Position right after the original paragraph, so the new paragraph follows it in
                 // the body.
                 int index = p.GetThisNodeIndex() + 1;

                 t.ChildNodes.Insert(index, newp);
                 // For "A\rB\rC" this is "C"; for text ending in '\r' it is the empty string.
                 newt.Text = m_Str[m_Str.Length - 1];
                 newt.CharacterFormat.CopyFormat(para.CharacterFormat);
                 // Inserted at position 0 so the last piece comes before the items that copyNode
                 // then moves over from after this range.
                 newp.Items.Insert(0, newt);
                 //copy paragraphs after text
                 copyNode(newp, p, para.GetThisNodeIndex() + 1);

             }
             else
             {
                 //Writes the text as a single run.
                 m_xWriter.WriteStartElement("w", "r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                 WriteCharacterFormatting(para.CharacterFormat);
                 // Without a usable '\r' the whole replaced text goes into a single run.
                 WriteRunText(temp, para.CharacterFormat.Regular);
                 m_xWriter.WriteEndElement();
             }
         }
     }
     //write the remaining string after break to the docx file
     private void W_Text()
     {

         // Writes the middle pieces of the most recent split made by PrintField, so PrintField
         // must have set m_text and m_Str first; formatting and paragraph come from that split
         // range.
         CharacterFormat charF = m_text.CharacterFormat;
         Paragraph p = m_text.OwnerParagraph;
         string temp=string.Empty;
         // Skips the first and last pieces, which PrintField already placed. Example: for
         // {"A","B","C"} only i = 1 runs; with two pieces the body never runs.
         for (int i = 1; i < m_Str.Length - 1; i++)
         {

             temp = m_Str[i];
             //The page break settings of the original paragraph are cleared
             p.ParagraphFormat.PageBreakAfter = false;
             p.ParagraphFormat.PageBreakBefore = false;
             //WRITE the new paragraph that the text between the '\r' and '\r'
             m_xWriter.WriteStartElement("p", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");//the new paragraph

             //Get the new paragraph properties
             m_xWriter.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
             // Every extra paragraph reuses the original paragraph's properties.
             WriteParagraphFormat(p.ParagraphFormat,p);
             m_xWriter.WriteEndElement();

             //Write the text between the '\r' and '\r'
             m_xWriter.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
             WriteCharacterFormatting(charF);
             // CharacterFormat.Regular is passed as the flag that makes WriteText choose delText
             // over t.
             bool All = charF.Regular;
             WriteRunText(temp, All);
             m_xWriter.WriteEndElement();

             // Closes the paragraph opened for this piece; each middle piece becomes one paragraph
             // with one run.
             m_xWriter.WriteEndElement();
         }
     }
     /// <summary>
     /// Writes the run text.
     /// </summary>
     /// <param name="text">The text.</param>
     /// <param name="isDeletedText">if set to <c>true</c> [is deleted text].</param>
     private void WriteRunText(string text, bool isDeletedText)
     {
         // Form feed, vertical tab, tab, 0x1E and 0x1F each become their own element; all other
         // characters go out as text.
         char[] SpecialChar = new char[] { (char)12, (char)11, '\t', (char)0x1E, (char)0x1f };
         // Search for special chars
         int CharPos = 0;
         // CharPos stays 0 and the consumed part is cut off the front of text after each match, so
         // Substring(CharPos, nextPos) is exactly the text before the special char. Example:
         // "ab\tc" writes "ab", a tab element, then the tail "c".
         int nextPos = text.IndexOfAny(SpecialChar);
         while (nextPos != -1)
         {
             // Write the text that before the special char.
             string strText = text.Substring(CharPos, nextPos);
             char c = text[nextPos];
             // Empty pieces are skipped, so "\t\t" gives two tab elements and no empty text
             // element.
             if (strText != string.Empty)
                 WriteText(strText, isDeletedText);

             switch (c)
             {
                 case '\n':
                     break;
                 // Form feed becomes a br with type "page".
                 case (char)12:
                     {
                         // Write page break
                         m_xWriter.WriteStartElement("w", "br", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                         m_xWriter.WriteAttributeString("w", "type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "page");
                         m_xWriter.WriteEndElement();
                         break;
                     }
                 case '\t':
                     {
                         // <w:tab/> element
                         m_xWriter.WriteStartElement("w", "tab", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                         m_xWriter.WriteEndElement();
                         break;
                     }
                 // Vertical tab becomes a br without a type attribute, a plain line break.
                 case (char)11:
                     {
                         // Writer line break
                         m_xWriter.WriteStartElement("w", "br", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                         m_xWriter.WriteEndElement();
                         break;
                     }
                 case (char)0x1E:
                     {
                         // Write noBreakHyphen
                         m_xWriter.WriteStartElement("noBreakHyphen", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                         m_xWriter.WriteEndElement();
                         break;
                     }
                 case (char)0x1F:
                     {
                         // Write softHyphen
                         m_xWriter.WriteStartElement("softHyphen", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                         m_xWriter.WriteEndElement();
                         break;
                     }
             }
             // Drops everything up to and including the special char, so the next search starts at
             // the front of the remainder.
             text = text.Substring(nextPos + 1);
             nextPos = text.IndexOfAny(SpecialChar);
         }

         // Write the tail text
         if (text != string.Empty)
             WriteText(text, isDeletedText);
     }
     //copy the paragraph items after the given index into the new paragraph
     //and remove them from the original paragraph.
     void copyNode(Paragraph np, Paragraph p,int index)
     {
         // Clones the items from index to the end into np and only then removes the originals.
         // Example: index 3 in a paragraph of 5 items clones items 3 and 4, then removes positions
         // 3 to 4. When index equals the count nothing is cloned and Z_removeRange gets toInd =
         // index - 1, which removes nothing.
         for (int i = index; i < p.Items.Count; i++)
         {
             // Clones are appended after whatever np already holds, such as the text range
             // PrintField inserted at position 0.
             INode tempNode = p.ChildNodes[i].Clone();
             np.ChildNodes.Add(tempNode);
         }
        this.Z_removeRange(p, index, p.Items.Count - 1);
    }

     void Z_removeRange( Paragraph paragraph,int fromInd,int toInd)
     {
         int pa = 0;
         // Removes toInd - fromInd + 1 items by always taking the one at fromInd, since each
         // removal shifts the rest left. The count is compared before and after each RemoveAt; if
         // one removal takes more than one item, j jumps by the extra amount so the total stays
         // the same. Example: range 2 to 4 is three items; if the first removal drops two, j
         // becomes 1, then 2 after the increment, and one more removal ends the loop.
         for (int i = toInd - fromInd, j = 0; j <= i; j++)
         {
             pa = paragraph.Items.Count;
             paragraph.Items.RemoveAt(fromInd);
             if ((pa - paragraph.Items.Count) > 1)
             {
                 j = j + pa - paragraph.Items.Count - 1;
             }
         }
     }
     /// <summary>
     /// Writes the actual text of run.
     /// </summary>
     /// <param name="text">The text.</param>
     /// <param name="isDeletedText">if set to <c>true</c> [is deleted text].</param>
     private void WriteText(string text, bool isDeletedText)
     {
         // delText is used when the flag is set, otherwise t.
         if (isDeletedText)
             m_xWriter.WriteStartElement("delText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
         else
             m_xWriter.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

         // xml:space="preserve" keeps leading, trailing and repeated spaces of the run;
         // WriteString escapes XML-special characters.
         m_xWriter.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
         m_xWriter.WriteString(text);
         m_xWriter.WriteEndElement();
     }
     /// <summary>
     /// Write Field string
     /// </summary>
     /// <param name="toc">TableOfContent</param>
     private void WriteTOCField(TableOfContent toc)
     {
         // Writes two runs, both formatted from toc.m_fc: one holding a begin fldChar and one
         // holding the instruction text. The field is left open; this method writes no separate or
         // end marker.
         m_xWriter.WriteStartElement("w", "r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");                // <w:r>
         WriteCharacterFormatting(toc.m_fc.CharacterFormat);       // <w:rPr>...</w:rPr>
         m_xWriter.WriteStartElement("w", "fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");          // <w:fldChar>
         m_xWriter.WriteAttributeString("w", "fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "begin");
         m_xWriter.WriteEndElement();                             // </w:fldChar>
         m_xWriter.WriteEndElement();                             // </w:r>

         m_xWriter.WriteStartElement("w", "r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");                // <w:r>
         WriteCharacterFormatting(toc.m_fc.CharacterFormat);       // <w:rPr>...</w:rPr>
         m_xWriter.WriteStartElement("w", "instrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");        // <w:instrText>
         m_xWriter.WriteString(GetFieldString(FieldType.FieldTOC));
         // GetFieldCode is called before FieldStr is read. The instruction becomes "TOC " plus a
         // space plus FieldStr, so FieldStr "\o" gives "TOC  \o".
         toc.GetFieldCode();
         m_xWriter.WriteString(" " + toc.FieldStr);
         m_xWriter.WriteEndElement();                             // </w:instrText>
         m_xWriter.WriteEndElement();                             // </w:r>
     }

     /// <summary>
     /// Maps a field type to the keyword that starts its instruction text, mostly with a trailing
     /// space so switches can follow directly; FieldFormula gives "= " and FieldIndexEntry gives
     /// "XE ". Any type not listed returns the empty string, so the instruction then starts with no
     /// keyword.
     /// </summary>
     private string GetFieldString(FieldType type)
     {
         switch (type)
         {
             case FieldType.FieldAdvance: return "ADVANCE ";
             case FieldType.FieldAuthor: return "AUTHOR ";
             case FieldType.FieldAutoNum: return "AUTONUM ";
             case FieldType.FieldAutoNumLegal: return "AUTONUMLGL ";
             case FieldType.FieldAutoNumOutline: return "AUTONUMOUT ";
             case FieldType.FieldAutoText: return "AUTOTEXT ";
             case FieldType.FieldAutoTextList: return "AUTOTEXTLIST ";
             case FieldType.FieldAsk: return "ASK ";
             case FieldType.FieldBarCode: return "BARCODE ";
             case FieldType.FieldComments: return "COMMENTS ";
             case FieldType.FieldCreateDate: return "CREATEDATE ";
             case FieldType.FieldDate: return "DATE ";
             case FieldType.FieldDocProperty: return "DOCPROPERTY ";
             case FieldType.FieldDocVariable: return "DOCVARIABLE ";
             case FieldType.FieldEditTime: return "EDITTIME ";
             case FieldType.FieldIf: return "IF ";
             case FieldType.FieldFillIn: return "FILLIN ";
             case FieldType.FieldFileName: return "FILENAME ";
             case FieldType.FieldFileSize: return "FILESIZE ";
             case FieldType.FieldFormCheckBox: return "FORMCHECKBOX ";
             case FieldType.FieldFormDropDown: return "FORMDROPDOWN ";
             case FieldType.FieldFormTextInput: return "FORMTEXT ";
             case FieldType.FieldFormula: return "= ";
             case FieldType.FieldGoToButton: return "GOTOBUTTON ";
             case FieldType.FieldHyperlink: return "HYPERLINK ";
             case FieldType.FieldIncludePicture: return "INCLUDEPICTURE ";
             case FieldType.FieldIncludeText: return "INCLUDETEXT ";
             case FieldType.FieldIndex: return "INDEX ";
             case FieldType.FieldInfo: return "INFO ";
             case FieldType.FieldKeyWord: return "KEYWORD ";
             case FieldType.FieldLastSavedBy: return "LASTSAVEDBY ";
             case FieldType.FieldLink: return "LINK ";
             case FieldType.FieldListNum: return "LISTNUM ";
             case FieldType.FieldMacroButton: return "MACROBUTTON ";
             case FieldType.FieldMergeField: return "MERGEFIELD ";
             case FieldType.FieldNoteRef: return "NOTEREF ";
             case FieldType.FieldNumChars: return "NUMCHARS ";
             case FieldType.FieldNumPages: return "NUMPAGES ";
             case FieldType.FieldNumWords: return "NUMWORDS ";
             case FieldType.FieldPage: return "PAGE ";
             case FieldType.FieldPageRef: return "PAGEREF ";
             case FieldType.FieldPrint: return "PRINT ";
             case FieldType.FieldPrintDate: return "PRINTDATE ";
             case FieldType.FieldPrivate: return "PRIVATE ";
             case FieldType.FieldQuote: return "QUOTE ";
             case FieldType.FieldRef: return "REF ";
             case FieldType.FieldRevisionNum: return "REVNUM ";
             case FieldType.FieldSaveDate: return "SAVEDATE ";
             case FieldType.FieldSection: return "SECTION ";
             case FieldType.FieldSectionPages: return "SECTIONPAGES ";
             case FieldType.FieldSequence: return "SEQ ";
             case FieldType.FieldSet: return "SET ";
             case FieldType.FieldStyleRef: return "STYLEREF ";
             case FieldType.FieldSubject: return "SUBJECT ";
             case FieldType.FieldSymbol: return "SYMBOL ";
             case FieldType.FieldTemplate: return "TEMPLATE ";
             case FieldType.FieldTime: return "TIME ";
             case FieldType.FieldTitle: return "TITLE ";
             case FieldType.FieldTOA: return "TOA ";
             case FieldType.FieldTOC: return "TOC ";
             case FieldType.FieldUserAddress: return "USERADDRESS ";
             case FieldType.FieldUserInitials: return "USERINITIALS ";
             case FieldType.FieldUserName: return "USERNAME ";
             case FieldType.FieldAddin: return "ADDIN ";
             case FieldType.FieldAddressBlock: return "ADDRESSBLOCK";
             case FieldType.FieldBidiOutline: return "BIDIOUTLINE";
             case FieldType.FieldIndexEntry: return "XE ";
             default: return string.Empty;
         }
     }
     /// <summary>
     /// Writes the sectprototype.
     /// </summary>
     /// <param name="section">The section.</param>
     private void WriteSectPrototype(Section section)
     {
         // Children go out in a fixed order: header/footer references, optional note properties,
         // section break, page setup, columns, form protection, vertical alignment, title page,
         // text direction, bidi and grid. The WordprocessingML schema defines sectPr children as a
         // sequence, so new elements must be placed in their schema position.
         m_xWriter.WriteStartElement("w", "sectPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
         // Write header and footer references.
         WriteHeaderFooterReference(section.HeadersFooters);

         // Footnote and endnote properties are written only while m_writeFootnotes or
         // m_writeEndnotes is set.
         if (m_writeFootnotes)
             WriteRelFootnote(section);
         if (m_writeEndnotes)
             WriteRelEndnote(section);
         // Write section break.
         WriteSectionBreak(section.BreakType);

         // Section properties.
         WritePageSetup(section.PageSetup);
         // Columns
         WriteColumns(section);

         WriteFormProtection(section);

         // vAlign is written only for values other than Top, so the Top case inside the switch is
         // never reached; Middle maps to "center" and Justified to "both".
         if ((section.PageSetup.VerticalAlignment) != PageAlignment.Top)
         {
             m_xWriter.WriteStartElement("vAlign", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
             switch (section.PageSetup.VerticalAlignment)
             {
                 case PageAlignment.Top:
                     m_xWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "top");
                     break;
                 case PageAlignment.Middle:
                     m_xWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
                     break;
                 case PageAlignment.Justified:
                     m_xWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "both");
                     break;
                 case PageAlignment.Bottom:
                     m_xWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "bottom");
                     break;
             }
             m_xWriter.WriteEndElement();
         }
         // titlePg turns on the separate first-page header and footer, which are referenced with
         // type "first".
         if (section.PageSetup.DifferentFirstPage)
         {
             m_xWriter.WriteStartElement("titlePg", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
             m_xWriter.WriteEndElement();
         }

         WriteTextDirection(section);

         if (section.PageSetup.Bidi)
         {
             m_xWriter.WriteStartElement("bidi", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
             m_xWriter.WriteEndElement();
         }
         WriteGridPitch(section);

         m_xWriter.WriteEndElement();
     }
    /// <summary>
    /// Writes the header footer reference.
    /// </summary>
    /// <param name="headerFooter">The header footer.</param>
     private void WriteHeaderFooterReference(HeaderFooterManager headerFooter)
     {
         // A watermark of any type other than NoWatermark forces the first, even and default
         // header references even when those headers have no blocks; footer references are written
         // only when the footer has blocks.
         bool watermark = false;
         if (headerFooter.Document.Watermark != null && headerFooter.Document.Watermark.Type !=
           WatermarkType.NoWatermark)
             watermark = true;

         string rID_Relationship = string.Empty;

         // Each reference takes a relationship ID from GetRelationshipID, writes it as r:id, and
         // hands the same ID to WriteHeader while the reference element is still open, so
         // reference and written part share one ID.
         if (headerFooter.FirstPageHeader.Blocks.Count > 0 || watermark)
         {
             m_xWriter.WriteStartElement("headerReference", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
             m_xWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "first");

             // Write the relationship id.
             rID_Relationship = GetRelationshipID();
             m_xWriter.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", rID_Relationship);
             WriteHeader(headerFooter.FirstPageHeader, HeaderFooterType.FirstPageHeader, rID_Relationship);

             m_xWriter.WriteEndElement();
         }

         if (headerFooter.FirstPageFooter.Blocks.Count > 0)
         {
             m_xWriter.WriteStartElement("footerReference", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
             m_xWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "first");

             // Write the relationship id.
             rID_Relationship = GetRelationshipID();
             m_xWriter.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", rID_Relationship);
             WriteHeader(headerFooter.FirstPageFooter, HeaderFooterType.FirstPageFooter, rID_Relationship);

             m_xWriter.WriteEndElement();
         }

         if (headerFooter.EvenHeader.Blocks.Count > 0 || watermark)
         {
             m_xWriter.WriteStartElement("headerReference", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
             m_xWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "even");

             // Write the relationship id.
             rID_Relationship = GetRelationshipID();
             m_xWriter.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", rID_Relationship);
             WriteHeader(headerFooter.EvenHeader, HeaderFooterType.EvenHeader, rID_Relationship);

             m_xWriter.WriteEndElement();
         }

         if (headerFooter.EvenFooter.Blocks.Count > 0)
         {
             m_xWriter.WriteStartElement("footerReference", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
             m_xWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "even");

             // Write the relationship id.
             rID_Relationship = GetRelationshipID();
             m_xWriter.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", rID_Relationship);
             WriteHeader(headerFooter.EvenFooter, HeaderFooterType.EvenFooter, rID_Relationship);

             m_xWriter.WriteEndElement();
         }

         // The odd header and footer are referenced with type "default".
         if (headerFooter.OddHeader.Blocks.Count > 0 || watermark)
         {
             m_xWriter.WriteStartElement("headerReference", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
             m_xWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "default");

             // Write the relationship id.
             rID_Relationship = GetRelationshipID();
             m_xWriter.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", rID_Relationship);
             WriteHeader(headerFooter.OddHeader, HeaderFooterType.OddHeader, rID_Relationship);

             m_xWriter.WriteEndElement();
         }

         if (headerFooter.OddFooter.Blocks.Count > 0)
         {
             m_xWriter.WriteStartElement("footerReference", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
             m_xWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "default");

             // Write the relationship id.
             rID_Relationship = GetRelationshipID();
             m_xWriter.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", rID_Relationship);
             WriteHeader(headerFooter.OddFooter, HeaderFooterType.OddFooter, rID_Relationship);

             m_xWriter.WriteEndElement();
         }
     }
     /// <summary>
     /// Writes the grid pitch.
     /// </summary>
     /// <param name="section">The section.</param>
     private void WriteGridPitch(Section section)
     {
         // docGrid is written only when LinesPerPage is above zero; zero or negative leaves the
         // section without a grid element.
         if (section.PageSetup.LinesPerPage > 0)
         {
             m_xWriter.WriteStartElement("docGrid", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

             // A GridPitchType outside these three cases writes docGrid with no type attribute.
             switch (section.PageSetup.GridPitchType)
             {
                 case GridPitchType.LinesOnly:
                     m_xWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "lines");
                     break;
                 case GridPitchType.CharsAndLine:
                     m_xWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "linesAndChars");
                     break;
                 case GridPitchType.SnapToChars:
                     m_xWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "snapToChars");
                     break;
             }

             // The value is multiplied by 20, rounded and cast to ushort; 18 gives 360 and 15.6
             // gives 312.
             ushort linePitch = (ushort)(Math.Round(section.PageSetup.LinesPerPage * 20));
             m_xWriter.WriteAttributeString("linePitch", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", linePitch.ToString());

             m_xWriter.WriteEndElement();
         }
     }
     /// <summary>
     /// Writes the form protection.
     /// </summary>
     /// <param name="section">The section.</param>
     private void WriteFormProtection(Section section)
     {
         // Only a section not protected for forms produces output, as formProt with val "0"; a
         // protected section writes nothing here.
         if (!section.ProtectedForForms)
         {
             m_xWriter.WriteStartElement("w", "formProt", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
             m_xWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
             m_xWriter.WriteEndElement();
         }
     }

     private void WriteTextDirection(Section section)
     {
         // NotRotated writes no element; the five listed values map to a textDirection val, and
         // any other value writes textDirection without a val.
         if (section.TextDirection != DocTextDirection.NotRotated)
         {
             m_xWriter.WriteStartElement("w", "textDirection", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
             switch (section.TextDirection)
             {
                 case DocTextDirection.LeftToRightRotated:
                     m_xWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "tbLrV");
                     break;
                 case DocTextDirection.RightToLeft:
                     m_xWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "tbRl");
                     break;
                 case DocTextDirection.RightToLeftRotated:
                     m_xWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "tbRlV");
                     break;
                 case DocTextDirection.TopToBottom:
                     m_xWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "lrTb");
                     break;
                 case DocTextDirection.TopToBottomRotated:
                     m_xWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "lrTbV");
                     break;
             }
             m_xWriter.WriteEndElement();
         }
     }
     /// <summary>
     /// Writes the columns.
     /// </summary>
     /// <param name="section">The section.</param>
     private void WriteColumns(Section section)
     {
         ColumnCollection columns = section.Columns;

         // cols is always written, even when the section has no columns; num appears only when the
         // collection is not empty.
         m_xWriter.WriteStartElement("cols", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
         if (columns.Count > 0)
             m_xWriter.WriteAttributeString("num", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", columns.Count.ToString());

         if (section.PageSetup.LineBetweenColumns)
             m_xWriter.WriteAttributeString("sep", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");

         // The equal-width choice reads the PageSetup of columns.m_Document, not
         // section.PageSetup. With equal widths only the first column's spacing is written, e.g.
         // Space 36 becomes 720.
         if (columns.m_Document.PageSetup.EqualColumnWidth)
         {
             m_xWriter.WriteAttributeString("equalWidth", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
             if (columns.Count > 0)
                 m_xWriter.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertTwipToString((float)columns[0].Space * 20));
         }
         else if (columns.Count > 0)
         {
             // Reached only when widths differ and columns exist; each column gets a col element
             // with width and space times 20. Unequal widths with no columns write neither
             // equalWidth nor col.
             m_xWriter.WriteAttributeString("equalWidth", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
             foreach (ComponentPro.Word.Column column in columns)
             {
                 m_xWriter.WriteStartElement("col", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                 m_xWriter.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertTwipToString((float)column.Width * 20));
                 m_xWriter.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertTwipToString((float)column.Space * 20));
                 m_xWriter.WriteEndElement();
             }
         }
         m_xWriter.WriteEndElement();
     }
     /// <summary>
     /// Writes the page setup.
     /// </summary>
     /// <param name="pageSetup">The page setup.</param>
     private void WritePageSetup(PageSetup pageSetup)
     {
         // Page size and margins are written before borders, followed by WriteFooterHeader and
         // WriteColumnsOptaion.
         WriteSectorSize(pageSetup);
         WriteSectorMargin(pageSetup);

         // pgBorders is written even when no border is set; offsetFrom appears only for PageEdge
         // and display only for FirstPage.
         m_xWriter.WriteStartElement("pgBorders", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
         if (pageSetup.PageBorderDistanceFrom == PageBorderDistanceFrom.PageEdge)
             m_xWriter.WriteAttributeString("offsetFrom", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "page");
         if (pageSetup.PageBordersApplyType == PageBorderAppliesTo.FirstPage)
             m_xWriter.WriteAttributeString("display", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "firstPage");
         WriteCollectionBorder(pageSetup.Borders, 20);// 20 twips per point
         m_xWriter.WriteEndElement();

         WriteFooterHeader(pageSetup);
         WriteColumnsOptaion(pageSetup);
     }

     /// <summary>
     /// The four outer edges use the caller's factor, 20 from WritePageSetup, while inside and
     /// diagonal borders always use 8 whatever saveTwip is.
     /// </summary>
     private void WriteCollectionBorder(BorderCollection borders, int saveTwip)
     {
         WriteDocumentBorder(borders.Top, "top", saveTwip);
         WriteDocumentBorder(borders.Left, "left", saveTwip);
         WriteDocumentBorder(borders.Bottom, "bottom", saveTwip);
         WriteDocumentBorder(borders.Right, "right", saveTwip);

         WriteDocumentBorder(borders.Horizontal, "insideH", 8);
         WriteDocumentBorder(borders.Vertical, "insideV", 8);
         WriteDocumentBorder(borders.DiagonalDown, "tl2br", 8);
         WriteDocumentBorder(borders.DiagonalUp, "tr2bl", 8);
     }

     /// <summary>
     /// Writes the page margins.
     /// </summary>
     /// <param name="pageSetup">The page setup.</param>
     private void WriteSectorMargin(PageSetup pageSetup)
     {
         m_xWriter.WriteStartElement("pgMar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");   // <w:pgMar>

         // Margins in points become whole twips by rounding; Top 72 gives 1440 and 56.7 gives
         // 1134.
         int twips = (int)Math.Round((pageSetup.Margins.Top * 20));// 20 twips per point
         m_xWriter.WriteAttributeString("top", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", twips.ToString());
         twips = (int)Math.Round(((pageSetup.Margins.Right) * 20));
         m_xWriter.WriteAttributeString("right", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", twips.ToString());
         twips = (int)Math.Round(((pageSetup.Margins.Bottom) * 20));
         m_xWriter.WriteAttributeString("bottom", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", twips.ToString());
         twips = (int)Math.Round(((pageSetup.Margins.Left) * 20));
         m_xWriter.WriteAttributeString("left", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", twips.ToString());

         // Footer and header distances are written only when zero or positive, so a negative
         // distance omits the attribute; they go through ConvertTwipToString instead of integer
         // rounding.
         if (pageSetup.FooterDistance >= 0)
             m_xWriter.WriteAttributeString("footer", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertTwipToString(pageSetup.FooterDistance * 20));
         if (pageSetup.HeaderDistance >= 0)
             m_xWriter.WriteAttributeString("header", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertTwipToString(pageSetup.HeaderDistance * 20));

         // The gutter comes from the m_Gutter field and is always written, zero included.
         twips = (int)Math.Round(((pageSetup.Margins.m_Gutter) * 20));
         m_xWriter.WriteAttributeString("gutter", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", twips.ToString()); // gutter width

         m_xWriter.WriteEndElement();             // </w:pgMar>
     }

     /// <summary>
     /// Writes the sector size.
     /// </summary>
     /// <param name="pageSetup">The page setup.</param>
     private void WriteSectorSize(PageSetup pageSetup)
     {
         m_xWriter.WriteStartElement("pgSz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");           // <w:pgSz>
         // Width and height in points times 20; a 612 by 792 page gives 12240 by 15840.
         m_xWriter.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertTwipToString(pageSetup.PageSize.Width * 20));
         m_xWriter.WriteAttributeString("h", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertTwipToString(pageSetup.PageSize.Height * 20));

         // orient appears only for Landscape; width and height are written as stored, not swapped.
         if (pageSetup.Orientation == PageOrientation.Landscape)
             m_xWriter.WriteAttributeString("orient", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "landscape");

         m_xWriter.WriteEndElement();             // </w:pgSz>
     }    
}
