using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;
using ComponentPro.Word;

namespace ComponentPro.Word // one class with its part declared in ComponentPro.Word, whose callers name it there
{
internal partial class DocxDocumentReader
    {
        /// <summary>
        /// Any value not listed, including "bullet" and unknown formats, is treated as a bullet
        /// list.
        /// </summary>
        private ListNumberType ParseNumberFormat(string value)
        {
            switch (value)
            {
                case "none":
                    return ListNumberType.None;
                case "decimal":
                    return ListNumberType.Arabic;
                case "upperRoman":
                    return ListNumberType.UppercaseRoman;
                case "lowerRoman":
                    return ListNumberType.LowercaseRoman;
                case "upperLetter":
                    return ListNumberType.UppercaseLetter;
                case "lowerLetter":
                    return ListNumberType.LowercaseLetter;
                case "ordinal":
                    return ListNumberType.Ordinal;
                case "ordinalText":
                    return ListNumberType.OrdinalText;
                case "decimalZero":
                    return ListNumberType.LeadingZero;
                default:
                    return ListNumberType.Bullet;
            }
        }

        private void ParseLevelText(ListLevel level, string pattern)
        {
            // For bullet levels the whole pattern is the bullet character, so no placeholder
            // parsing is done.
            if (level.PatternType == ListNumberType.Bullet)
            {
                level.BulletCharacter = pattern;
                return;
            }

            // Level placeholders are 1-based: a level whose c_ZAY is 2 looks for "%3" in the
            // pattern.
            string num = "%" + (level.c_ZAY + 1).ToString();
            // If the level's own placeholder is absent, the prefix and suffix are left unchanged.
            int index = pattern.IndexOf(num);

            if (index != -1)
            {
                level.NumberPrefix = pattern.Substring(0, index);
                // The prefix keeps references to higher levels, which c_CBY turns into control
                // characters: "%1." becomes "\0.".
                level.NumberPrefix = c_CBY(level.NumberPrefix);
                // The suffix starts two characters after the match, which holds only for one-digit
                // placeholders "%1" to "%9".
                int pos = index + 2;
                level.NumberSufix = pattern.Substring(pos, pattern.Length - pos);
            }
        }

        private ListNumberAlignment c_D6Z(string alignment)
        {
            if (alignment == "center")
            {
                return ListNumberAlignment.Center;
            }

            if (alignment == "right")
            {
                return ListNumberAlignment.Right;
            }

            return ListNumberAlignment.Left;
        }

        private FollowCharacterType c_F6Z(string followCharacter)
        {
            if (followCharacter == "tab")
            {
                return FollowCharacterType.Tab;
            }

            if (followCharacter == "space")
            {
                return FollowCharacterType.Space;
            }

            return FollowCharacterType.Nothing;
        }

        private string c_CBY(string text)
        {
            // Null and empty input are returned as they are, so a null prefix stays null.
            if (text == null || text == string.Empty)
            {
                return text;
            }

            string pText = text;
            // Each "%n" becomes the control character with code n-1, so "%1" maps to code 0 and
            // "%9" to code 8.
            pText = pText.Replace("%1", "\0");
            pText = pText.Replace("%2", "\x0001");
            pText = pText.Replace("%3", "\x0002");
            pText = pText.Replace("%4", "\x0003");
            pText = pText.Replace("%5", "\x0004");
            pText = pText.Replace("%6", "\x0005");
            pText = pText.Replace("%7", "\x0006");
            pText = pText.Replace("%8", "\x0007");
            // Only the nine single-digit placeholders are mapped; any other text after "%" passes
            // through unchanged.
            pText = pText.Replace("%9", "\x0008");
            return pText;
        }

        /// <summary>
        /// A list counts as numbered as soon as one level is not a bullet; it is bulleted only when
        /// every level is a bullet.
        /// </summary>
        private void c_OAY(ListStyle listStyle)
        {
            listStyle.ListType = ListType.Bulleted;
            foreach (ListLevel level in listStyle.Levels)
            {
                if (level.PatternType != ListNumberType.Bullet)
                {
                    listStyle.ListType = ListType.Numbered;
                    break;
                }
            }
        }

        /// <summary>
        /// The GUID suffix makes each generated name unique, so two lists of the same kind never
        /// share a style name.
        /// </summary>
        private void c_PAY(ListStyle listStyle)
        {
            if (listStyle.ListType == ListType.Numbered)
            {
                listStyle.Name = "Numbered_" + Guid.NewGuid().ToString();
            }
            else
            {
                listStyle.Name = "Bulleted_" + Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Relationship maps are parsed once for each part name and then served from the c_WSX
        /// cache.
        /// </summary>
        private Dictionary<string, DictionaryEntry> c_ZYX(string partName)
        {
            if (!c_WSX.ContainsKey(partName))
            {
                PackageFolder wordFolder = c_U7Q.c_CTX.FindFolder("word/");
                // Returns null, and caches nothing, when the part has no relationship entry or the
                // entry has no stream, so later calls look again.
                if (!wordFolder.c_WYA.ContainsKey("word/_rels/" + partName) ||
                    wordFolder.c_WYA["word/_rels/" + partName].c_ZCG == null)
                {
                    return null;
                }

                RelationshipPart relsEntry = wordFolder.c_WYA["word/_rels/" + partName];
                // The stream is rewound because it may already have been read.
                relsEntry.c_ZCG.Position = 0;
                XmlTextReader xmlReader = new XmlTextReader(relsEntry.c_ZCG);
                // Clearing the resolver stops external entities and DTDs from being fetched while
                // parsing.
                xmlReader.XmlResolver = null;
                Dictionary<string, DictionaryEntry> relations = new Dictionary<string, DictionaryEntry>();
                c_U8X(xmlReader, relations);
                c_WSX.Add(partName, relations);
                return c_WSX[partName];
            }

            return c_WSX[partName];
        }

        internal void c_SVZ(Stream stream)
        {
            XmlTextReader reader = new XmlTextReader(stream);
            reader.XmlResolver = null;
            c_U8X(reader, c_TSX);
        }

        /// <summary>
        /// Fills the map with relationship id to (Type, Target) pairs and records ids whose
        /// TargetMode is External in c_USX.
        /// </summary>
        private void c_U8X(XmlReader reader, Dictionary<string, DictionaryEntry> relations)
        {
            reader.MoveToContent();
            if (reader.LocalName != "Relationships")
            {
                // Any other root element is skipped whole and nothing is added to the map.
                reader.ReadInnerXml();
                return;
            }
            DictionaryEntry de;
            string id = null;
            string target = null;
            string type = null;
            string targetMode = null;
            do
            {
                reader.Read();
                id = reader.GetAttribute("Id");
                target = reader.GetAttribute("Target");
                type = reader.GetAttribute("Type");
                // Only elements that carry all three of Id, Target and Type are taken; the root
                // and closing tags are skipped this way.
                if (id != null && target != null && type != null)
                {
                    if (target.StartsWith("/"))
                    {
                        // A leading slash marks a package-absolute target; it is removed so the
                        // target matches entry paths such as "word/media/x.png".
                        target = target.Remove(0, 1);
                    }

                    de = new DictionaryEntry(type, target);
                    // Dictionary.Add throws on a duplicate Id inside one relationships part.
                    relations.Add(id, de);
                    targetMode = reader.GetAttribute("TargetMode");
                    bool isExternal = targetMode == "External";
                    // The check keeps a second part that reuses an external id from throwing.
                    if (isExternal && !c_USX.ContainsKey(id))
                    {
                        c_USX.Add(id, isExternal);
                    }
                }
            } while (reader.LocalName != "Relationships" && !reader.EOF);
        }

        private void ReadBackgroundPicture(XmlReader reader, Background background)
        {
            string type = reader.GetAttribute("type");
            string embedId = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            if (type == null || embedId == null)
            {
                return;
            }

            // "tile" maps to Picture and every other value maps to Frame.
            background.Type = type == "tile" ? BackgroundType.Picture : BackgroundType.Frame;
            background.c_T0W = c_F2X(embedId, false, false);
        }

        private void c_Y1Z(XmlReader reader)
        {
            Color cl = ParseColor(reader.GetAttribute("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
            c_U7Q.Background.Color = cl;
            string xml = reader.ReadInnerXml();
            // This is set before the empty check, so a plain colour background also sets it.
            c_VYZ = true;
            // An element with no children has only a colour, so the background type is Color.
            if (xml == string.Empty)
            {
                c_U7Q.Background.Type = BackgroundType.Color;
                return;
            }

            XmlTextReader pictureBgReader = new XmlTextReader(xml, XmlNodeType.Element, null);
            // The first Read places the reader on the outer picture element for its fill colour;
            // the second moves it to the fill child that holds "type".
            pictureBgReader.Read();
            cl = ParseColor(pictureBgReader.GetAttribute("fillcolor"));
            c_U7Q.Background.Color = cl;
            pictureBgReader.Read();
            string bgType = pictureBgReader.GetAttribute("type");

            // Any type starting with "gradient" goes to the gradient reader, whatever follows the
            // prefix.
            if (bgType != null && bgType.StartsWith("gradient"))
            {
                c_K5X(pictureBgReader, c_U7Q.Background);
                return;
            }

            if (bgType == "frame" || bgType == "tile")
            {
                ReadBackgroundPicture(pictureBgReader, c_U7Q.Background);
            }
        }

        /// <summary>
        /// Handles a note reference in body text. A custom mark is read only when customMarkFollows
        /// is set to something other than "0".
        /// </summary>
#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
        private Footnote c_SZX(XmlReader reader)
        {
            string id = reader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            string customMarkFollows = reader.GetAttribute("customMarkFollows", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            bool footnoteMarkFollows = true;
            string name = reader.LocalName;
            bool isFootnote = name.StartsWith("footnote");
            // The footnote-or-endnote flag is stored before the null id check, so it is set even
            // when no note is returned.
            c_VRX = isFootnote;
            if (id == null)
            {
                return null;
            }

            if (customMarkFollows != null)
            {
                // Absent or "0" means an auto-numbered mark; any other value means a custom mark
                // follows.
                footnoteMarkFollows = (customMarkFollows == "0");
            }

            Footnote fnote = c_P1X(isFootnote, id);

            if (!footnoteMarkFollows)
            {
                ReadCustomNoteMark(reader, fnote);
            }

            return fnote;
        }
#endif

        /// <summary>
        /// Linear search by id string; returns null when no note with that id was loaded.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
        private Footnote c_P1X(bool isFootnote, string id)
        {
            Footnote fnote = null;
            int i, count;
            if (isFootnote)
            {
                for (i = 0, count = c_LSX.Count; i < count; i++)
                {
                    if (c_LSX[i].Key.ToString() == id)
                    {
                        fnote = (Footnote)c_LSX[i].Value;
                        break;
                    }
                }
            }
            else
            {
                for (i = 0, count = c_OSX.Count; i < count; i++)
                {
                    if (c_OSX[i].Key.ToString() == id)
                    {
                        fnote = (Footnote)c_OSX[i].Value;
                        break;
                    }
                }
            }

            return fnote;
        }
#endif

        /// <summary>
        /// Reads footnotes.xml or endnotes.xml. Notes with a type go to the document's node lists;
        /// plain notes are parsed and stored by id.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
        private void c_NSX(bool isFootnote)
        {
            string docPath = string.Empty;
            docPath = isFootnote ? "footnotes.xml" : "endnotes.xml";
            PackageFile srcEntry = c_ZUX("word/", docPath);
            if (srcEntry == null)
            {
                return;
            }

            XmlTextReader footnoteReader = new XmlTextReader(srcEntry.c_ZCG);
            footnoteReader.XmlResolver = null;
            footnoteReader.MoveToContent();
            string id = string.Empty;
            string noteType = string.Empty;
            bool parseFootnote = false;
            // parseFootnote skips the next Read because c_H1X has already moved the reader past
            // the note.
            do
            {
                if (!parseFootnote)
                {
                    footnoteReader.Read();
                }

                id = footnoteReader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                noteType = footnoteReader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                if (id != null && id != string.Empty)
                {
                    // Ids "0" and "1" that carry any type are skipped and never stored.
                    if (id == "0" || id == "1")
                    {
                        if (noteType != null)
                        {
                            if (noteType != string.Empty || noteType != "normal")
                            {
                                parseFootnote = false;
                                continue;
                            }
                        }
                    }

                    // A typed note is kept as a raw XML node rather than as a Footnote object.
                    if (noteType != null && noteType != string.Empty)
                    {
                        c_H1X(footnoteReader, isFootnote);
                        parseFootnote = true;
                    }
                    else
                    {
                        Footnote fn = new Footnote(c_U7Q);
                        c_J0Z(footnoteReader, new c_VXA(ReadBody), fn);
                        DictionaryEntry de = new DictionaryEntry(id, fn);
                        if (isFootnote)
                        {
                            c_WRX.Add(de);
                        }
                        else
                        {
                            // Endnotes share the Footnote class and are marked by setting
                            // FootnoteType.
                            fn.FootnoteType = FootnoteType.Endnote;
                            c_XRX.Add(de);
                        }

                        parseFootnote = false;
                    }
                }
                else
                {
                    parseFootnote = false;
                }
            } while (!footnoteReader.EOF);
        }
#endif

#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
        private void c_H1X(XmlReader reader, bool isFootnote)
        {
            XmlNode noteNode = ReadElementNode(reader);
            if (noteNode == null)
            {
                return;
            }

            if (isFootnote)
            {
                c_U7Q.FootnoteNodes.Add(noteNode);
            }
            else
            {
                c_U7Q.EndnoteNodes.Add(noteNode);
            }
        }
#endif

        /// <summary>
        /// Reads child settings until the reader returns to an element with the starting name,
        /// which is taken to be the closing tag.
        /// </summary>
        private void c_MHY(XmlReader reader, bool isFootnote)
        {
            string name = reader.LocalName;
            if (reader.IsEmptyElement) return;
            reader.Read();
            while (reader.LocalName != name)
            {
                switch (reader.LocalName)
                {
                    case "pos":
                        string pos = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        // Only "beneathText" is applied; any other position leaves the current
                        // setting.
                        if (pos != null && (pos == "beneathText"))
                        {
                            c_U7Q.FootnotePosition = FootnotePosition.BeneathText;
                        }

                        break;

                    case "numFmt":
                        c_M6Z(reader, isFootnote);
                        break;

                    case "numRestart":
                        c_L6Z(reader, isFootnote);
                        break;

                    case "numStart":
                        c_N6Z(reader, isFootnote);
                        break;
                }

                reader.Read();
            }
        }

        private void c_N6Z(XmlReader reader, bool isFootnote)
        {
            string numberVal = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (numberVal == null)
            {
                return;
            }

            if (isFootnote)
            {
                // int.Parse throws FormatException on text that is not a number.
                c_U7Q.InitialFootnoteNumber = int.Parse(numberVal);
            }
            else
            {
                c_U7Q.InitialEndnoteNumber = int.Parse(numberVal);
            }
        }

        private void c_M6Z(XmlReader reader, bool isFootnote)
        {
            string type = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (type == null)
            {
                return;
            }

            // Any format value not listed leaves the current number format unchanged.
            switch (type)
            {
                case "decimal":
                    if (isFootnote)
                    {
                        c_U7Q.FootnoteNumberFormat = FootEndNoteNumberingFormat.Arabic;
                    }
                    else
                    {
                        c_U7Q.EndnoteNumberFormat = FootEndNoteNumberingFormat.Arabic;
                    }

                    break;

                case "lowerLetter":
                    if (isFootnote)
                    {
                        c_U7Q.FootnoteNumberFormat =
                            FootEndNoteNumberingFormat.LowerCaseLetter;
                    }
                    else
                    {
                        c_U7Q.EndnoteNumberFormat = FootEndNoteNumberingFormat.LowerCaseLetter;
                    }

                    break;

                case "upperLetter":
                    if (isFootnote)
                    {
                        c_U7Q.FootnoteNumberFormat =
                            FootEndNoteNumberingFormat.UpperCaseLetter;
                    }
                    else
                    {
                        c_U7Q.EndnoteNumberFormat = FootEndNoteNumberingFormat.UpperCaseLetter;
                    }

                    break;

                case "lowerRoman":
                    if (isFootnote)
                    {
                        c_U7Q.FootnoteNumberFormat =
                            FootEndNoteNumberingFormat.LowerCaseRoman;
                    }
                    else
                    {
                        c_U7Q.EndnoteNumberFormat = FootEndNoteNumberingFormat.LowerCaseRoman;
                    }

                    break;

                case "upperRoman":
                    if (isFootnote)
                    {
                        c_U7Q.FootnoteNumberFormat =
                            FootEndNoteNumberingFormat.UpperCaseRoman;
                    }
                    else
                    {
                        c_U7Q.EndnoteNumberFormat = FootEndNoteNumberingFormat.UpperCaseRoman;
                    }

                    break;
            }
        }

        private void c_L6Z(XmlReader reader, bool isFootnote)
        {
            string restartVal = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (restartVal == null)
            {
                return;
            }

            // "eachPage" always sets the footnote rule, even while reading endnote settings.
            if (restartVal == "eachPage")
            {
                c_U7Q.RestartIndexForFootnotes = FootnoteNumberingRule.RestartPage;
            }
            else if (restartVal == "eachSect")
            {
                if (isFootnote)
                {
                    c_U7Q.RestartIndexForFootnotes = FootnoteNumberingRule.RestartSection;
                }
                else
                {
                    c_U7Q.RestartIndexForEndnote = EndnoteNumberingRule.RestartSection;
                }
            }
        }

        /// <summary>
        /// Reads a custom note mark: a sym element with font and char, or otherwise plain text.
        /// </summary>
        private void ReadCustomNoteMark(XmlReader reader, Footnote footnote)
        {
            footnote.IsAutoNumbered = false;
            // SkipToNamedNode is expected to leave the reader on the mark element whose attributes are read
            // below.
            SkipToNamedNode(reader);
            string symFont = reader.GetAttribute("font", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            string hexVal = reader.GetAttribute("char", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            string pText = reader.ReadString();
            if (symFont != null && hexVal != null)
            {
                footnote.SymbolFontName = symFont;
                // Removes a leading "F0" from the code. For example "F0A7" becomes "A7" and
                // parses as 0xA7 ("F0F0" gives 0xF0).
                if (hexVal.Length > 2 && hexVal.StartsWith("F0", StringComparison.OrdinalIgnoreCase))
                    hexVal = hexVal.Substring(2);
                // Throws on values that are still longer than one byte or are not hex after the
                // removal.
                byte symChar = byte.Parse(hexVal, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                footnote.SymbolCode = symChar;
            }
            else if (pText != null)
            {
                footnote.CustomMarker = pText;
            }
        }

#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
        private TextRange c_TZX()
        {
            TextRange tr = new TextRange(c_U7Q);
            // Character code 2 stands in the text for an auto-numbered note reference mark.
            tr.Text = '\u0002'.ToString();
            if (c_OYZ != null)
            {
                tr.ApplyCharacterFormat(c_OYZ);
            }

            return tr;
        }
#endif

        /// <summary>
        /// Adds one run of field instruction text. Depending on the open field c_XSW and the
        /// field-char state c_ZRX, the text becomes plain text inside IF, is appended to the open
        /// field's code, becomes result text, or is kept in c_ASX for the next run.
        /// </summary>
        private void ReadInstructionText(XmlReader reader, INode parent)
        {
            string pText = reader.ReadString();

            if (pText == null || pText == string.Empty)
            {
                return;
            }

            Paragraph para = parent as Paragraph;
            WordField field = c_O6Z(pText);
            TextRange tr;
            // Inside an IF field, any text that is not a merge field is kept as a plain text run.
            if (c_XSW != null && c_XSW.FieldType == FieldType.FieldIf &&
                field.FieldType != FieldType.FieldMergeField)
            {
                tr = new TextRange(c_U7Q);
                if (c_OYZ != null)
                {
                    tr.ApplyCharacterFormat(c_OYZ);
                }

                tr.Text = pText;
                c_RYX(tr, para);
                return;
            }
            else if (c_XSW != null && c_XSW.FieldType != FieldType.FieldIf &&
                     c_ZRX == FieldCharType.Begin && !c_HFX() &&
                     c_XSW.FieldType != FieldType.FieldTOC &&
                     c_XSW.FieldType != FieldType.FieldMergeField &&
                     field.FieldType != FieldType.FieldMergeField)
            {
                // The whole code collected so far is parsed again each time, so a code split
                // across runs is read as one.
                c_XSW.FormattedResult += pText;
                c_XSW.ParseFieldCode(c_XSW.FormattedResult);
                return;
            }
            else if (c_XSW != null && c_XSW.FieldType != FieldType.FieldIf &&
                     (c_ZRX == FieldCharType.Seperate || c_ZRX == FieldCharType.SimpleField) &&
                     !c_HFX() && c_XSW.FieldType != FieldType.FieldTOC)
            {
                c_XSW.Text += pText;
                return;
            }
            else if (field.FieldType == FieldType.FieldUnknown ||
                     field.FieldType == FieldType.FieldMergeField)
            {
                if (c_XSW != null && pText.Trim() != string.Empty)
                {
                    c_XSW.c_QFX += pText;
                }

                // A new merge field start drops any earlier text still held in c_ASX.
                if (field as MergeField != null)
                {
                    c_ASX.Remove(0, c_ASX.Length);
                }

                // Text held from earlier runs is put in front so that a field name split across
                // runs is recognised.
                field = c_O6Z(c_ASX + pText);
                if (c_XSW != null && c_XSW.FieldType == FieldType.FieldFormula)
                {
                    c_XSW.c_QFX = string.Empty;
                    if (field as MergeField != null)
                    {
                        WordField result = new WordField(c_U7Q);
                        if (c_OYZ != null)
                        {
                            result.ApplyCharacterFormat(c_OYZ);
                        }

                        result = field;
                        c_RYX(result, para);
                    }
                    else if (field != null)
                    {
                        tr = new TextRange(c_U7Q);
                        if (c_OYZ != null)
                        {
                            tr.ApplyCharacterFormat(c_OYZ);
                        }

                        tr.Text = pText;
                        c_RYX(tr, para);
                    }

                    if (field as MergeField != null)
                    {
                        c_MSX.Push(field);
                    }

                    return;
                }
                else if (c_XSW != null && c_XSW.FieldType == FieldType.FieldMergeField &&
                         ((MergeField)c_XSW).FieldName.Trim() == string.Empty ||
                         c_XSW == null && field as MergeField != null &&
                         ((MergeField)field).FieldName.Trim() == string.Empty)
                {
                    c_ASX.Append(pText);
                    return;
                }

                // Unknown text builds up in c_ASX until it forms a field code that can be
                // recognised.
                if (field.FieldType == FieldType.FieldUnknown)
                {
                    c_ASX.Append(pText);
                    if (c_ZRX != FieldCharType.Seperate)
                    {
                        field.FormattedResult += pText;
                    }

                    return;
                }
            }
            else
            {
                field.FormattedResult = pText;
            }

            // Once a field is created, the held text has been used and is cleared.
            c_ASX.Remove(0, c_ASX.Length);
            if (c_OYZ != null)
            {
                field.ApplyCharacterFormat(c_OYZ);
            }

            // Form fields were already pushed when their ffData was read, so they are not pushed
            // again here.
            if (field as FormField == null)
            {
                c_MSX.Push(field);
            }

            if (field.FieldType != FieldType.FieldTOC)
            {
                c_RYX(field, para);
                c_XZX(field);
                return;
            }

            // Uses c_XSW, so a TOC code with no open field throws here.
            TableOfContent toc = new TableOfContent(c_U7Q, c_XSW.c_QFX);
            c_U7Q.TableOfContents = toc;
            toc.c_QFX = c_XSW.c_QFX;
            c_RYX(toc, para);
            // Cleared so later runs are not taken as part of the TOC code.
            c_YRX = false;
        }

        /// <summary>
        /// Handles a fldChar: begin, separate or end. A fldChar that has children, such as ffData,
        /// is read as form field data instead.
        /// </summary>
        private void ReadFieldChar(XmlReader reader, INode parent)
        {
            string fldCharType = reader.GetAttribute("fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (fldCharType == null)
            {
                return;
            }

            Paragraph para = parent as Paragraph;
            XmlNode nd = ReadElementNode(reader);
            // c_VYZ is turned off while the nested data is read and turned back on afterwards.
            if (nd.InnerXml.Length > 0)
            {
                XmlTextReader fdReader = new XmlTextReader(nd.OuterXml, XmlNodeType.Element, null);
                c_VYZ = false;
                c_J0Z(fdReader, new c_VXA(c_P6Z), parent);
                c_VYZ = true;
                return;
            }

            switch (fldCharType)
            {
                case "begin":
                    c_YRX = true;
                    c_ZRX = FieldCharType.Begin;
                    break;

                case "separate":
                    c_YRX = false;
                    c_ZRX = FieldCharType.Seperate;
                    // A separator mark is added only when the last item is a field, a TOC or text,
                    // and not a merge field.
                    if (para.Items.LastItem as WordField != null ||
                        para.Items.LastItem as TableOfContent != null ||
                        para.Items.LastItem as TextRange != null)
                    {
                        if (para.Items.LastItem as MergeField == null)
                        {
                            bool toc = para.Items.LastItem as TableOfContent != null ? true : false;
                            bool text = para.Items.LastItem as TextRange != null ? true : false;
                            string value = c_ASX.ToString();
                            if (toc)
                            {
                                TableOfContent tocField = para.Items.LastItem as TableOfContent;
                                // The held text is added only when the TOC code does not already
                                // contain it, so it is not added twice.
                                if (!tocField.c_QFX.Contains(value))
                                {
                                    tocField.c_QFX += c_ASX;
                                }
                            }
                            else if (!text)
                            {
                                WordField wField = para.Items.LastItem as WordField;
                                if (wField.c_QFX.Contains(value))
                                {
                                    wField.FieldPattern += c_ASX;
                                }
                            }

                            FieldMark spr = new FieldMark(
                                c_U7Q,
                                FieldMarkType.FieldSeparator);
                            c_RYX(spr, para);
                            return;
                        }
                    }

                    // For a merge field, the held text is joined to its code and parsed again,
                    // keeping any name already set.
                    if (para.Items.LastItem as MergeField != null && c_ASX.Length > 0)
                    {
                        MergeField mc = para.Items.LastItem as MergeField;
                        string name = mc.FieldName;
                        mc.ParseFieldCode(mc.FieldValue + c_ASX);
                        if (!string.IsNullOrEmpty(name))
                        {
                            mc.FieldName = name;
                        }

                        c_ASX.Remove(0, c_ASX.Length);
                    }

                    break;

                case "end":
                    c_ZRX = FieldCharType.End;
                    // A merge field closes without an end mark.
                    if (para.Items.LastItem as MergeField == null)
                    {
                        FieldMark endField = new FieldMark(
                            c_U7Q,
                            FieldMarkType.FieldEnd);
                        c_RYX(endField, para);
                        // Run formatting is cleared so it does not carry past the field end.
                        c_OYZ = null;
                    }

                    if (c_XSW != null && c_XSW.FieldType == FieldType.FieldDate)
                    {
                        c_XSW.c_BFX();
                    }

                    c_YRX = false;
                    if (c_QSW != null && c_QSW.Count > 0)
                    {
                        c_QSW.Pop();
                    }

                    // The state is reset so that the next text run is not taken as field code.
                    c_ZRX = FieldCharType.Unknown;
                    break;
            }
        }

        private void c_P6Z(XmlReader reader, INode parent)
        {
            switch (reader.LocalName)
            {
                case "ffData":
                    if (!reader.IsEmptyElement)
                    {
                        XmlNode ndDX = ReadElementNode(reader);
                        FormField ff = CreateFormField(
                            ndDX,
                            (parent as Paragraph).Document);
                        c_MSX.Push(ff);
                        XmlTextReader innerReader = new XmlTextReader(
                            ndDX.OuterXml,
                            XmlNodeType.Element,
                            null);
                        c_VYZ = false;
                        c_J0Z(innerReader, new c_VXA(ReadFormFieldElement), ff);
                        c_VYZ = true;
                    }

                    break;
            }
        }

        /// <summary>
        /// Simple field: the instruction comes from the instr attribute or, failing that, from the
        /// inner XML.
        /// </summary>
        private void ReadSimpleField(XmlReader reader, INode parent)
        {
            string instruction = reader.GetAttribute("instr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            Paragraph para = parent as Paragraph;
            if (string.IsNullOrEmpty(instruction))
            {
                string innerxml = reader.ReadInnerXml();
                instruction = UnescapeXml(innerxml);
            }

            WordField field = c_O6Z(instruction);
            if (c_OYZ != null)
            {
                field.ApplyCharacterFormat(c_OYZ);
            }

            para.Items.Add(field);
            if (field.FieldType == FieldType.FieldMergeField)
            {
                c_MSX.Push(field);
                c_ZRX = FieldCharType.SimpleField;
                // The merge field stays on the stack only while its result runs are read.
                c_J0Z(reader, new c_VXA(c_SUX), para);
                c_MSX.Pop();
            }
            else if (field.FieldType == FieldType.FieldNext)
            {
                Paragraph text = new Paragraph(c_U7Q);
                c_J0Z(reader, new c_VXA(c_SUX), text);
                // The runs of a NEXT field are read into a scratch paragraph and only their text
                // is kept.
                field.FieldPattern = text.Text;
            }
            else
            {
                // Other simple fields are given explicit separator and end marks so they match
                // complex fields.
                para.Items.Add(
                    new FieldMark(c_U7Q, FieldMarkType.FieldSeparator));
                c_J0Z(reader, new c_VXA(ReadParagraphContent), para);
                para.Items.Add(
                    new FieldMark(c_U7Q, FieldMarkType.FieldEnd));
            }
        }

        private WordField c_O6Z(string fieldCode)
        {
            WordField field = null;
            string instruction = fieldCode.Trim();
            FieldType type = FieldCodes.GetFieldType(instruction);

            switch (type)
            {
                case FieldType.FieldIf:
                    field = new IfField(c_U7Q);
                    break;

                case FieldType.FieldMergeField:
                    field = new MergeField(c_U7Q);
                    break;

                case FieldType.FieldFormTextInput:
                case FieldType.FieldFormDropDown:
                case FieldType.FieldFormCheckBox:
                    // An open field is reused so that form-field codes attach to the form field
                    // made from ffData.
                    if (c_XSW != null)
                    {
                        field = c_XSW;
                    }
                    else
                    {
                        switch (instruction.ToUpper())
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

                    break;

                default:
                    field = new WordField(c_U7Q);
                    break;
            }

            // field stays null for a form-field type with no open field whose code is not one of
            // the listed keywords, and this line then throws.
            field.ParseFieldCode(fieldCode);
            // Form fields keep the type their own class sets.
            if (field as FormField == null)
            {
                field.FieldType = type;
            }

            return field;
        }

        /// <summary>
        /// The first child naming a known form field kind decides the class; returns null if there
        /// is none.
        /// </summary>
        private FormField CreateFormField(XmlNode node, WordDocument document)
        {
            FormField ffm;
            string ffName = null;
            foreach (XmlNode child in node.ChildNodes)
            {
                ffName = child.LocalName;
                switch (ffName)
                {
                    case "checkBox":
                        ffm = new CheckBoxFormField(document);
                        break;

                    case "ddList":
                        ffm = new DropDownFormField(document);
                        break;

                    case "textInput":
                        ffm = new TextFormField(document);
                        break;

                    default:
                        continue;
                }

                return ffm;
            }

            return null;
        }
    }
}
