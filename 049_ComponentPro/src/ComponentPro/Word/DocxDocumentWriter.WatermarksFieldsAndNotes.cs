/*
 * Writes parts of a WordprocessingML document through the shared _writer: VML watermark shapes,
 * field runs, hyperlinks, footnote and endnote reference marks, and whole footnotes.xml and
 * endnotes.xml parts. SaveField dispatches on FieldType to helpers that write begin, separate and
 * end fldChar runs around instrText, or a fldSimple, or a w:hyperlink whose content is the field's
 * following siblings. Link targets get ids from NextRelationshipId and are stored in dictionaries
 * chosen by the owning part; header and footer links are grouped under their _headerFooterParts
 * key. SaveNoteReference numbers each reference from c_ZLY and records the note by that number.
 * SaveNotes then points _writer at a new MemoryStream, writes the separators, any copied captured
 * note XML and each note, and adds the stream to _package.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using ComponentPro.IO;
using System.IO;
using System.Xml;

namespace ComponentPro.Word
{
    internal partial class DocxDocumentWriter
    {
        #region Writing watermarks

        /// <summary>
        ///Writes text watermark.
        /// </summary>
        /// <param name="watermark">TextWatermark object</param>
        private void SaveTextWatermark(TextWatermark watermark)
        {
            // Builds the nesting r > pict > v:shape > v:textpath. The four WriteEndElement calls
            // at the end close textpath, shape, pict and r in that order, so they must stay paired
            // with these four starts.
            _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            _writer.WriteStartElement("pict", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            _writer.WriteStartElement("shape", "urn:schemas-microsoft-com:vml");
            // The id is a fixed string, so every text watermark shape written here carries the
            // same id.
            _writer.WriteAttributeString("id", "PowerPlusWaterMarkObject31");
            _writer.WriteAttributeString("type", "#_x0000_t136");
            _writer.WriteAttributeString("allowincell", "urn:schemas-microsoft-com:office:office", "f");

            // The style string carries the size, the rotation and the centering; it comes from
            // GetTextWatermarkStyle.
            string style = GetTextWatermarkStyle(watermark);
            _writer.WriteAttributeString("style", style);

            // This builder is used only for the textpath style below. The Remove call at its first
            // use runs on an empty builder and changes nothing.
            StringBuilder builder = new StringBuilder();

            // All shape attributes have to be written before the optional fill child starts,
            // because XmlWriter cannot add attributes to an element once its content has begun.
            _writer.WriteAttributeString("fillcolor", "#" + ToHexColor(watermark.Color));
            _writer.WriteAttributeString("stroked", "f");

            // The fill child is written only for semitransparent watermarks, so an opaque
            // watermark's shape holds just the textpath.
            if (watermark.Semitransparent)
            {
                _writer.WriteStartElement("fill", "urn:schemas-microsoft-com:vml");
                _writer.WriteAttributeString("opacity", ".5");
                _writer.WriteEndElement();
            }
            
            _writer.WriteStartElement("textpath", "urn:schemas-microsoft-com:vml");
           


            builder.Remove(0, builder.Length);
            // The font family is wrapped in c_KMY on both sides, and every occurrence of c_MMY is
            // removed from FontName before it is appended.
            builder.Append("font-family:" + c_KMY);


            builder.Append(watermark.FontName.Replace(c_MMY, string.Empty));
            builder.Append(c_KMY);

            // Sizes of exactly 36 or 144 are written as the fixed "2in". Any other size is
            // appended with StringBuilder's float formatting followed by "pt", so a size of 48
            // gives ";font-size:48pt".
            if (watermark.Size == 36f || watermark.Size == 144f)
            {
                builder.Append(";font-size:2in");
            }
            else
            {
                builder.Append(";font-size:");
                builder.Append(watermark.Size);
                builder.Append("pt");
            }
            

            _writer.WriteAttributeString("style", builder.ToString());
            // The displayed text is Text with every c_MMY removed.
            _writer.WriteAttributeString("string", watermark.Text.Replace(c_MMY, string.Empty));

            // Closes textpath, then shape, pict and r on the following lines.
            _writer.WriteEndElement();

            _writer.WriteEndElement();

            _writer.WriteEndElement();
           
            _writer.WriteEndElement();
        }

        /// <summary>
        ///Writes picture watermark.
        /// </summary>
        /// <param name="watermark">PictureWatermark object</param>
        private void SavePictureWatermark(PictureWatermark watermark)
        {
            // Builds r > pict > v:shape > v:imagedata. The four closes at the end mirror these
            // four starts.
            _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            _writer.WriteStartElement("pict", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            _writer.WriteStartElement("shape", "urn:schemas-microsoft-com:vml");
            // The id is a fixed string for every picture watermark shape.
            _writer.WriteAttributeString("id", "WordPictureWatermark1");
            _writer.WriteAttributeString("type", "#_x0000_t75");
            _writer.WriteAttributeString("allowincell", "urn:schemas-microsoft-com:office:office", "f");

            string style = GetPictureWatermarkStyle(watermark);
            _writer.WriteAttributeString("style", style);

            _writer.WriteStartElement("imagedata", "urn:schemas-microsoft-com:vml");

            // c_ONY persists across calls. The first picture watermark written draws a
            // relationship id and caches it, and every later picture watermark reuses that same id
            // instead of drawing a new one.
            if (c_ONY == string.Empty)
                c_ONY = NextRelationshipId();
            _writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", c_ONY);

            // Washout adds fixed gain and blacklevel values. Without it, imagedata carries only
            // the relationship id.
            if (watermark.Washout == true)
            {
                _writer.WriteAttributeString("gain", "19661f");
                _writer.WriteAttributeString("blacklevel", "22938f");
            }

            // Closes imagedata and shape; the next two lines close pict and r.
            _writer.WriteEndElement();
            _writer.WriteEndElement();

            _writer.WriteEndElement();
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Create watermark tag attributes.
        /// </summary>
        private string GetTextWatermarkStyle(TextWatermark watermark)
        {
            StringBuilder builder = new StringBuilder();
            // Produces a VML style such as
            // "position:absolute;margin-left:0;margin-top:0;width:144pt;height:72pt;rotation:315;mso-position-…",
            // centered against the margin both ways.
            builder.Append("position:absolute;margin-left:0;margin-top:0;width:");

            // A value of -1 means no explicit width. Otherwise the width is c_A4X divided by 20,
            // so 2880 gives 144pt. With -1, the width is c_BZY.Width multiplied by 0.6934.
            if (watermark.c_A4X != -1)
            {

                float width = (watermark.c_A4X / 20f); ;
                // XmlConvert.ToString writes the float culture-independently, so the decimal
                // separator is always "." in the style.
                builder.Append(XmlConvert.ToString(width));
            }
            else
                builder.Append(XmlConvert.ToString(watermark.c_BZY.Width * 0.6934f));

            builder.Append("pt;height:");

            // Height follows the same rule as width: c_Y3X divided by 20 unless it is -1, else
            // c_BZY.Height multiplied by 0.67.
            if (watermark.c_Y3X != -1)
            {
                float height = (watermark.c_Y3X / 20f);
                builder.Append(XmlConvert.ToString(height));
            }
            else
                builder.Append(XmlConvert.ToString(watermark.c_BZY.Height * 0.67f));

            builder.Append("pt;");

            // Only the diagonal layout adds a rotation; any other layout leaves the text
            // unrotated.
            if (watermark.Layout == WatermarkLayout.Diagonal)
            {
                builder.Append("rotation:315;");
            }

            builder.Append("mso-position-horizontal:center;mso-position-horizontal-relative:margin;mso-position-vertical:center;mso-position-vertical-relative:margin");

            return builder.ToString();
        }

        /// <summary>
        /// Create watermark tag attributes.
        /// </summary>
        private string GetPictureWatermarkStyle(PictureWatermark watermark)
        {
            StringBuilder builder = new StringBuilder();
            // Produces the same absolute, margin-centered style as the text watermark, but without
            // rotation and with sizes taken from c_O3X.
            builder.Append("position:absolute;margin-left:0;margin-top:0;width:");

            float width;

            // A Scaling of 0 or 100 keeps c_O3X at its own size. Any other value is a percentage,
            // so a width of 200 with Scaling 50 gives 100.
            if ((watermark.Scaling == 0.0f) || (watermark.Scaling == 100f))
                width = watermark.c_O3X.Width;
            else
                width = watermark.c_O3X.Width * (watermark.Scaling / 100);

            // The float is formatted with the current culture, and commas are then swapped for
            // dots so the style gets "." as the decimal separator; for example "12,5" becomes
            // "12.5".
            builder.Append(width.ToString().Replace(",", "."));

            builder.Append("pt;height:");
            float height;

            // Height uses the same Scaling rule as width, so both sides scale by the same factor.
            if ((watermark.Scaling == 0.0f) || (watermark.Scaling == 100f))
                height = watermark.c_O3X.Height;
            else
                height = watermark.c_O3X.Height * (watermark.Scaling / 100);

            builder.Append(height.ToString().Replace(",", "."));

            builder.Append("pt;mso-position-horizontal:center;mso-position-horizontal-relative:margin;");
            builder.Append("mso-position-vertical:center;mso-position-vertical-relative:margin");

            return builder.ToString();
        }

        #endregion

        #region Writing field

        /// <summary>
        /// Writes fields.
        /// </summary>
        /// <param name="field">WordField object</param>
        private void SaveField(WordField field)
        {
            // These eight field types are pushed onto c_DPY and nothing is written for them here.
            // c_DZY tests the same list, so a type added to or removed from one list needs the
            // same change in the other.
            if (field.FieldType == FieldType.FieldCompare ||
                field.FieldType == FieldType.FieldDatabase ||
                field.FieldType == FieldType.FieldMergeRec ||
                field.FieldType == FieldType.FieldMergeSeq ||
                field.FieldType == FieldType.FieldNextIf ||
                field.FieldType == FieldType.FieldSkipIf ||
                field.FieldType == FieldType.FieldShape ||
                field.FieldType == FieldType.FieldStyleRef)
            {
                c_DPY.Push(field);
                return;
            }

            // Each case below writes a different amount of field structure. NEXT and
            // INCLUDEPICTURE write their own end; ADVANCE and ADDRESSBLOCK write only begin and
            // instruction; the default writes only begin and instruction.
            switch (field.FieldType)
            {
                case FieldType.FieldHyperlink:
                    // The flag is set before SaveHyperlinkField runs, even when SaveHyperlinkField writes nothing because
                    // the hyperlink wraps a picture.
                    c_ANY = true;
                    SaveHyperlinkField(field);
                    break;

                // NEXT is written as a complete field (begin, instruction, separate, result, end)
                // by SaveFieldCode.
                case FieldType.FieldNext:
                    SaveFieldCode(field);
                    break;

                // FILENAME is written as a single fldSimple element instead of fldChar runs.
                case FieldType.FieldFileName:
                    SaveSimpleField(field);
                    break;

                case FieldType.FieldAdvance:
                case FieldType.FieldAddressBlock:
                    c_HZY(field);
                    break;

                case FieldType.FieldIncludePicture:
                    SaveIncludePictureField(field);
                    break;

                // Writes the begin run and one instruction run. This branch writes no separate or
                // end fldChar.
                default:
                    SaveFieldBegin();

                    _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    // Run properties must be written before the instruction element, because rPr
                    // is the first child of the run.
                    SaveRunProperties(field.CharacterFormat);
                    // When CharacterFormat.c_O3W is set, the instruction goes into delInstrText
                    // instead of instrText.
                    if (field.CharacterFormat.c_O3W)
                        _writer.WriteStartElement("delInstrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    else
                        _writer.WriteStartElement("instrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    
                    // xml:space="preserve" is added for every type except these six, so leading
                    // and trailing spaces in their instructions are kept.
                    if (field.FieldType != FieldType.FieldIndexEntry &&
                        field.FieldType != FieldType.FieldIndex &&
                        field.FieldType != FieldType.FieldUnknown &&
                        field.FieldType != FieldType.FieldPage &&
                        field.FieldType != FieldType.FieldPageRef &&
                        field.FieldType != FieldType.FieldMacroButton)
                    {
                        _writer.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                    }

                    if (!string.IsNullOrEmpty(field.FormattedResult))
                            _writer.WriteString(c_JXW(field.FormattedResult));
                    else
                    {
                        string fieldName = GetFieldCodeWord(field.FieldType);
                        _writer.WriteString(fieldName);
                        string formatSwitch = GetTextCaseSwitch(field.TextFormat);
                        _writer.WriteString(formatSwitch);

                        // A value of a single space becomes c_KMY. A multi-word value is wrapped
                        // in c_KMY on both sides unless it starts with "_", already contains
                        // c_KMY, or is a formula or expression. c_P2W is FieldValue's own member,
                        // so the value written below is the quoted one (and stays quoted).
                        if (field.FieldValue == " ")
                            field.c_P2W = c_KMY;
                        else if (field.FieldValue != string.Empty && field.FieldValue.Contains(" ") && field.FieldValue.Length > 1
                            && !(field.FieldValue.StartsWith("_")) && !field.FieldValue.Contains(c_KMY) && field.FieldType != FieldType.FieldFormula
                            && field.FieldType != FieldType.FieldExpression)
                            field.c_P2W = c_KMY + field.FieldValue + c_KMY;

                        SaveFieldText(field.FieldValue);
                        SaveFieldText(field.FieldPattern);
                    }

                    _writer.WriteEndElement();
                    _writer.WriteEndElement();
                    break;
            }
        }

        private string c_JXW(string code)
        {
            code = code.Replace('\u0001', ' ');
            code = code.Replace('\u000B', ' ');
            return code;
        }

        private void SaveFieldText(string value)
        {
            if (value == null || value == string.Empty)
                return;

            int separatorIndex = value.IndexOf('\u0001');

            if (separatorIndex == -1)
                _writer.WriteString(value);
            else
                _writer.WriteString(value.Substring(0, separatorIndex));
        }

        /// <summary>
        /// Keeps only the quoted path from FormattedResult and drops any switches after it. For
        /// example, INCLUDEPICTURE "pic.png" \d splits on the double quote into three parts, and
        /// parts[1] is pic.png.
        /// </summary>
        private void SaveIncludePictureField(WordField field)
        {
            string code = field.FormattedResult;
            code = code.Trim();
            string[] parts = code.Split('\"');
            // The path is read as the second piece of the split, so FormattedResult is expected to
            // hold at least one double quote.
            string path = parts[1];

            // An empty path, such as from a pair of adjacent quotes, writes nothing at all, not
            // even the field begin.
            if (string.IsNullOrEmpty(path))
                return;

            // The field is written as begin, instruction and end with no separator, so it carries
            // no cached result.
            SaveFieldBegin();

            _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteStartElement("instrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
            _writer.WriteString("INCLUDEPICTURE \"" + path + "\"");
            _writer.WriteEndElement();
            _writer.WriteEndElement();

            SaveFieldEnd();
        }

        //Checks if hidden field surrounded by field definition start and a picture field start and ends
        private void c_WZY(WordField field)
        {
            // Checks three items in document order with c_YZY: a FieldStart, then a Picture, then
            // a FieldEnd. Only when all three match are they marked IsProcessed; the field itself
            // is never marked. Any mismatch leaves every flag unchanged.
            ParagraphItem start = c_YZY(field);
            ParagraphItem end = null;

            if (start != null && start is FieldMark && (start as FieldMark).Type == FieldMarkType.FieldStart)
            {
                ParagraphItem picture = c_YZY(start);
                if (picture != null && picture is Picture)
                {
                    end = c_YZY(picture);
                    if (end != null && end is FieldMark && (end as FieldMark).Type == FieldMarkType.FieldEnd)
                    {
                        start.IsProcessed = true;
                        picture.IsProcessed = true;
                        end.IsProcessed = true;
                    }
                }
            }
        }

        private string c_UZY(string target, WordField field)
        {
            // A relationship id is drawn on every call, including calls where the target ends up
            // stored under an empty key.
            string id = NextRelationshipId();

            // For header and footer content, the owning HeaderFooter is found by reference
            // equality among all _headerFooterParts entries. The last matching key wins, and the
            // key stays empty when none matches.
            if (field.OwnerParagraph.OwnerBody is HeaderFooter)
            {
               
                string key = string.Empty;

                foreach (HeaderFooterType headerFooterType in _headerFooterParts.Keys)
                {
                    Dictionary<string, HeaderFooter> headerFooters = _headerFooterParts[headerFooterType];

                    foreach (string headerFooterKey in headerFooters.Keys)
                    {
                        if (headerFooters[headerFooterKey] == (field.OwnerParagraph.OwnerBody as HeaderFooter))
                            key = headerFooterKey;
                    }
                }

                // The id and target pair goes into a per-key dictionary, which is created and
                // added to c_BOY the first time that key appears. Dictionary.Add throws if the
                // same id is added twice to one dictionary.
                if (c_BOY.ContainsKey(key))
                {
                    Dictionary<string, string> links = c_JNY[key];
                    links.Add(id, target);
                }
                else
                {
                    Dictionary<string, string> links = new Dictionary<string, string>();
                    links.Add(id, target);
                    c_BOY.Add(key, links);
                }
            }
            else
            {
                // Links outside headers and footers all go into the single c_COY dictionary.
                c_COY.Add(id, target);
            }
            return id;
        }

        /// <summary>
        /// Returns the item that follows in reading order: the next sibling if there is one,
        /// otherwise the first item of a later paragraph in the same body.
        /// </summary>
        private ParagraphItem c_YZY(ParagraphItem item)
        {
            if (item.NextSibling != null)
                return item.NextSibling as ParagraphItem;

            Paragraph paragraph = item.OwnerParagraph;
            // The scan of OwnerBody.c_FTD starts at the index returned by c_WMW. Empty paragraphs
            // are skipped.
            int index = paragraph.c_WMW();
            
            while (index < paragraph.OwnerBody.c_FTD.Count)
            {
                BodyItem bodyItem = paragraph.OwnerBody.c_FTD[index++];
                if (bodyItem is Paragraph)
                {
                    if ((bodyItem as Paragraph).Items.Count > 0)
                        return (bodyItem as Paragraph).Items[0];
                }
                else
                    return null;
            }

            return null;
        }

        private void c_HZY(WordField field)
        {
            // The keyword keeps its surrounding spaces, so the instruction reads keyword, then
            // FieldValue, then c_QFX, with no extra separators added.
            string keyword = (field.FieldType == FieldType.FieldAddressBlock) ? " ADDRESSBLOCK " : " ADVANCE ";
            //begin
            _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteStartElement("fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteAttributeString("fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "begin");
            _writer.WriteEndElement();
            _writer.WriteEndElement();

            _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteStartElement("instrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
            // After the instruction text, a single space is written as whitespace. This method
            // writes no separate or end fldChar.
            _writer.WriteString(keyword + field.FieldValue + field.c_QFX);
            _writer.WriteWhitespace(" ");
            _writer.WriteEndElement();
            _writer.WriteEndElement();
        }

        private void SaveSimpleField(WordField field)
        {
            _writer.WriteStartElement("fldSimple", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // The instruction is FormattedResult when it is set, otherwise the bare code word from
            // FieldCodes for the field type.
            string instruction = string.IsNullOrEmpty(field.FormattedResult) ? FieldCodes.GetCodeWord(field.FieldType) : field.FormattedResult;
            _writer.WriteAttributeString("instr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", instruction);           

            _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // The visible result is taken from the item two siblings after the field, read as a
            // TextRange. Its format and text become the only run inside fldSimple.
            TextRange textRange = (field.NextSibling.NextSibling as TextRange);
            SaveRunProperties(textRange.CharacterFormat);
            SaveRunText(textRange.Text, textRange.CharacterFormat.c_O3W);
            _writer.WriteEndElement();
            _writer.WriteEndElement();
        }

        private void SaveFieldCode(WordField field)
        {
            _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteStartElement("fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteAttributeString("fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "begin");
            _writer.WriteEndElement();
            _writer.WriteEndElement();

            _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteStartElement("instrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
            // The instruction is " NEXT " followed by FieldValue and c_QFX.
            _writer.WriteString(" NEXT " + field.FieldValue + field.c_QFX);         
            _writer.WriteEndElement();
            _writer.WriteEndElement();

            // The separator must come between the instruction and the result run, and SaveFieldEnd
            // must follow the result, for the field to be well formed.
            SaveFieldSeparator();

            //write text. (the placeholder of the next page)
            _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // Written with the XML namespace and no prefix, so XmlWriter emits it as xml:space.
            _writer.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");
            _writer.WriteString(field.Text);
            _writer.WriteEndElement();
            _writer.WriteEndElement();

             SaveFieldEnd();                 
        }

        /// <summary>
        /// Writes one run holding a single fldChar of type separate. A field is written as begin,
        /// instruction, optional separate and result, then end, and fields may nest between these
        /// runs.
        /// </summary>
        private void SaveFieldSeparator()
        {
            _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteStartElement("fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteAttributeString("fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "separate");
            _writer.WriteEndElement();
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one run holding a single fldChar of type end, which closes the innermost open
        /// field.
        /// </summary>
        private void SaveFieldEnd()
        {
            //end
            _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteStartElement("fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteAttributeString("fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "end");
            _writer.WriteEndElement();
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one run holding a single fldChar of type begin, which opens a field whose
        /// instruction runs follow.
        /// </summary>
        private void SaveFieldBegin()
        {
            //begin
            _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteStartElement("fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            _writer.WriteAttributeString("fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "begin");
            _writer.WriteEndElement();
            _writer.WriteEndElement();
        }

        private void SaveHyperlinkField(WordField field)
        {
            // A hyperlink whose second following sibling is a Picture writes nothing here.
            if (!c_J0Y(field))
                return;

            _writer.WriteStartElement("hyperlink", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // SaveHyperlinkTarget only writes attributes, so it has to run before any content is
            // written into the hyperlink element.
            SaveHyperlinkTarget(field);
            _writer.WriteAttributeString("history", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
            // The content starts at the field's next sibling; the hyperlink field itself is not
            // counted as nested.
            SaveHyperlinkContent(field.NextSibling as ParagraphItem);

            _writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the siblings after a hyperlink field into the hyperlink element. fieldCount is
        /// carried through the walk to count nested fields, so the walk ends at the FieldEnd that
        /// closes the hyperlink.
        /// </summary>
        private void SaveHyperlinkContent(ParagraphItem item)
        {
            SaveHyperlinkContent(item, 0);
        }

        private void SaveHyperlinkContent(ParagraphItem item, int fieldCount)
        {
            // Handles one sibling per call and recurses to the next one, so the recursion depth
            // grows with the number of items inside the hyperlink.
            if (item == null)
                return;

            // Each nested WordField raises fieldCount and is written through SaveField, which can
            // itself write further runs.
            if (item is WordField)
            {
                fieldCount++;
                SaveField(item as WordField);
            }
            else if (item is FieldMark)
            {
                SaveFieldMark(item as FieldMark);
                // Every field mark is written, including the final one. A FieldEnd with fieldCount
                // at 0 is the hyperlink's own end and stops the walk. For example, separate, PAGE
                // field, end, text, end: the first end drops the count from 1 to 0 and the second
                // end stops the walk.
                if ((item as FieldMark).Type == FieldMarkType.FieldEnd)
                {
                    if (fieldCount == 0)
                        return;
                    fieldCount--;
                }
            }
            else if (item is TextRange)
            {
                // A text range becomes a w:r run. Sibling types other than fields, field marks and
                // text ranges are passed over without output.
                TextRange textRange = item as TextRange;
                _writer.WriteStartElement("w", "r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                SaveRunProperties(textRange.CharacterFormat);
                SaveRunText(textRange.Text, textRange.CharacterFormat.c_O3W);
                _writer.WriteEndElement();
            }

            SaveHyperlinkContent(item.NextSibling as ParagraphItem, fieldCount);
        }

        private void SaveHyperlinkTarget(WordField field)
        {
            // An id is drawn even for "_Toc" anchors, which write no r:id.
            string id = NextRelationshipId();
            string target = field.FieldValue.Replace(c_KMY, string.Empty);
            Node owner = field.OwnerParagraph.OwnerBody.Owner;

            target = target.Replace(" ", "%20");
            // A target starting with "_Toc" is written as w:anchor with the raw value, not an
            // r:id. Its id is still drawn from NextRelationshipId but is never registered.
            bool isAnchor = target.StartsWith("_Toc");//link to a anchor in the doc.

            // A target counts as external when it contains any of these substrings anywhere, not
            // only at the start. Only targets without any of them are rewritten below.
            if (!target.Contains("http") && !target.Contains("www") && !target.Contains("mailto")
                && !target.Contains("javascript") && !target.Contains("ftp:"))
            {
                target = target.Replace(c_JMY + c_JMY, "/");
                if (target.Length > 2 && target.Substring(0, 3) == "../")
                    target = target.Remove(0, 3);
                else if (field.c_CMV || field.c_QFX.IndexOf(c_JMY + c_JMY + "l") != -1)
                    target = target.Insert(0, "#");
                else if (!target.StartsWith("file:///"))
                    target = "file:///" + target;
            }

            // Header and footer links, and any link while c_WNY is set, are grouped by the
            // _headerFooterParts key. A key matches either by reference to c_CYY(field) or by
            // c_RJA equal to c_VNY while c_WNY is set, and the last match wins.
            if (c_CYY(field.OwnerParagraph) is HeaderFooter || c_WNY)
            {
                string key = string.Empty;

                foreach (HeaderFooterType headerFooterType in _headerFooterParts.Keys)
                {
                    Dictionary<string, HeaderFooter> headerFooters = _headerFooterParts[headerFooterType];

                    foreach (string headerFooterKey in headerFooters.Keys)
                    {
                        if (headerFooters[headerFooterKey] == (c_CYY(field) as HeaderFooter) || (headerFooters[headerFooterKey].c_RJA == c_VNY && c_WNY))
                            key = headerFooterKey;
                    }
                }

                // On the first use of a key, a new per-key dictionary is created and added to
                // c_JOY. In this branch the target is registered even when it is a "_Toc" anchor.
                if (c_JOY.ContainsKey(key))
                {
                    Dictionary<string, string> links = c_ENY[key];
                    links.Add(id, target);
                }
                else
                {
                    Dictionary<string, string> links = new Dictionary<string, string>();
                    links.Add(id, target);
                    c_JOY.Add(key, links);
                }
            }
            else
            {
                // Outside headers and footers, anchors are not registered. Other targets go to one
                // dictionary chosen by the owner's type: Section, TextBox or TableRow use c_FOY,
                // footnotes use c_GOY, endnotes use c_HOY, and comments use c_EOY. Any other owner
                // type registers nothing.
                if (!isAnchor)
                {
                    if (owner is Section || owner is TextBox || owner is TableRow)
                        c_FOY.Add(id, target);
                    else if (owner is Footnote)
                    {
                        if ((owner as Footnote).FootnoteType == FootnoteType.Footnote)
                            c_GOY.Add(id, target);
                        else
                            c_HOY.Add(id, target);
                    }

                    if (owner is Comment)
                        c_EOY.Add(id, target);
                }

            }

            if (isAnchor)
            {
                // The anchor is FieldValue with only c_KMY removed, so spaces stay as spaces
                // instead of %20, as in _Toc123.
                _writer.WriteAttributeString("anchor", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", field.FieldValue.Replace(c_KMY, string.Empty));
            }
            else
                _writer.WriteAttributeString("r", "id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", id);

        }

        private bool c_J0Y(WordField field)
        {
            // Looks two siblings past the field. For a HYPERLINK field followed by a separator and
            // then a Picture, this returns false. If a sibling is missing, node becomes null,
            // which is not a Picture, so the result is true.
            if (field.FieldType != FieldType.FieldHyperlink)
                return false;

            INode node = field;
            for (int i = 0; i < 2; i++)
            {
                node = node.NextSibling;
                if (node == null)
                    break;
            }

            if (node is Picture)
                return false;

            return true;
        }

        /// <param name="fieldType">Field type</param>
        private bool c_DZY(FieldType fieldType)
        {
            // Returns false for exactly the eight types that SaveField pushes onto c_DPY, and true
            // for every other type.
            if (fieldType != FieldType.FieldCompare && fieldType != FieldType.FieldDatabase && fieldType != FieldType.FieldMergeRec &&
                fieldType != FieldType.FieldMergeSeq && fieldType != FieldType.FieldNextIf && fieldType != FieldType.FieldSkipIf &&
                fieldType != FieldType.FieldShape && fieldType != FieldType.FieldStyleRef)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Footnote

        private void SaveNoteReference(Footnote footnote)
        {
            // EnsureParagraph runs before anything is recorded or written.
            footnote.EnsureParagraph();

            bool isEndnote = footnote.FootnoteType == FootnoteType.Endnote;
            if (isEndnote)
            {
                // The note is stored under the current c_ZLY. Dictionary.Add throws if that number
                // is already a key in the same dictionary.
                HasEndnotes = true; c_WLY = true;
                c_CTW.Add(c_ZLY, footnote);
            }
            else
            {
                HasFootnotes = true; c_XLY = true;
                c_BTW.Add(c_ZLY, footnote);
            }

            _writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            SaveRunProperties(footnote.MarkerCharacterFormat);

            string elementName = isEndnote ? "endnoteReference" : "footnoteReference";
            _writer.WriteStartElement(elementName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            // Auto-numbered notes get "0". A custom mark gets "1", and the sym or text written
            // after the reference element supplies the mark.
            string customMarkFollows = footnote.IsAutoNumbered == true ? "0" : "1";
            _writer.WriteAttributeString("customMarkFollows", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", customMarkFollows);

            _writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", c_ZLY.ToString());
            _writer.WriteEndElement();
            // One counter numbers both footnotes and endnotes, so a footnote that gets 3 is
            // followed by an endnote that gets 4.
            c_ZLY++;

            if (!footnote.IsAutoNumbered)
            {
                // A symbol mark wins over CustomMarker. The char is "F0" followed by the code in
                // uppercase hex, so code 42 gives "F02A". A marker that is empty or exactly "("
                // writes no text.
                if (footnote.SymbolCode != 0)
                {
                    _writer.WriteStartElement("sym", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    _writer.WriteAttributeString("char", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "F0" + Convert.ToString(footnote.SymbolCode, 16).ToUpper());
                    _writer.WriteAttributeString("font", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", footnote.SymbolFontName);
                    _writer.WriteEndElement();
                }
                else if (footnote.CustomMarker != string.Empty && footnote.CustomMarker != "(")
                {
                    _writer.WriteElementString("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", footnote.CustomMarker);
                }
            }

            // Closes the run, which holds the run properties, the reference element and any custom
            // mark.
            _writer.WriteEndElement();
        }

        #endregion

        #region Footnote writer methods

        /// <summary>
        /// Writes endnote or footnote files.
        /// </summary>
        /// <param name="isEndnote">True to write the endnotes, false to write the footnotes</param>
        private void SaveNotes(bool isEndnote)
        {
            // From here on, _writer writes into this new stream, so every helper called below
            // writes into the notes part instead of the previous target.
            MemoryStream stream = new MemoryStream();
            string rootName = string.Empty;
            string itemName = string.Empty;

            _writer = c_CMY(stream);

            Dictionary<int, Footnote> notes = null;

            if (isEndnote)
            {
                // The endnote path reads c_VLY and the footnote path reads c_ULY. When the chosen
                // dictionary is null, no separators or notes are written.
                if (c_VLY != null)
                    notes = c_VLY;
            }
            else if (c_ULY != null)
                notes = c_ULY;


            if (notes != null)
            {
                if (isEndnote)
                {
                    rootName = "endnotes";
                    itemName = "endnote";
                }
                else
                {
                    rootName = "footnotes";
                    itemName = "footnote";
                }
                // SaveNoteSeparators opens the root element and writes the separators before any
                // note content.
                SaveNoteSeparators(rootName, itemName);
                // Captured note XML is copied only when the document holds any note nodes or any
                // captured note streams of either kind.
                if ((_document.FootnoteNodes.Count > 0 || _document.EndnoteNodes.Count > 0
                || _document.c_M1X.Count > 0 || _document.c_L1X.Count > 0 ))
                    CopyCapturedNotes(isEndnote);

                // Each note is written with its dictionary key as its id, in the dictionary's
                // enumeration order.
                foreach (int id in notes.Keys)
                    SaveNote(notes[id], isEndnote, id);
            }

            // Closes the root element opened by SaveNoteSeparators. When notes is null no root is opened, so
            // this call runs with no open element.
            _writer.WriteEndElement();
            _writer.Flush();

            // The stream is added as word\endnotes.xml or word\footnotes.xml, depending on
            // isEndnote.
            if (isEndnote)
                _package.AddEntry(@"word\endnotes.xml", stream, false, FileAttributes.Archive);
            else
                _package.AddEntry(@"word\footnotes.xml", stream, false, FileAttributes.Archive);
        }

        private void CopyCapturedNotes(bool isEndnote)
        {
            int index, count;

            if (isEndnote)
            {
                // Pairs each captured stream with the id at the same index in c_BLY for endnotes
                // or c_CLY for footnotes. Streams beyond the length of the id list are skipped, so
                // 3 streams and 2 ids copy only the first two.
                for (index = 0, count = _document.c_L1X.Count; index < count; index++)
                {
                    if (index < c_BLY.Count)
                        CopyNotePart(_document.c_L1X[index], c_BLY[index].ToString());
                }
            }
            else
            {
                int footnoteIndex, footnoteCount;

                for (footnoteIndex = 0, footnoteCount = _document.c_M1X.Count; footnoteIndex < footnoteCount; footnoteIndex++)
                {
                    if (footnoteIndex < c_CLY.Count)
                        CopyNotePart(_document.c_M1X[footnoteIndex], c_CLY[footnoteIndex].ToString());
                }
            }
        }

        private void CopyNotePart(Stream source, string id)
        {
            // The stream is rewound first, so the same captured stream can be copied again from
            // its start.
            source.Position = 0;
            XmlReader reader = c_FXA.c_OTX(source);

            // The do-while handles the reader's current node before calling Read. Node types not
            // listed below, such as comments, CDATA, significant whitespace and processing
            // instructions, are dropped.
            do
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        _writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);

                        // Attributes are copied for every element. The id is replaced only on
                        // footnote and endnote elements.
                        bool isNote = reader.LocalName == "footnote" || reader.LocalName == "endnote";
                        if (reader.HasAttributes)
                        {
                            for (int attributeIndex = 0; attributeIndex < reader.AttributeCount; attributeIndex++)
                            {
                                reader.MoveToAttribute(attributeIndex);
                                switch (reader.LocalName)
                                {
                                    //Id should be rearranged after sorting comments by comment order.
                                    case "id":
                                        if (!isNote)
                                            _writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                                        else if (reader.Value != null && reader.Value.Length > 0)
                                            _writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, id);
                                        break;
                                    default:
                                        _writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                                        break;
                                }
                            }
                            // MoveToElement returns the reader from its last attribute to the
                            // element, so the IsEmptyElement check that follows applies to the
                            // element.
                            reader.MoveToElement();
                        }

                        // An empty element is closed at once. Every other element is closed when
                        // its EndElement node arrives, which keeps the writer's nesting in step
                        // with the reader.
                        if (reader.IsEmptyElement)
                            _writer.WriteEndElement();
                        break;
                    case XmlNodeType.Text:
                        _writer.WriteString(reader.Value);
                        break;
                    case XmlNodeType.EndElement:
                        _writer.WriteEndElement();
                        break;
                    case XmlNodeType.Whitespace:
                        _writer.WriteWhitespace(reader.Value);
                        break;
                    case XmlNodeType.Attribute:
                        break;
                    default:
                        break;
                }

            } while (reader.Read());
        }

        #endregion
    }
}
