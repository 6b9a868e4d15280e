/*
 * Writes list numbering details and document fields as WordprocessingML through the XML writer
 * c_VGR, putting elements into whatever element the caller has open. The numbering part turns list
 * levels into numFmt, lvlText and suff elements and assigns numbering ids, using a running id
 * counter c_QMY and a per-style map c_QOY from allocated ids to list names. The field part sends
 * each WordField, by type, to complex-field runs, fldSimple elements, hyperlinks or VML pictures.
 * It records hyperlink targets in relationship dictionaries chosen by the owning part. Sibling
 * walks and the stacks c_DPY, c_LLY and c_MSX decide which later field marks are written or
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Globalization;

namespace ComponentPro.Word
{
    internal partial class DocxPartWriter
    {
        /// <summary>
        /// Maps the level's PatternType to a numFmt value, one branch per listed type. Any pattern
        /// not listed is written as "none", so the level shows no number.
        /// </summary>
        void WriteNumberFormat(ListLevel level)
        {
            string format = string.Empty;
            if (level.PatternType == ListNumberType.Arabic)
                format = "decimal";
            else if (level.PatternType == ListNumberType.UppercaseRoman)
                format = "upperRoman";
            else if (level.PatternType == ListNumberType.LowercaseRoman)
                format = "lowerRoman";
            else if (level.PatternType == ListNumberType.UppercaseLetter)
                format = "upperLetter";
            else if (level.PatternType == ListNumberType.LowercaseLetter)
                format = "lowerLetter";
            else if (level.PatternType == ListNumberType.Ordinal)
                format = "ordinal";
            else if (level.PatternType == ListNumberType.OrdinalText)
                format = "ordinalText";
            else if (level.PatternType == ListNumberType.LeadingZero)
                format = "decimalZero";
            else if (level.PatternType == ListNumberType.Bullet)
                format = "bullet";
            else
                format = "none";

            // The val attribute uses the main namespace, so the writer gives it the same prefix as
            // the element.
            this.c_VGR.WriteStartElement("numFmt", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", format);
            this.c_VGR.WriteEndElement();
        }

        void WriteLevelText(ListLevel level, int levelNumber)
        {
            #region lvlText
            this.c_VGR.WriteStartElement("lvlText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (level.PatternType == ListNumberType.Bullet)
                this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", level.BulletCharacter);
            else
            {
                string text = string.Empty;
                if (level.NumberPrefix != null && level.NumberPrefix.Length > 0)
                    text = this.c_NAZ(level.NumberPrefix);

                // When c_OAZ is set or NumberSufix is null, this level's own %n token is left out.
                // val then holds only the converted prefix, or "" when there is no prefix.
                if (!level.c_OAZ && level.NumberSufix != null)
                {
                    char placeholder = this.c_QAZ(level.c_ZAY);
                    // This assignment changes the level's stored NumberSufix, so the placeholder
                    // character is gone for any later reader of the level, not just for this
                    // output.
                    level.NumberSufix = level.NumberSufix.Replace(placeholder.ToString(), string.Empty);
                    // Leading and trailing '\0' characters are trimmed from the suffix after the
                    // placeholder is removed. For level 1 the placeholder already is '\0', so both
                    // steps drop it.
                    text += "%" + levelNumber.ToString() + level.NumberSufix.Trim(new char[] { '\0' });
                }
                this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", text);
            }
            this.c_VGR.WriteEndElement();
            #endregion
        }
        #region string operation methods

        char c_QAZ(int levelIndex)
        {
            switch (levelIndex)
            {
                case 1: return '\0';
                case 2: return '\u0001';
                case 3: return '\u0002';
                case 4: return '\u0003';
                case 5: return '\u0004';
                case 6: return '\u0005';
                case 7: return '\u0006';
                case 8: return '\u0007';
                default: return '\u0008';
            }
        }

        string c_NAZ(string text)
        {
            text = text.Replace("\0", "%1");
            text = text.Replace("\u0001", "%2");
            text = text.Replace("\u0002", "%3");
            text = text.Replace("\u0003", "%4");
            text = text.Replace("\u0004", "%5");
            text = text.Replace("\u0005", "%6");
            text = text.Replace("\u0006", "%7");
            text = text.Replace("\u0007", "%8");
            text = text.Replace("\u0008", "%9");
            return text;
        }
        #endregion

        /// <summary>
        /// Writes the suff element that says what follows the number. Space and Tab map to "space"
        /// and "tab", and every other FollowCharacter value maps to "nothing".
        /// </summary>
        void WriteLevelSuffix(ListLevel level)
        {
            string suffix = string.Empty;
            if (level.FollowCharacter == FollowCharacterType.Space)
                suffix = "space";
            else if (level.FollowCharacter == FollowCharacterType.Tab)
                suffix = "tab";
            else
                suffix = "nothing";

            this.c_VGR.WriteStartElement("suff", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", suffix);
            this.c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Takes the next numbering id from the counter c_QMY and records it under styleIndex in
        /// c_QOY together with the list name. It then advances the counter, so each call returns a
        /// fresh id. The inner dictionary for a style index is created on first use.
        /// </summary>
        int c_DGZ(int styleIndex, string listName)
        {
            if (!this.c_QOY.ContainsKey(styleIndex))
                this.c_QOY.Add(styleIndex, new Dictionary<int, string>());
            this.c_QOY[styleIndex].Add(this.c_QMY, listName);
            int id = this.c_QMY;
            this.c_QMY++;
            return id;
        }

        /// <summary>
        /// Works out the numbering id for a list format. When c_U9X is null, the id is the style's
        /// position in Document.ListStyles plus one, so ids 1 to Count belong to list styles. Lists
        /// with a c_U9X name get ids from c_QMY, which starts at Count + 1, and the same name under
        /// the same style index reuses its id. Example: with three list styles, the first named
        /// list gets 4, a second name 5, and the first name again 4.
        /// </summary>
        int c_FBZ(ListFormat listFormat)
        {
            int index = 0;
            // The style position is searched only when the list name is empty or the current list
            // style has a name; otherwise index stays 0. A style name that is not found leaves
            // index equal to the number of list styles.
            if (listFormat.c_U9X == string.Empty || listFormat.CurrentListStyle.Name != string.Empty)
            {
                foreach (ListStyle style in listFormat.Document.ListStyles)
                {
                    if (style.Name == listFormat.CustomStyleName)
                        break;
                    index++;
                }
            }
            if (listFormat.c_U9X != null)
            {
                // c_QMY is set lazily on the first named list, so allocated ids start past the
                // range used by style-based ids; once it is non-zero it is left alone here.
                if (this.c_QMY == 0)
                    this.c_QMY = listFormat.Document.ListStyles.Count + 1;
                if (!this.c_QOY.ContainsKey(index))
                    index = this.c_DGZ(index, listFormat.c_U9X);
                else
                {
                    Dictionary<int, string> ids = this.c_QOY[index];
                    bool found = false;
                    // Searches the ids already allocated for this style index for one whose
                    // recorded list name matches. The first match is reused and the loop stops.
                    foreach (int key in ids.Keys)
                    {
                        if (ids[key] == listFormat.c_U9X)
                        {
                            index = key;
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        index = this.c_DGZ(index, listFormat.c_U9X);
                }
            }
            else
                index++;
            return index;
        }

        /// <summary>
        /// Writes numPr for a paragraph, ilvl first and then numId, the order of the
        /// WordprocessingML schema sequence. Passing -1 for either value leaves that child out, and
        /// -1 for both writes an empty numPr. Values use the explicit "w" prefix.
        /// </summary>
        void c_O8W(int numberId, int levelIndex)
        {
            this.c_VGR.WriteStartElement("numPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (levelIndex != -1)
            {
                this.c_VGR.WriteStartElement("ilvl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                this.c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", levelIndex.ToString());
                this.c_VGR.WriteEndElement();
            }
            if (numberId != -1)
            {
                this.c_VGR.WriteStartElement("numId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                this.c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", numberId.ToString());
                this.c_VGR.WriteEndElement();
            }
            this.c_VGR.WriteEndElement();
        }

        #region fields
        /// <summary>
        /// Writes one field. Types that c_DZY rejects are not written; they are pushed onto the
        /// c_DPY stack instead. Hyperlink, next, file name, address block, advance and
        /// include-picture fields go to their own writers. Every other type gets a begin run and an
        /// instruction run here; its separator and end marks are written elsewhere as field marks.
        /// </summary>
        void c_UB0(WordField field)
        {
            if (this.c_DZY(field.FieldType))
            {
                if (field.FieldType == FieldType.FieldHyperlink)
                {
                    // hyperlinkWritten is set even when WriteHyperlinkField then writes nothing
                    // because c_J0Y finds a Picture.
                    hyperlinkWritten = true;
                    this.WriteHyperlinkField(field);
                    return;
                }
                if (field.FieldType == FieldType.FieldNext) { this.c_MH0(field); return; }
                if (field.FieldType == FieldType.FieldFileName) { this.WriteSimpleField(field); return; }
                if (field.FieldType == FieldType.FieldAddressBlock || field.FieldType == FieldType.FieldAdvance)
                {
                    this.c_NH0(field);
                    return;
                }
                if (field.FieldType == FieldType.FieldIncludePicture)
                {
                    WriteIncludePictureField(field);
                    return;
                }
                this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // Each of the two runs carries the field's character formatting through c_MB0.
                this.c_MB0(field.CharacterFormat);
                this.c_VGR.WriteStartElement("fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                this.c_NC0("begin");
                this.c_VGR.WriteEndElement();
                this.c_VGR.WriteEndElement();
                this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                this.c_MB0(field.CharacterFormat);
                // A field flagged c_O3W gets delInstrText instead of instrText, unless c_P3W is
                // also set, which is checked first.
                if (field.CharacterFormat.c_P3W)
                    this.c_VGR.WriteStartElement("instrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                else if (field.CharacterFormat.c_O3W)
                    this.c_VGR.WriteStartElement("delInstrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                else
                    this.c_VGR.WriteStartElement("instrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // xml:space="preserve" keeps the leading and trailing spaces of the instruction.
                // It is left off for index entry, index, unknown, page, page reference and macro
                // button fields.
                if (field.FieldType != FieldType.FieldIndexEntry && field.FieldType != FieldType.FieldIndex &&
                    field.FieldType != FieldType.FieldUnknown && field.FieldType != FieldType.FieldPage &&
                    field.FieldType != FieldType.FieldPageRef && field.FieldType != FieldType.FieldMacroButton)
                    this.c_VGR.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                // A non-empty FormattedResult, after c_JXW, is written as the whole instruction.
                // Only when it is empty is the instruction rebuilt from field code, text format,
                // value and pattern.
                if (!string.IsNullOrEmpty(field.FormattedResult))
                    this.c_VGR.WriteString(this.c_JXW(field.FormattedResult));
                else
                {
                    #region non field code format
                    string fieldCode = this.c_MC0(field.FieldType);
                    this.c_VGR.WriteString(fieldCode);
                    string textFormat = this.c_LC0(field.TextFormat);
                    this.c_VGR.WriteString(textFormat);
                    // A value of a single space is replaced by just the quote string; a value with
                    // spaces is wrapped in quotes unless it starts with "_", already contains a
                    // quote, or is a formula or expression. c_P2W is FieldValue's own member, so
                    // the quoted value is what gets written next (and stays on the field).
                    if (field.FieldValue == " ")
                        field.c_P2W = this.quote;
                    else if (field.FieldValue != string.Empty && field.FieldValue.Contains(" ") && field.FieldValue.Length > 1 && !field.FieldValue.StartsWith("_") &&
                        !field.FieldValue.Contains(this.quote) &&
                        field.FieldType != FieldType.FieldFormula && field.FieldType != FieldType.FieldExpression)
                        field.c_P2W = this.quote + field.FieldValue + this.quote;
                    // c_PH0 skips null or empty parts, so a field with no value or pattern
                    // contributes only its code and text format.
                    this.c_PH0(field.FieldValue);
                    this.c_PH0(field.FieldPattern);
                    #endregion
                }
                this.c_VGR.WriteEndElement();
                this.c_VGR.WriteEndElement();
            }
            else
                c_DPY.Push(field);
        }

        /// <summary>
        /// Writes an include-picture field as an inline VML picture instead of a complex field. The
        /// path is the text between the first two double quotes of the trimmed FormattedResult:
        /// 'INCLUDEPICTURE "img.png"' splits into "INCLUDEPICTURE ", "img.png" and "". An empty
        /// path, or an image c_L7X cannot supply, ends the method with nothing written and the
        /// following items left unflagged.
        /// </summary>
        void WriteIncludePictureField(WordField field)
        {
            string source = field.FormattedResult;
            source = source.Trim();
            string[] tokens = source.Split(new char[] { '"' });
            string path = tokens[1];
            if (string.IsNullOrEmpty(path))
                return;
            Image image = this.c_L7X(path);
            if (image == null)
                return;
            Picture picture = new Picture(field.Document);
            picture.LoadImage(image);
            // The picture is attached to the field's owner before c_SZY is asked for its
            // relationship id.
            picture.c_DNW(field.Owner);
            string relationId = this.c_SZY(picture);
            string href = this.c_UZY(path, field);
            // Width and height go into a style string in points. Commas are turned into points, so
            // a culture that formats 12.5 as "12,5" still yields "width:12.5pt".
            string style = "width:" + picture.Width.ToString() + "pt;height:" + picture.Height.ToString() + "pt";
            style = style.Replace(",", ".");
            this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteStartElement("pict", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteStartElement("shape", "urn:schemas-microsoft-com:vml");
            c_VGR.WriteAttributeString("style", style);
            c_VGR.WriteStartElement("imagedata", "urn:schemas-microsoft-com:vml");
            // imagedata carries both the relationship id and the href from c_UZY, each in the
            // relationships namespace.
            c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", relationId);
            c_VGR.WriteAttributeString("href", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", href);
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
            // Once the picture is written, the separator, picture and end that follow the field
            // are flagged as processed, so c_XB0 skips those marks.
            c_WZY(field);
        }

        
        /// <summary>
        /// Flags the three items after an include-picture field only when they are exactly a
        /// FieldSeparator mark, a Picture and a FieldEnd mark, in that order. Any other arrangement
        /// leaves every item unflagged, even when the first one or two match.
        /// </summary>
        void c_WZY(WordField field)
        {
            ParagraphItem separator = c_YZY(field);
            ParagraphItem end = null;
            if (separator != null && separator is FieldMark && (separator as FieldMark).Type == FieldMarkType.FieldSeparator)
            {
                ParagraphItem picture = c_YZY(separator);
                if (picture != null && picture is Picture)
                {
                    end = c_YZY(picture);
                    if (end != null && end is FieldMark && (end as FieldMark).Type == FieldMarkType.FieldEnd)
                    {
                        separator.IsProcessed = true;
                        picture.IsProcessed = true;
                        end.IsProcessed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the item that follows in reading order. A direct sibling wins, and a sibling
        /// that is not a ParagraphItem gives null. Otherwise the owner body's items are scanned
        /// from the position c_WMW gives, skipping empty paragraphs and returning the first item of
        /// the first non-empty one. A non-paragraph body item, or the end of the body, gives null.
        /// </summary>
        ParagraphItem c_YZY(ParagraphItem item)
        {
            if (item.NextSibling != null)
                return item.NextSibling as ParagraphItem;
            else
            {
                Paragraph paragraph = item.OwnerParagraph;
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
        }

        /// <summary>
        /// Writes the begin run and the instruction run of an address block field; every other type
        /// is written as advance. No character formatting is applied. The instruction is the padded
        /// field name, the value and the switches in c_QFX, then a trailing space written as
        /// whitespace.
        /// </summary>
        void c_NH0(WordField field)
        {
            string fieldName = field.FieldType == FieldType.FieldAddressBlock ? " ADDRESSBLOCK " : " ADVANCE ";
            this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteStartElement("fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteAttributeString("fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "begin");
            this.c_VGR.WriteEndElement();
            this.c_VGR.WriteEndElement();
            this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteStartElement("instrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
            this.c_VGR.WriteString(fieldName + field.FieldValue + field.c_QFX);
            this.c_VGR.WriteWhitespace(" ");
            this.c_VGR.WriteEndElement();
            this.c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Writes the field as a single fldSimple whose instr is FormattedResult. The result shown
        /// comes from the item two siblings after the field, which is expected to be a TextRange;
        /// its formatting and text fill the one run inside the element.
        /// </summary>
        void WriteSimpleField(WordField field)
        {
            this.c_VGR.WriteStartElement("fldSimple", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteAttributeString("instr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", field.FormattedResult);
            this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            TextRange textRange = field.NextSibling.NextSibling as TextRange;
            this.c_MB0(textRange.CharacterFormat);
            this.c_QH0(textRange);
            this.c_VGR.WriteEndElement();
            this.c_VGR.WriteEndElement();
        }

        void c_PH0(string value)
        {
            if (value == null || value == string.Empty) return;
            value = value.Replace(this.backslash + "v", string.Empty);
            int index = value.IndexOf('\u0001');
            if (index == -1)
                this.c_VGR.WriteString(value);
            else
                this.c_VGR.WriteString(value.Substring(0, index));
        }

        /// <summary>
        /// Wraps the field's content in a hyperlink element, but only when c_J0Y passes, so a field
        /// whose item two siblings on is a Picture writes nothing here. The attributes from c_WC0
        /// and the history attribute must come before c_PC0 adds child content, because an XML
        /// writer cannot add attributes once an element's content has started.
        /// </summary>
        void WriteHyperlinkField(WordField field)
        {
            if (this.c_J0Y(field) == false) return;
            this.c_VGR.WriteStartElement("hyperlink", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_WC0(field);
            this.c_VGR.WriteAttributeString("history", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
            this.c_PC0(field.NextSibling as ParagraphItem);
            this.c_VGR.WriteEndElement();
        }

        void c_WC0(WordField field)
        {
            string relationId = this.NextRelationshipId();
            string target = field.FieldValue.Replace(this.quote, string.Empty);
            Node owner = field.OwnerParagraph.OwnerBody.Owner;
            target = target.Replace(" ", "%20");
            // The _Toc test runs on the target after quote removal and %20 substitution, while the
            // anchor attribute later uses FieldValue with only the quotes removed.
            bool isTocAnchor = target.StartsWith("_Toc");
            if (target.IndexOf("http") == -1 && target.IndexOf("www") == -1 && target.IndexOf("mailto") == -1 &&
                target.IndexOf("javascript") == -1 && target.IndexOf("ftp:") == -1)
            {
                target = target.Replace(this.backslash + this.backslash, "/");
                // The Length check guards Substring(0, 3), which needs at least three characters.
                if (target.Length > 2 && target.Substring(0, 3) == "../")
                    target = target.Remove(0, 3);
                else if (field.c_CMV || field.c_QFX.IndexOf(this.backslash + this.backslash + "l") != -1)
                    target = target.Insert(0, "#");
                else
                {
                    if (!target.StartsWith("file:///"))
                        target = "file:///" + target;
                }

            }
            // Links inside a header or footer, or written while c_WNY is set, go into c_JOY under
            // the key of the matching header/footer part. The scan does not stop at a match, so
            // the last matching key wins; when nothing matches, the empty string is the key.
            // Targets starting with _Toc are recorded here too, although they are written as
            // anchors.
            if (c_CYY(field.OwnerParagraph) is HeaderFooter || c_WNY)
            {
                string headerFooterKey = string.Empty;
                foreach (ComponentPro.Word.HeaderFooterType type in headerFooterParts.Keys)
                {
                    Dictionary<string, ComponentPro.Word.HeaderFooter> headerFooters = headerFooterParts[type];
                    foreach (string key in headerFooters.Keys)
                    {
                        if (headerFooters[key] == c_CYY(field.OwnerParagraph) as HeaderFooter ||
                            (headerFooters[key].c_RJA == this.c_VNY && this.c_WNY == true))
                            headerFooterKey = key;
                    }
                }
                // The existence check and the lookup both use c_JOY, the dictionary the links
                // are added to.
                if (this.c_JOY.ContainsKey(headerFooterKey))
                {
                    Dictionary<string, string> links = this.c_JOY[headerFooterKey];
                    links.Add(relationId, target);
                }
                else
                {
                    Dictionary<string, string> links = new Dictionary<string, string>();
                    links.Add(relationId, target);
                    this.c_JOY.Add(headerFooterKey, links);
                }
            }
            else
            {
                // Outside headers and footers, _Toc targets are not recorded. Section, TextBox and
                // TableRow owners share c_FOY; normal footnotes use c_GOY, other footnote types
                // c_HOY, and comments c_EOY. Any other owner type records nothing.
                if (!isTocAnchor)
                {
                    if (owner is Section || owner is TextBox || owner is TableRow)
                        this.c_FOY.Add(relationId, target);
                    else if (owner is Footnote)
                    {
                        if ((owner as Footnote).FootnoteType == FootnoteType.Normal)
                            this.c_GOY.Add(relationId, target);
                        else
                            this.c_HOY.Add(relationId, target);
                    }
                    if (owner is Comment)
                        this.c_EOY.Add(relationId, target);
                }
            }
            // A _Toc target is written as the anchor value; every other target is referenced
            // through the relationship id taken above.
            if (isTocAnchor)
                this.c_VGR.WriteAttributeString("anchor", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", field.FieldValue.Replace(this.quote, string.Empty));
            else
                this.c_VGR.WriteAttributeString("r", "id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", relationId);
        }

        /// <summary>
        /// Writes the begin run and the instruction run of a table of contents, both formatted like
        /// c_K2W. c_J2W is called after the field code is written and before c_QFX is read, so
        /// whatever it sets in c_QFX is included. This instrText has no xml:space attribute, and no
        /// separator, result or end is written here.
        /// </summary>
        void WriteTocFieldStart(TableOfContent toc)
        {
            c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_MB0(toc.c_K2W.CharacterFormat);
            c_VGR.WriteStartElement("fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "begin");
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();

            c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_MB0(toc.c_K2W.CharacterFormat);
            c_VGR.WriteStartElement("instrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteString(this.c_MC0(FieldType.FieldTOC));
            toc.c_J2W();
            c_VGR.WriteString(" " + toc.c_QFX);
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Writes a merge field. When c_EWW is set and Text is not null, only the merged value is
        /// written, as a plain run through c_RH0. Otherwise a fldSimple is built whose instr holds
        /// the field name with optional prefix, text-before, text-after, date-format and
        /// text-format switches, plus c_QFX. Example: Prefix "Title" and FieldName "City" with no
        /// other options give " MERGEFIELD Title:City" followed by c_QFX.
        /// </summary>
        void WriteSimpleMergeField(MergeField mergeField)
        {
            if (mergeField.c_EWW == true && mergeField.Text != null)
            {
                this.c_RH0(mergeField);
                return;
            }
            this.c_VGR.WriteStartElement("fldSimple", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            StringBuilder instruction = new StringBuilder();
            instruction.Append(" MERGEFIELD ");
            if (mergeField.Prefix != string.Empty)
            {
                instruction.AppendFormat(mergeField.Prefix);
                instruction.Append(":");
            }
            instruction.Append(mergeField.FieldName);
            if (mergeField.TextBefore != string.Empty)
            {
                instruction.Append(" " + this.backslash + "b ");
                instruction.Append(mergeField.TextBefore);
            }
            if (mergeField.TextAfter != string.Empty)
            {
                instruction.Append(" " + this.backslash + "f ");
                instruction.Append(mergeField.TextAfter);
            }
            if (!string.IsNullOrEmpty(mergeField.DateFormat))
            {
                instruction.Append(" " + this.backslash + "@ ");
                // The date format is wrapped in this.quote on both sides.
                instruction.Append(this.quote + mergeField.DateFormat + this.quote);
            }
            if (mergeField.TextFormat != TextFormat.None)
            {
                instruction.Append(" " + this.backslash + "* ");
                instruction.Append(this.c_B1X(mergeField.TextFormat));
            }
            instruction.Append(mergeField.c_QFX);
            this.c_VGR.WriteAttributeString("instr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", instruction.ToString());
            // Existing text items become the fldSimple's runs. When there are none, one run shows
            // Text, or «FieldName» when Text is empty, and that placeholder is stored back into
            // mergeField.Text.
            if (mergeField.TextItems.Count > 0)
            {
                for (int i = 0, count = mergeField.TextItems.Count; i < count; i++)
                    this.WritePlainRun(mergeField.TextItems[i]);
            }
            else
            {
                this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                this.c_MB0(mergeField.CharacterFormat);
                this.c_VGR.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                char openQuote = '«';
                char closeQuote = '»';
                mergeField.Text = mergeField.Text == string.Empty ? (openQuote + mergeField.FieldName + closeQuote) : mergeField.Text;
                this.c_VGR.WriteString(mergeField.Text);
                this.c_VGR.WriteEndElement();
                this.c_VGR.WriteEndElement();
            }
            this.c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Maps a TextFormat to the word used after the text-format switch: Uppercase to "Upper",
        /// Lowercase to "Lower", Titlecase to "Caps" and FirstCapital to "FirstCap". Any other
        /// value returns an empty string.
        /// </summary>
        string c_B1X(TextFormat format)
        {
            string result = "";
            switch (format)
            {
                case TextFormat.Uppercase:
                    result = "Upper";
                    break;
                case TextFormat.Lowercase:
                    result = "Lower";
                    break;
                case TextFormat.Titlecase:
                    result = "Caps";
                    break;
                case TextFormat.FirstCapital:
                    result = "FirstCap";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Writes the merged value as one run: TextBefore and TextAfter as text elements around the
        /// value that c_QH0 writes. Empty or null Text writes nothing at all. A number format is
        /// tried before a date format. Parse or format failures are swallowed and leave Text
        /// unchanged, while a successful conversion is stored back in mergeField.Text.
        /// </summary>
        void c_RH0(MergeField mergeField)
        {
            if (string.IsNullOrEmpty(mergeField.Text))
                return;
            this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_MB0(mergeField.CharacterFormat);
            if (!string.IsNullOrEmpty(mergeField.TextBefore))
                WriteTextRun(mergeField.TextBefore);
            try
            {
                if (mergeField.NumberFormat != string.Empty)
                {
                    // Commas are turned into points before invariant parsing, so "1,5" parses as
                    // 1.5; a value with thousands separators and a point such as "1,234.5" then
                    // fails to parse, while one with no point such as "1,000" reads as 1000.
                    string numberText = mergeField.Text;
                    if (numberText.IndexOf('.') >= 0 || !System.Text.RegularExpressions.Regex.IsMatch(numberText, @"^[-+]?\d{1,3}(,\d{3})+$"))
                        numberText = numberText.Replace(",", ".");
                    double number = double.Parse(numberText, System.Globalization.CultureInfo.InvariantCulture);
                    // The "%" format specifier multiplies by 100 when applied, so the value is
                    // divided first: Text "45" with NumberFormat "0%" gives 0.45 and then "45%".
                    if (mergeField.NumberFormat.Contains("%"))
                        number = number / 100d;
                    string formattedNumber = number.ToString(mergeField.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                    mergeField.Text = formattedNumber;
                }
                else if (mergeField.DateFormat != string.Empty)
                {
                    // The date is parsed and formatted with the current culture, so the same Text
                    // can read differently under different culture settings.
                    DateTime date = DateTime.Parse(mergeField.Text);
                    string formattedDate = date.ToString(mergeField.DateFormat, DateTimeFormatInfo.CurrentInfo);
                    mergeField.Text = formattedDate;
                }
            }
            catch { }
            this.c_QH0(mergeField);
            if (!string.IsNullOrEmpty(mergeField.TextAfter))
                WriteTextRun(mergeField.TextAfter);
            this.c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Writes a text element with xml:space="preserve", so the leading and trailing spaces of
        /// the before and after text are kept.
        /// </summary>
        void WriteTextRun(string text)
        {
            this.c_VGR.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
            this.c_VGR.WriteString(text);
            this.c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Writes a complete next field by itself: begin, the instruction " NEXT " plus value and
        /// switches, separate, a result run with field.Text, and end. None of the five runs gets
        /// character formatting.
        /// </summary>
        void c_MH0(WordField field)
        {
            this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteStartElement("fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteAttributeString("fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "begin");
            this.c_VGR.WriteEndElement();
            this.c_VGR.WriteEndElement();
            this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteStartElement("instrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
            this.c_VGR.WriteString(" NEXT " + field.FieldValue + field.c_QFX);
            this.c_VGR.WriteEndElement();
            this.c_VGR.WriteEndElement();
            this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteStartElement("fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteAttributeString("fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "separate");
            this.c_VGR.WriteEndElement();
            this.c_VGR.WriteEndElement();
            this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
            this.c_VGR.WriteString(field.Text);
            this.c_VGR.WriteEndElement();
            this.c_VGR.WriteEndElement();
            this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteStartElement("fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteAttributeString("fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "end");
            this.c_VGR.WriteEndElement();
            this.c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Finds the field whose start encloses item by walking back through previous siblings.
        /// Each FieldEnd raises a depth count, and each field or TOC start met at depth above zero
        /// lowers it, since that field is already closed. The first start met at depth zero is the
        /// answer, and a TOC answers with its c_K2W. Example: for siblings F1, F2, End, X, the walk
        /// from X sees End (depth 1), F2 (back to 0), then returns F1.
        /// </summary>
        ParagraphItem c_D5Y(ParagraphItem item)
        {
            int depth = 0;
            for (INode node = item.PreviousSibling; node != null; node = node.PreviousSibling)
            {
                WordField field = node as WordField;
                TableOfContent toc = node as TableOfContent;
                FieldMark mark = node as FieldMark;
                if (field != null || toc != null)
                {
                    if (depth == 0)
                        return toc != null ? toc.c_K2W : field;
                    depth--;
                }
                if (mark != null && mark.Type == FieldMarkType.FieldEnd)
                    depth++;
            }
            return null;
        }

        /// <summary>
        /// True when any enclosing field, checked outward one level at a time, is a hyperlink. The
        /// walk stops with false when no enclosing start is found or when that start is not a
        /// WordField.
        /// </summary>
        bool c_F5Y(ParagraphItem item)
        {
            WordField field = c_D5Y(item) as WordField;
            if (field != null)
            {
                if (field.FieldType == FieldType.FieldHyperlink)
                    return true;
                return this.c_F5Y(field);
            }
            return false;
        }
        /// <summary>
        /// Returns false for FieldCompare, FieldDatabase, FieldMergeRec, FieldMergeSeq,
        /// FieldNextIf, FieldSkipIf, FieldShape and FieldStyleRef, and true for every other type;
        /// c_UB0 pushes the false ones onto c_DPY.
        /// </summary>
        bool c_DZY(FieldType fieldType)
        {
            if (fieldType != FieldType.FieldCompare && fieldType != FieldType.FieldDatabase && fieldType != FieldType.FieldMergeRec && fieldType != FieldType.FieldMergeSeq &&
                fieldType != FieldType.FieldNextIf && fieldType != FieldType.FieldSkipIf && fieldType != FieldType.FieldShape && fieldType != FieldType.FieldStyleRef)
                return true;
            return false;
        }

        //Find next Field's item is Picture
        bool c_J0Y(WordField field)
        {
            // A non-hyperlink field returns false. For a hyperlink, the item two siblings after
            // the field is checked: a Picture there returns false, and anything else, including
            // running out of siblings, returns true.
            if (field.FieldType != FieldType.FieldHyperlink) return false;
            INode node = field;
            for (int i = 0; i < 2; i++)
            {
                node = node.NextSibling;
                if (node == null) break;
            }
            if (node is Picture)
                return false;
            return true;
        }

        /// <summary>
        /// Decides whether a field mark is written. Processed marks are skipped. While c_XSW is an
        /// include-picture field, no mark is written, and a FieldEnd pops c_MSX. A mark outside any
        /// hyperlink field is written only when c_LLY is null or empty. In every other case the
        /// mark is dropped, and a FieldEnd pops c_LLY when it has entries.
        /// </summary>
        void c_XB0(FieldMark mark)
        {
            if (mark.IsProcessed)
                return;
            if (c_XSW != null && c_XSW.FieldType == FieldType.FieldIncludePicture)
            {
                if (mark.Type == FieldMarkType.FieldEnd)
                    c_MSX.Pop();
                return;
            }
            if (!this.c_F5Y(mark))
            {
                if (c_LLY == null || c_LLY.Count == 0)
                {
                    this.WriteFieldMark(mark);
                    return;
                }
            }
            if (mark.Type == FieldMarkType.FieldEnd && c_LLY != null && c_LLY.Count > 0)
                c_LLY.Pop();
        }
        #endregion
    }
}
