/*
 * Reads WordprocessingML runs, simple and complex fields, hyperlinks, bookmarks and legacy
 * form-field data from an XmlReader into the document model. ParseRun is the hub: it walks the
 * children of one w:r, adds at most one item per child to the paragraph, and hands field
 * characters and instruction text to ParseFieldChar and ParseFieldInstruction. A complex field
 * comes through as separate calls in document order (fldChar begin, instrText pieces, fldChar
 * separate, result runs, fldChar end), so the state between calls lives in shared fields: c_ZRX
 * holds the field-character phase, c_YRX a begin flag, c_MSX a stack of open fields, c_ASX a
 * buffer of instruction pieces not yet forming a complete code, and c_URX the character format of
 * the last rPr read. Form-field data takes its own path from ParseFieldChar through
 * ParseFieldCharData and ParseFormFieldData into the check-box, text-input and drop-down readers.
 * Bookmark starts record id-to-name pairs that bookmark ends later look up.
 */
#region Using directives

using System;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Xml;

#endregion
namespace ComponentPro.Word
{
    internal partial class DocxDocumentReader
    {
        /// <summary>
        /// Looks up a relationship id in the table that belongs to the part being read. When c_JRX
        /// starts with header, footer or comments, or c_VRX is set, it uses a rels table fetched by
        /// name through c_ZYX; otherwise it uses c_LRX. An id found in neither table returns a
        /// default DictionaryEntry whose Key and Value are null.
        /// </summary>
        System.Collections.DictionaryEntry GetRelationship(string relationshipId)
        {
            System.Collections.DictionaryEntry result = new System.Collections.DictionaryEntry();
            // The c_JRX prefixes are tested before c_VRX, so a header, footer or comments part
            // picks its own rels name even when c_VRX is also set.
            if (c_JRX.StartsWith("header") || c_JRX.StartsWith("footer") || c_JRX.StartsWith("comments") || c_VRX)
            {
                string relsName = string.Empty;
                if (c_JRX.StartsWith("header") || c_JRX.StartsWith("footer"))
                {
                    // For headers and footers the name held in c_JRX is passed to c_ZYX unchanged.
                    relsName = c_JRX;
                }
                else if (c_JRX.StartsWith("comments"))
                {
                    relsName = "comments.xml.rels";
                }
                else
                {
                    relsName = c_VRX ? "footnotes.xml.rels" : "endnotes.xml.rels";
                }

                var relations = c_ZYX(relsName);
                // A null table or an id that is not in it leaves result as the empty default
                // entry.
                if (relations != null && relations.ContainsKey(relationshipId))
                {
                    result = relations[relationshipId];
                }
            }
            else if (c_LRX.ContainsKey(relationshipId))
            {
                result = c_LRX[relationshipId];
            }

            return result;
        }

        #region Hyperlink Parsing
        /// <summary>
        /// Reads a w:hyperlink by passing each child to ParseRun against the same paragraph, so the
        /// link's runs become ordinary paragraph items and no hyperlink object is built here.
        /// MoveToElement brings the reader back from an attribute to its element before the name
        /// check.
        /// </summary>
        void ParseHyperlink(System.Xml.XmlReader reader, Paragraph paragraph)
        {
            reader.MoveToElement();

            if (reader.LocalName != "hyperlink")
            {
                // Any element other than hyperlink is rejected, and the exception message is the
                // expected element name.
                throw new System.Xml.XmlException("hyperlink");
            }

            if (reader.IsEmptyElement)
            {
                return;
            }

            reader.Read();
            SkipToContent(reader);
            // Each pass handles one child and then steps past the node where ParseRun stopped. The
            // loop ends when the reader reaches the hyperlink's closing tag.
            while (reader.LocalName != "hyperlink")
            {
                ParseRun(reader, paragraph);
                reader.Read();
                SkipToContent(reader);
            }

            // Clears the run format so the properties of the link's last run do not carry over to
            // content read after the link.
            c_URX = null;
        }
        #endregion

        #region Field
        /// <summary>
        /// Reads a w:fldSimple into a field and its result runs. The code comes from the instr
        /// attribute, or, when that is missing or empty, from the decoded inner XML. MERGEFIELD and
        /// NEXT fields take their own paths, and every other field gets a separator and end mark
        /// around its result. Every path returns true.
        /// </summary>
        bool ParseSimpleField(System.Xml.XmlReader reader, Paragraph paragraph)
        {
            string instruction = reader.GetAttribute("instr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (string.IsNullOrEmpty(instruction))
            {
                instruction = DecodeXmlEntities(reader.ReadInnerXml());
            }

            // The field takes the format of the last rPr read, if any, so it matches the run
            // before it.
            WordField field = CreateField(instruction);
            if (c_URX != null)
            {
                field.ApplyCharacterFormat(c_URX);
            }

            paragraph.Items.Add(field);

            // Merge fields get no separator or end mark here: their result runs follow the field
            // directly. The field stays on c_MSX, and c_ZRX stays SimpleField, only while those
            // runs are read, so that instruction text met inside them goes to the open field.
            if (field.FieldType == FieldType.FieldMergeField)
            {
                c_MSX.Push(field);
                c_ZRX = FieldCharType.SimpleField;

                reader.Read();
                // Each Read after ParseRun steps past the closing tag of a run. The loop stops at
                // the closing fldSimple tag.
                while (reader.LocalName != "fldSimple")
                {
                    ParseRun(reader, paragraph);
                    reader.Read();
                }

                c_MSX.Pop();
                return true;
            }

            if (field.FieldType == FieldType.FieldNext)
            {
                // The runs of a NEXT field go into a scratch paragraph that is never added to the
                // document. Only their combined text is copied to the field, as both FieldPattern and
                // Text.
                Paragraph resultParagraph = new Paragraph(c_U7Q);
                // NEXT fields use the same push and SimpleField phase as merge fields, so
                // ParseFieldInstruction treats any nested instruction text the same way.
                c_MSX.Push(field);
                c_ZRX = FieldCharType.SimpleField;

                reader.Read();
                while (reader.LocalName != "fldSimple")
                {
                    ParseRun(reader, resultParagraph);
                    reader.Read();
                }

                field.FieldPattern = resultParagraph.Text;
                field.Text = resultParagraph.Text;
                c_MSX.Pop();
                return true;
            }

            // populate the field seperator
            paragraph.Items.Add(new FieldMark(c_U7Q, FieldMarkType.FieldSeparator));

            // The paragraph now holds the field followed by a separator, which matches the layout
            // of a complex field. The result runs follow, and then the end mark.
            reader.Read();
            // The loop also stops at a p node, so a paragraph boundary met inside the field still
            // closes it with an end mark.
            while (reader.LocalName != "fldSimple" && reader.LocalName != "p")
            {
                ParseRun(reader, paragraph);
                reader.Read();
            }

            // populate the field end mark
            paragraph.Items.Add(new FieldMark(c_U7Q, FieldMarkType.FieldEnd));

            return true;
        }
        #endregion

        /// <summary>
        /// Closes a bookmark whose id ParseBookmarkStart recorded in c_VSX, and ignores any other
        /// id. The end goes into a paragraph chosen from the node kind: the paragraph itself, the
        /// document's last paragraph when node is null, or the last paragraph of the last cell for
        /// a table, row or cell.
        /// </summary>
        void ParseBookmarkEnd(System.Xml.XmlReader reader, INode node)
        {
            // <w:bookmarkEnd w:id="0" />
            string id = reader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (c_VSX.ContainsKey(id))
            {
                Paragraph paragraph = null;
                if (node is Paragraph)
                {
                    paragraph = node as Paragraph;
                }
                else if (node == null)
                {
                    paragraph = c_U7Q.LastParagraph;
                }
                else if (node is Table)
                {
                    // A table with no OwnerBody gets no bookmark end.
                    if ((node as Table).OwnerBody != null)
                    {
                        var lastRow = (node as Table).LastRow;
                        if (lastRow != null)
                        {
                            paragraph = GetLastParagraph(lastRow);
                        }
                        else
                        {
                            // A table with no rows gets a new paragraph from its owning body to
                            // hold the end.
                            paragraph = (node as Table).OwnerBody.AddParagraph();
                        }
                    }
                }
                else if (node is TableCell)
                {
                    paragraph = GetLastParagraph(node as TableCell);
                }
                else if (node is TableRow)
                {
                    paragraph = GetLastParagraph(node as TableRow);
                }

                if (paragraph != null)
                {
                    // The end is keyed by the bookmark name stored when its start was read, not by
                    // the numeric id.
                    paragraph.AppendBookmarkEnd(c_VSX[id]);
                }
            }
        }

        /// <summary>
        /// Returns the cell's last item when that item is a Paragraph. When c_FTD is null or empty,
        /// or its last item is not a paragraph (for example a nested table), a new paragraph is
        /// appended to the cell and returned instead.
        /// </summary>
        Paragraph GetLastParagraph(TableCell cell)
        {
            Paragraph paragraph = null;
            if (cell.c_FTD != null && cell.c_FTD.Count > 0)
            {
                paragraph = cell.c_FTD[cell.c_FTD.Count - 1] as Paragraph;
            }

            if (paragraph == null)
            { paragraph = cell.AddParagraph(); }

            return paragraph;
        }

        /// <summary>
        /// Returns null for a row with no cells, and ParseBookmarkEnd then adds nothing. Otherwise
        /// it uses the last cell of the row.
        /// </summary>
        Paragraph GetLastParagraph(TableRow row)
        {
            Paragraph paragraph = null;
            if (row.Cells.Count > 0)
            {
                paragraph = GetLastParagraph(row.Cells[row.Cells.Count - 1]);
            }

            return paragraph;
        }

        /// <summary>
        /// Builds a BookmarkStart from its name and stores the id-to-name pair in c_VSX so that
        /// ParseBookmarkEnd can find the name. The optional colFirst and colLast attributes go
        /// through int.Parse, which throws on text that is not a number.
        /// </summary>
        void ParseBookmarkStart(System.Xml.XmlReader reader, Paragraph paragraph)
        {
            string name = reader.GetAttribute("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            string id = reader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            BookmarkStart bookmark = new BookmarkStart(c_U7Q, name);
            string column = reader.GetAttribute("colFirst", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (!string.IsNullOrEmpty(column))
            {
                bookmark.c_LRW = int.Parse(column);
            }

            column = reader.GetAttribute("colLast", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (!string.IsNullOrEmpty(column))
            {
                bookmark.c_NRW = int.Parse(column);
            }

            // A second start with an id already in c_VSX makes Add throw.
            c_VSX.Add(id, name);
            
            // When there is no paragraph yet, the start is held in c_CSX instead of being added. A
            // later start read the same way replaces the one held.
            if (paragraph == null)
            {
                c_CSX = bookmark;
            }
            else
            {
                paragraph.Items.Add(bookmark);
            }
        }

        /// <summary>
        /// Reads one w:r. It first moves to the next element, then handles each child until the
        /// closing r tag. Children such as t, drawing, pict, fldChar and instrText are read by
        /// helpers that leave the reader past the element. Other children are stepped over with one
        /// Read. At most one item comes from each child, and it is placed in the paragraph through
        /// c_RYX and then passed to c_XZX.
        /// </summary>
        void ParseRun(System.Xml.XmlReader reader, Paragraph paragraph)
        {
            // Skips whitespace, comments and end tags left by the previous sibling, so the
            // empty-element check below is made on the run element itself.
            while (reader.NodeType != System.Xml.XmlNodeType.Element)
            {
                reader.Read();
            }

            // An empty w:r yields nothing, and the reader stays on it.
            if (reader.IsEmptyElement)
            {
                return;
            }

            #region fldChar
            //<w:r>
            //  <w:rPr>
            //      <w:color w:val="336699"/>
            //  </w:rPr>
            //  <w:fldChar w:fldCharType="begin" w:fldLock="1" />
            //</w:r>

            //<w:r w:rsidR="000B35B7">
            //  <w:rPr>
            //      <w:color w:val="336699"/>
            //  </w:rPr>
            //  <w:fldChar w:fldCharType="end" w:fldLock="1" />
            //</w:r>

            //<w:fldSimple w:instr=" MERGEFIELD &quot;OPP_State&quot;">
            //  <w:r>
            //      <w:rPr>
            //          <w:color w:val="336699"/>
            //      </w:rPr>
            //      <w:t xml:space="preserve">State</w:t>
            //  </w:r>
            //</w:fldSimple>

            //<w:r w:rsidR="000B35B7">
            //  <w:rPr>
            //      <w:color w:val="336699"/>
            //  </w:rPr>
            //  <w:fldChar w:fldCharType="separate" w:fldLock="1" />
            //</w:r>
            #endregion

            bool skipRead = false;
            // These flags follow mc:AlternateContent and its Choice branch inside this run. A
            // drawing read while both are set is consumed but not added.
            bool inAlternateContent = false;
            bool inChoice = false;
            ParagraphItem item = null;

            reader.Read();
            SkipToContent(reader);
            while (reader.LocalName != "r")
            {
                skipRead = false;
                item = null;

                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    // check the paragraph element names
                    switch (reader.LocalName)
                    {
                        case "rPr":
                            // Each rPr starts a new CharacterFormat, seeded from the
                            // CharacterFormat of the paragraph's c_JZX when present and then
                            // overridden by the run's own properties. c_URX stays set after the
                            // run ends, so later tabs, fields and markers reuse it until it is
                            // cleared.
                            c_URX = new CharacterFormat(c_U7Q);
                            if (paragraph.c_JZX != null)
                            {
                                c_URX.c_KZX(paragraph.c_JZX.CharacterFormat);
                            }

                            ReadRunProperties(reader, c_URX);
                            break;
                        case "t":
                        case "delText":
                            // ReadText leaves the reader past the text element, so skipRead stops
                            // the shared Read from skipping the next sibling.
                            item = ReadText(reader, paragraph);
                            skipRead = true;
                            break;
                        case "drawing":
                            // Inside a Choice branch the drawing must still be read so that the
                            // reader moves past it. The result is then dropped, so nothing is
                            // added for it.
                            if (inAlternateContent && inChoice)
                            {
                                item = ReadDrawing(reader);
                                item = null;
                                skipRead = true;
                                break;
                            }

                            item = ReadDrawing(reader);
                            skipRead = true;
                            break;
                        case "pict":
                            item = c_OZX(reader, paragraph);
                            skipRead = true;
                            break;
                        case "br":
                        case "cr":
                            // Breaks are handled by ReadBreak with the paragraph itself. item
                            // stays null, so nothing more is added for a break in this step.
                            ReadBreak(reader, paragraph);
                            break;
                        case "fldChar":
                            // ParseFieldChar copies the element into a stream and in doing so
                            // moves the reader past it.
                            ParseFieldChar(reader, paragraph);
                            // do not read any further for the fldchar type
                            skipRead = true;
                            break;
                        case "instrText":
                        case "delInstrText":
                            ParseFieldInstruction(reader, paragraph);
                            // Instruction text ends the begin phase that BeginField started by
                            // setting c_YRX.
                            c_YRX = false;
                            // do not read any further for the fldchar type
                            skipRead = true;
                            break;
                        case "footnoteReference":
                        case "endnoteReference":
                            // The marker takes the current run format. It is null when no rPr has
                            // been read, and c_MMW then receives null.
                            CharacterFormat markerFormat = null;
                            if (c_URX != null)
                            {
                                markerFormat = c_URX;
                            }
                            item = c_SZX(reader);
                            (item as Footnote).MarkerCharacterFormat.c_MMW(markerFormat);
                            break;
                        case "footnoteRef":
                        case "endnoteRef":
                            item = c_TZX();
                            break;
                        case "tab":
                            item = new TextRange(c_U7Q);
                            // A tab becomes a one-character TextRange carrying the current run
                            // format.
                            c_VZX(item as TextRange, '\x0009'.ToString(), c_URX);
                            break;
                        case "sym":
                            item = ReadSymbolItem(reader, paragraph);
                            break;
                        case "noBreakHyphen":
                            item = new TextRange(c_U7Q);
                            // noBreakHyphen and softHyphen are stored as one-character text
                            // ranges, 0x1E and 0x1F, in the current format.
                            c_VZX(item as TextRange, '\x001E'.ToString(), c_URX);
                            break;
                        case "softHyphen":
                            item = new TextRange(c_U7Q);
                            c_VZX(item as TextRange, '\x001F'.ToString(), c_URX);
                            break;
                        case "commentReference":
                            string commentId = reader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            // A comment reference whose id is not in c_B6G adds nothing.
                            if (c_B6G.ContainsKey(commentId))
                            {
                                item = (Comment)c_B6G[commentId];
                            }
                            break;
                        case "AlternateContent":
                            // AlternateContent and Choice only set flags. The reader then steps
                            // into their children, which pass through this same switch.
                            inAlternateContent = true;
                            break;
                        case "Choice":
                            if (inAlternateContent)
                            {
                                inChoice = true;
                            }
                            break;
                    }

                    if (!skipRead)
                    {
                        reader.Read();
                    }
                }
                else if (reader.LocalName == "AlternateContent" && reader.NodeType == XmlNodeType.EndElement)
                {
                    inAlternateContent = false;
                    inChoice = false;
                    reader.Read();
                }
                else
                {
                    reader.Read();
                }

                SkipToContent(reader);
                // The item of this step only: it was kept across steps, so each later step added the
                // same item again, which moved it after the breaks read since.
                if (item != null)
                {
                    // The item goes into the paragraph through c_RYX and is then handed to c_XZX,
                    // in that order.
                    c_RYX(item, paragraph);
                    c_XZX(item);
                }
            }
        }


        #region Form Field Types
        
        /// <summary>
        /// Handles one instrText or delInstrText piece. ReadInnerXml consumes the element and
        /// returns its raw inner XML, which is not entity-decoded, unlike ParseSimpleField.
        /// Depending on the open field c_XSW and the phase c_ZRX, the piece becomes text inside an
        /// IF field, more code or result text for c_XSW, a buffered fragment in c_ASX, or a new
        /// field added to the paragraph.
        /// </summary>
        void ParseFieldInstruction(System.Xml.XmlReader reader, Paragraph paragraph)
        {
            string instruction = reader.ReadInnerXml();
            if (string.IsNullOrEmpty(instruction))
            {
                return;
            }

            WordField field = CreateField(instruction);
            // Inside an IF field, every piece that is not a merge field becomes plain text instead
            // of a field.
            if (AppendIfFieldText(field, instruction, paragraph))
            {
                return;
            }
            
            // Before any separator (phase Unknown), and when c_HFX() is false, the piece extends
            // the open field's code, and the whole code is parsed again. For example, an open DATE
            // field with code " DATE " that gets the piece "\@ yyyy" is re-parsed as " DATE \@
            // yyyy". TOC and merge fields are left out of this path.
            if (c_XSW != null && c_XSW.FieldType != FieldType.FieldIf &&
                c_ZRX == FieldCharType.Unknown &&
                !c_HFX() &&
                c_XSW.FieldType != FieldType.FieldTOC &&
                c_XSW.FieldType != FieldType.FieldMergeField &&
                field.FieldType != FieldType.FieldMergeField)
            {
                c_XSW.FormattedResult += instruction;
                c_XSW.ParseFieldCode(c_XSW.FormattedResult);
                return;
            }

            if (c_XSW != null && c_XSW.FieldType != FieldType.FieldIf)
            {
                // Once a separator has been read, or inside a simple field, a piece goes to the
                // open field's Text instead of starting a new field.
                if (c_ZRX == FieldCharType.Seperate || c_ZRX == FieldCharType.SimpleField)
                {
                    if (!c_HFX() && c_XSW.FieldType != FieldType.FieldTOC)
                    {
                        c_XSW.Text += instruction;
                        return;
                    }
                }
            }

            if (field.FieldType == FieldType.FieldUnknown ||
                field.FieldType == FieldType.FieldMergeField)
            {
                
                if (c_XSW != null && instruction.Trim() != string.Empty)
                {
                    // Non-blank unknown or merge pieces also gather in the open field's c_QFX.
                    c_XSW.c_QFX += instruction;
                }

                if ((field is MergeField))
                {
                    // A piece that is itself a merge field empties the buffer, so earlier
                    // unrelated fragments do not prefix its code.
                    c_ASX.Remove(0, c_ASX.Length);
                }

                // The field is rebuilt from the buffered fragments plus this piece. For example,
                // if " MERGEFIELD " was buffered for having a blank name and the next piece "Name"
                // parses as FieldUnknown, the code " MERGEFIELD Name" is parsed again, this time
                // with a name.
                field = CreateField(c_ASX + instruction);
                if (c_XSW != null && c_XSW.FieldType == FieldType.FieldFormula)
                {
                    c_XSW.c_QFX = "";
                    if (field is MergeField)
                    {
                        WordField mergeField = new WordField(c_U7Q);
                        if (c_URX != null)
                        {
                            mergeField.ApplyCharacterFormat(c_URX);
                        }

                        mergeField = field;
                        c_RYX(mergeField, paragraph);
                    }
                    else if (field != null)
                    {
                        TextRange textRange = new TextRange(c_U7Q);
                        if (c_URX != null) { textRange.ApplyCharacterFormat(c_URX); }
                        textRange.Text = instruction.Trim();
                        c_RYX(textRange, paragraph);
                    }

                    if (field is MergeField)
                    {
                        c_MSX.Push(field);
                    }

                    return;
                }

                // A merge field with a blank name is treated as incomplete. The piece is buffered
                // in c_ASX and nothing is added until a later piece completes the code.
                if ((c_XSW != null && c_XSW.FieldType == FieldType.FieldMergeField &&
                        (c_XSW as MergeField).FieldName.Trim() == string.Empty) ||
                    (c_XSW == null && (field is MergeField && (field as MergeField).FieldName.Trim() == string.Empty)))
                {
                    c_ASX.Append(instruction);
                    return;
                }
                else if (field.FieldType == FieldType.FieldUnknown)
                {
                    // An unknown piece is buffered the same way, so that a later piece can
                    // complete the code.
                    c_ASX.Append(instruction);
                    if (c_ZRX != FieldCharType.Seperate)
                    {
                        field.FormattedResult += instruction;
                    }

                    return;
                }
            }
            else
            {
                // A field of a known type, other than merge, keeps the raw instruction as its
                // FormattedResult.
                field.FormattedResult = instruction;
            }
           
            // The buffer is emptied once a field has been built from its content.
            c_ASX.Remove(0, c_ASX.Length);
            if (c_URX != null)
            {
                field.ApplyCharacterFormat(c_URX);
            }

            // Form fields are left off the stack here, because ParseFieldCharData pushes them when
            // their ffData is read.
            if (!(field is FormField))
            {
                c_MSX.Push(field);
            }

            // A TOC field is replaced by a TableOfContent built from the open field's c_QFX and
            // stored as the document's TableOfContents. Only ordinary fields are also passed to
            // c_XZX.
            if (field.FieldType == FieldType.FieldTOC)
            {
                TableOfContent tableOfContent = new TableOfContent(c_U7Q, c_XSW.c_QFX);
                c_U7Q.TableOfContents = tableOfContent;
                tableOfContent.c_QFX = c_XSW.c_QFX;
                c_RYX(tableOfContent, paragraph);
            }
            else
            {
                c_RYX(field, paragraph);
                c_XZX(field);
            }
        }

        /// <summary>
        /// Inside an open IF field, adds the text as a TextRange in the current format and returns
        /// true so that the caller stops. Merge fields are let through, so they can still be built
        /// inside IF fields.
        /// </summary>
        bool AppendIfFieldText(WordField field, string text, Paragraph paragraph)
        {
            if (c_XSW !=null && c_XSW.FieldType == FieldType.FieldIf &&
                field.FieldType != FieldType.FieldMergeField)
            {
                TextRange textRange = new TextRange(c_U7Q);
                if (c_URX != null)
                {
                    textRange.ApplyCharacterFormat(c_URX);
                }

                textRange.Text = text;
                c_RYX(textRange, paragraph);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles one w:fldChar. A fldChar without fldCharType is ignored. When the element
        /// carries ffData, only the form-field data is read, so BeginField is not called for it and
        /// c_ZRX keeps its previous phase.
        /// </summary>
        void ParseFieldChar(System.Xml.XmlReader reader, INode node)
        {
            // <w:fldChar w:fldCharType="begin" />
            string charType = reader.GetAttribute("fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (charType == null)
            {
                return;
            }

            Paragraph paragraph = node as Paragraph;
            // The element is copied into a stream, and the reader moves past it. That stream is
            // what gets scanned for ffData.
            System.IO.Stream stream = ReadElementStream(reader);
            if (HasFormFieldData(stream))
            {
                // ReadElementStream's stream is scanned once by HasFormFieldData and then read again here. The
                // second reader depends on the stream being positioned where c_OTX can read it
                // from.
                System.Xml.XmlReader dataReader = c_FXA.c_OTX(stream);
                ParseFieldCharData(dataReader, node);
            }
            else
            {
                // Only begin, separate and end change the field phase. Any other value is ignored.
                switch (charType)
                {
                    case "begin":
                        // mark the field type as the beginning field
                        BeginField();
                        break;
                    case "separate":
                        // mark the field type as the seperator field and populate the seperator node
                        SeparateField(paragraph);
                        break;
                    case "end":
                        // mark the field type as the ending field and populate the ending node
                        EndField(paragraph);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the copied element node by node and returns true at the first node whose local
        /// name is ffData, whatever its namespace. It returns false when the stream runs out
        /// without one.
        /// </summary>
        bool HasFormFieldData(System.IO.Stream stream)
        {
            System.Xml.XmlReader reader = c_FXA.c_OTX(stream);
            while (reader.Read())
            {
                if (reader.LocalName == "ffData")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Moves the phase to separate. When the last paragraph item is a field, TOC or text range,
        /// but not a merge field, the pending buffer is merged into it and a separator mark is
        /// added. When the last item is a merge field and the buffer is not empty, no mark is
        /// added, and the buffered text completes the merge field's code instead.
        /// </summary>
        void SeparateField(Paragraph paragraph)
        {
            c_YRX = false;
            c_ZRX = FieldCharType.Seperate;
            if ((paragraph.Items.LastItem is WordField || paragraph.Items.LastItem is TableOfContent || paragraph.Items.LastItem is TextRange)
                && !(paragraph.Items.LastItem is MergeField))
            {
                bool isTableOfContent = paragraph.Items.LastItem is TableOfContent;
                bool isTextRange = paragraph.Items.LastItem is TextRange;
                // Takes a snapshot of the buffer for the contains checks below. An empty snapshot
                // is contained in any string.
                string pendingCode = c_ASX.ToString();
                if (isTableOfContent)
                {
                    // A TOC gets the buffer appended only when its c_QFX does not already contain
                    // it, which keeps repeated fragments out. An empty buffer therefore adds
                    // nothing.
                    if (!(paragraph.Items.LastItem as TableOfContent).c_QFX.Contains(pendingCode))
                    {
                        (paragraph.Items.LastItem as TableOfContent).c_QFX += c_ASX;
                    }
                }
                else if (!isTextRange)
                {
                    // The pending code is appended to FieldPattern only when c_QFX already contains it.
                    // An empty buffer always matches.
                    if ((paragraph.Items.LastItem as WordField).c_QFX.Contains(pendingCode))
                    {
                        (paragraph.Items.LastItem as WordField).FieldPattern += c_ASX;
                    }
                }
                FieldMark separator = new FieldMark(c_U7Q, FieldMarkType.FieldSeparator);
                paragraph.Items.Add(separator);
            }
            else if (paragraph.Items.LastItem is MergeField && c_ASX.Length > 0)
            {
                MergeField mergeField = paragraph.Items.LastItem as MergeField;
                string fieldName = mergeField.FieldName;
                // The merge field's code is rebuilt from FieldValue plus the buffered text. A name
                // already set is then restored, so the re-parse cannot replace it. A blank earlier
                // name lets the new one stand.
                mergeField.ParseFieldCode(mergeField.FieldValue + c_ASX);
                if (!string.IsNullOrEmpty(fieldName))
                {
                    mergeField.FieldName = fieldName;
                }
                c_ASX.Remove(0, c_ASX.Length);
            }
        }

        /// <summary>
        /// Closes the current complex field. An end mark is added, and the run format cleared, only
        /// when the last item is not a merge field. Date fields get c_BFX, and c_QSW loses its top
        /// entry when it has one. The phase is set to End and then reset to Unknown before
        /// returning, so only c_BFX runs while End is set.
        /// </summary>
        void EndField(Paragraph paragraph)
        {
            c_ZRX = FieldCharType.End;
            if (!(paragraph.Items.LastItem is MergeField))
            {
                FieldMark endMark = new FieldMark(c_U7Q, FieldMarkType.FieldEnd);
                paragraph.Items.Add(endMark);
                c_URX = null;
            }

            c_YRX = false;
            if (c_XSW != null && c_XSW.FieldType == FieldType.FieldDate)
            {
                c_XSW.c_BFX();
            }

            if ((c_QSW != null) && c_QSW.Count > 0)
            {
                c_QSW.Pop();
            }

            c_ZRX = FieldCharType.Unknown;
        }

        /// <summary>
        /// Only records the begin phase. No item is created until instruction text arrives.
        /// </summary>
        void BeginField()
        {
            c_YRX = true;
            c_ZRX = FieldCharType.Begin;
        }

        /// <summary>
        /// Builds a field object from a code. The type is decided from the trimmed code, and the
        /// untrimmed code is what gets parsed. Form-field types create a new form field only when
        /// no field is open and the trimmed code is exactly one of six keywords, ignoring case: "
        /// formtext " becomes a TextFormField, for example. With a field open, that field is
        /// reused.
        /// </summary>
        WordField CreateField(string fieldCode)
        {
            WordField field = null;

            string trimmedCode = fieldCode.Trim();
            // GetFieldType decides the type from the trimmed code. The full code, including surrounding
            // spaces, is what ParseFieldCode receives.
            FieldType fieldType = FieldCodes.GetFieldType(trimmedCode);
            switch (fieldType)
            {
                case FieldType.FieldIf:
                    field = new IfField(c_U7Q);
                    break;
                case FieldType.FieldMergeField:
                    field = new MergeField(c_U7Q);
                    break;
                case FieldType.FieldNext:
                    field = new WordField(c_U7Q);
                    break;
                case FieldType.FieldFormTextInput:
                case FieldType.FieldFormCheckBox:
                case FieldType.FieldFormDropDown:
                    if (c_XSW == null)
                    {
                        switch (trimmedCode.ToUpper())
                        {
                            case "TEXTINPUT":
                            case "FORMTEXT":
                                field = new TextFormField(c_U7Q);
                                break;
                            case "DDLIST":
                            case "FORMDROPDOWN":
                                field = new DropDownFormField(c_U7Q);
                                break;
                            case "CHECKBOX":
                            case "FORMCHECKBOX":
                                field = new CheckBoxFormField(c_U7Q);
                                break;
                        }
                    }
                    else
                    {
                        field = c_XSW;
                    }

                    break;
                default:
                    field = new WordField(c_U7Q);
                    break;
            }

            field.ParseFieldCode(fieldCode);
            // Form fields keep the type they set for themselves. Every other field, including the
            // plain WordField made for NEXT, is given the detected type.
            if (!(field is FormField))
            {
                field.FieldType = fieldType;
            }

            return field;
        }

        /// <summary>
        /// Walks the copied fldChar element until its closing tag or the end of the stream. Each
        /// non-empty ffData child is copied into its own stream, turned into a FormField by c_EEX,
        /// pushed on c_MSX, and then read again to fill in its properties.
        /// </summary>
        void ParseFieldCharData(System.Xml.XmlReader reader, INode node)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            reader.MoveToContent();
            string elementName = reader.LocalName;
            reader.Read();
            SkipToContent(reader);
            while (!reader.EOF && reader.LocalName != elementName)
            {
                bool skipRead = false;
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "ffData":
                            if (!reader.IsEmptyElement)
                            {
                                System.IO.Stream dataStream = ReadElementStream(reader);
                                FormField formField = c_EEX(dataStream);
                                c_MSX.Push(formField);
                                // c_EEX has already read the stream, so it must be rewound before
                                // the second reader can see the ffData element.
                                dataStream.Position = 0;
                                System.Xml.XmlReader dataReader = c_FXA.c_OTX(dataStream);
                                ParseFormFieldData(dataReader, formField);
                                // ReadElementStream has already moved the reader past ffData, so
                                // the shared Read is skipped.
                                skipRead = true;
                            }

                            break;
                    }
                }

                if (!skipRead)
                {
                    reader.Read();
                }

                SkipToContent(reader);
            }
        }
        #region Form Fields

        /// <summary>
        /// Fills a form field from the children of ffData. The loop stops at the first end element.
        /// That end element is ffData's own when checkBox, textInput and ddList each stop at their
        /// own closing tag, which the Read after them then steps past.
        /// </summary>
        void ParseFormFieldData(System.Xml.XmlReader reader, FormField formField)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            reader.MoveToContent();
            string elementName = reader.LocalName;
            reader.Read();
            SkipToContent(reader);
            while ((reader.NodeType != System.Xml.XmlNodeType.EndElement) && (reader.LocalName != elementName))
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "checkBox":
                            ParseCheckBox(reader, formField as CheckBoxFormField);
                            break;
                        case "textInput":
                            ParseTextInput(reader, formField as TextFormField);
                            break;
                        case "ddList":
                            ParseDropDownList(reader, formField as DropDownFormField);
                            break;
                        case "name":
                            // name, entryMacro and exitMacro are assigned even when the val
                            // attribute is missing, which sets them to null. helpText and
                            // statusText keep their current value in that case.
                            formField.Name = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            break;
                        case "enabled":
                            formField.Enabled = ReadToggle(reader);
                            break;
                        case "calcOnExit":
                            formField.CalculateOnExit = ReadToggle(reader);
                            break;
                        case "helpText":
                            {
                                string helpText = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                if (helpText == null)
                                {
                                    break;
                                }

                                formField.Help = helpText;
                                break;
                            }
                        case "statusText":
                            {

                                var statusText = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                if (statusText == null)
                                {
                                    break;
                                }

                                formField.StatusBarHelp = statusText;
                                break;
                            }
                        case "entryMacro":
                            formField.MacroOnStart = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            break;
                        case "exitMacro":
                            formField.MacroOnEnd = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            break;
                    }

                    reader.Read();
                }
                else
                {
                    reader.Read();
                }

                SkipToContent(reader);
            }
        }

        /// <summary>
        /// Reads a ddList. listEntry values are added in document order, and result and default set
        /// the selected and default indexes. int.Parse throws when val is missing or is not a
        /// number.
        /// </summary>
        void ParseDropDownList(System.Xml.XmlReader reader, DropDownFormField dropDown)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            reader.MoveToContent();
            string elementName = reader.LocalName;
            reader.Read();
            SkipToContent(reader);
            while ((reader.NodeType != System.Xml.XmlNodeType.EndElement) && (reader.LocalName != elementName))
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "listEntry":
                            string entry = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            dropDown.DropDownItems.Add(entry);
                            break;
                        case "result":
                            int selectedIndex = int.Parse(reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
                            dropDown.DropDownSelectedIndex = selectedIndex;
                            break;
                        case "default":
                            int defaultIndex = int.Parse(reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
                            dropDown.DefaultDropDownIndex = defaultIndex;
                            break;
                    }

                    reader.Read();
                }
                else
                {
                    reader.Read();
                }

                SkipToContent(reader);
            }
        }

        /// <summary>
        /// Reads a textInput. Children are applied in document order, so format is read according
        /// to the Type at that moment. A type element that comes after format does not change how
        /// format was stored.
        /// </summary>
        void ParseTextInput(System.Xml.XmlReader reader, TextFormField textField)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            reader.MoveToContent();
            string elementName = reader.LocalName;
            reader.Read();
            SkipToContent(reader);
            while ((reader.NodeType != System.Xml.XmlNodeType.EndElement) && (reader.LocalName != elementName))
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "type":
                            string type = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            textField.Type = ParseTextFormFieldType(type);
                            break;
                        case "default":
                            textField.DefaultText = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            break;
                        case "maxLength":
                            // int.Parse throws when maxLength has no val or has text that is not a
                            // number.
                            textField.MaximumLength = int.Parse(reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
                            break;
                        case "format":
                            string format = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            if (textField.Type == TextFormFieldType.Regular)
                            {
                                textField.TextFormat = ParseTextFormat(format);
                            }
                            else
                            {
                                textField.StringFormat = format;
                            }

                            break;
                    }

                    reader.Read();
                }
                else
                {
                    reader.Read();
                }

                SkipToContent(reader);
            }
        }

        /// <summary>
        /// Uses exact, case-sensitive matches. For example, "Title case" gives Titlecase, while
        /// "title case" or null gives None.
        /// </summary>
        TextFormat ParseTextFormat(string value)
        {
            switch (value)
            {
                case "Uppercase":
                    return TextFormat.Uppercase;
                case "Lowercase":
                    return TextFormat.Lowercase;
                case "First capital":
                    return TextFormat.FirstCapital;
                case "Title case":
                    return TextFormat.Titlecase;
            }

            return TextFormat.None;
        }

        /// <summary>
        /// number gives Number, and the three date and time values give Date. Anything else,
        /// including null, gives Regular.
        /// </summary>
        TextFormFieldType ParseTextFormFieldType(string value)
        {
            switch (value)
            {
                case "number":
                    return TextFormFieldType.Number;
                case "currentDate":
                case "currentTime":
                case "date":
                    return TextFormFieldType.Date;
            }

            return TextFormFieldType.Regular;
        }

        /// <summary>
        /// Reads a checkBox. The size value is halved with integer division, so val 21 gives 10,
        /// and it forces Exactly. A sizeAuto element that comes later can switch the size type back
        /// to Automatic, so the later element wins.
        /// </summary>
        void ParseCheckBox(System.Xml.XmlReader reader, CheckBoxFormField checkBox)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            reader.MoveToContent();
            string elementName = reader.LocalName;
            reader.Read();
            SkipToContent(reader);
            while ((reader.NodeType != System.Xml.XmlNodeType.EndElement) && (reader.LocalName != elementName))
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    bool sizeAuto;
                    switch (reader.LocalName)
                    {
                        case "sizeAuto":
                            sizeAuto = ReadToggle(reader);
                            checkBox.SizeType = !sizeAuto ? CheckBoxSizeType.Exactly : CheckBoxSizeType.Automatic;
                            break;
                        case "default":
                            checkBox.DefaultCheckBoxValue = ReadToggle(reader);
                            break;
                        case "checked":
                            checkBox.Checked = ReadToggle(reader);
                            break;
                        case "size":
                            checkBox.CheckBoxSize = int.Parse(reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main")) / 2;
                            checkBox.SizeType = CheckBoxSizeType.Exactly;
                            break;
                    }

                    reader.Read();
                }
                else
                {
                    reader.Read();
                }

                SkipToContent(reader);
            }
        }

        #endregion
        #endregion

    }
}
