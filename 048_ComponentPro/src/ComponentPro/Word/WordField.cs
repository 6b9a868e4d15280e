/*
 * Parses, formats, stores, measures and draws one field in a paragraph's item list. ParseFieldCode
 * takes a raw field code and sets fieldtype. It then fills fieldValue, fieldFormatting,
 * textformat, isLocal or bookmark, using a per-type regex or the generic backslash split in
 * ParseField. ConvertSwitchesToString turns textformat, isLocal and fieldFormatting back into
 * switch text. The date path runs c_BFX, FieldDate, datetimeReplacement, checkAMPM and checkday
 * against DateTime.Now, and ReplaceText writes the result into the run after the field separator.
 * Setters clear the cached result unless the document is loading, c_EU1 and c_XT1 write and read
 * the settings as attributes, and the layout members branch on FieldType.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>
    /// Represents information about field.
    /// </summary>
    public partial class WordField : TextRange, ILayoutWidget, IMeasurableWidget
    {
        /// <summary>
        /// Set by ParseFieldCode from FieldCodes.GetFieldType; it selects the parse, measure and
        /// draw branch for this field.
        /// </summary>
        private FieldType fieldtype;

        private bool convertedToText = false;

        /// <summary>
        /// Set when a hyperlink code carries a \l switch; ConvertSwitchesToString then appends \l
        /// to the rebuilt switch text.
        /// </summary>
        private bool isLocal = false;

        /// <summary>
        /// Group 1 is the leading word, group 2 the text after it up to a colon or double quote,
        /// and group 3 what follows an optional colon up to a quote. Example: REF "name" gives REF
        /// and name. The leading word must be followed by whitespace, or nothing matches.
        /// </summary>
        private static Regex fieldParametersRegex = new Regex("(\\w+)\\s+\"?([^:\"]+):?([^\"]*)\"?");

        /// <summary>
        /// Same shape as fieldParametersRegex, except that group 2 is optional and no colon is
        /// consumed on its own, so group 3 collects the rest up to a quote. Example: FILLIN "Enter
        /// name" puts Enter name in group 2.
        /// </summary>
        private static Regex fieldValueRegex = new Regex("(\\w+)\\s+\"?([^:\"]+)?([^\"]*)\"?");

        /// <summary>
        /// Group 1 is an optional leading \l switch with its whitespace, group 2 the target text up
        /// to a closing quote or a space, and group 3 that quote or space.
        /// </summary>
        private static Regex hyperlinkRegex = new Regex("HYPERLINK\\s+(\\\\l\\s+)?[\"]?([^\"]+)(\"| )");

        /// <summary>
        /// Options takes everything after TOC and its whitespace. Example: TOC \o "1-3" \h gives \o
        /// "1-3" \h.
        /// </summary>
        private static Regex tocRegex = new Regex("(TOC\\s+)(?<Options>.*)");

        /// <summary>
        /// Group 1 is the quoted path. The named Options group is numbered after the unnamed one,
        /// so ParseFieldCode reads it as Groups[2].
        /// </summary>
        private static Regex includePictureRegex = new Regex("INCLUDEPICTURE\\s+\"([^\"]+)\"(?<Options>.*)");

        private string fieldPattern = "{0}";

        /// <summary>
        /// Holds the switch text that was not turned into textformat, each switch stored as a
        /// space, a backslash and its body. Example: \@ "HH:mm" is kept as ' \@ "HH:mm"'. For TOC
        /// and INCLUDEPICTURE fields it holds the raw option text instead.
        /// </summary>
        internal string fieldFormatting = string.Empty;

        /// <summary>
        /// The field's argument. Depending on the ParseFieldCode branch that set it, this is a
        /// bookmark name, merge field name, formula, quoted path or hyperlink target.
        /// </summary>
        internal string fieldValue = string.Empty;

        /// <summary>
        /// Cached result text, exposed as FormattedResult and emptied by ClearOldResult.
        /// </summary>
        private string fieldOldResult = string.Empty;

        internal ParagraphItemType parentItemType;

        /// <summary>
        /// Case conversion taken from a \* Upper, Lower, Caps or FirstCap switch;
        /// ConvertSwitchesToString writes it back as switch text.
        /// </summary>
        internal TextFormat textformat;

        /// <summary>
        /// Values run 1 to 12 to match DateTime.Month, so replaceMonth casts the month number
        /// straight to this enum and uses its name. Example: month 3 gives March, or Mar for MMM.
        /// </summary>
        internal enum Month
        {
            January = 1,
            February = 2,
            March = 3,
            April = 4,
            May = 5,
            June = 6,
            July = 7,
            August = 8,
            September = 9,
            October = 10,
            November = 11,
            December = 12
        }

        /// <summary>
        /// Filled by parseSwitches with its surrounding double quotes kept.
        /// </summary>
        private string bookmark;

        private int nestingLevel;

        /// <summary>
        /// Gets or sets the TextFormat of the field.
        /// </summary>
        public TextFormat TextFormat
        {
            get
            {
                return textformat;
            }

            set
            {
                textformat = value;
                ClearOldResult();
            }
        }

        /// <summary>
        /// Returns the type of the node.
        /// </summary>
        public override NodeType NodeType
        {
            get
            {
                return NodeType.Field;
            }
        }

        /// <summary>
        /// Gets or Sets the field pattern.
        /// </summary>
        public string FieldPattern
        {
            get
            {
                return fieldPattern;
            }

            set
            {
                fieldPattern = value;
                ClearOldResult();
            }
        }

        /// <summary>
        /// Gets the field value.
        /// </summary>
        public string FieldValue
        {
            get
            {
                return fieldValue;
            }
        }

        /// <summary>
        /// Gets or sets the field type.
        /// </summary>
        public FieldType FieldType
        {
            get
            {
                return fieldtype;
            }

            set
            {
                fieldtype = value;
                ClearOldResult();
            }
        }

        /// <summary>
        /// Gets or sets the field as local.
        /// </summary>
        internal bool c_CMV
        {
            get
            {
                return isLocal;
            }

            set
            {
                isLocal = value;
                ClearOldResult();
            }
        }

        /// <summary>
        /// Gets or sets eithe field value convered to string from image or not.
        /// </summary>
        internal bool c_EWW
        {
            get
            {
                return convertedToText;
            }

            set
            {
                convertedToText = value;
                ClearOldResult();
            }
        }

        /// <summary>
        /// Gets or Sets Formatting of Fields
        /// </summary>
        internal string c_QFX
        {
            get
            {
                return fieldFormatting;
            }

            set
            {
                fieldFormatting = value;
                ClearOldResult();
            }
        }

        /// <summary>
        /// Gets or sets the bookmark taken from the hyperlink switches.
        /// </summary>
        internal string HyperlinkBookmark
        {
            get
            {
                return bookmark;
            }

            set
            {
                bookmark = value;
                ClearOldResult();
            }
        }

        /// <summary>
        /// Gets or sets formatted field result.
        /// </summary>
        internal string FormattedResult
        {
            get
            {
                return fieldOldResult;
            }

            set
            {
                fieldOldResult = value;
            }
        }

        /// <summary>
        /// Gets or sets result Nesting level.
        /// </summary>
        internal int ResultNestingLevel
        {
            get
            {
                return nestingLevel;
            }

            set
            {
                nestingLevel = value;
            }
        }

        /// <summary>
        /// parentItemType is fixed to Field here, and c_EU1 writes it as the "type" attribute.
        /// </summary>
        public WordField(WordDocument doc)
            : base(doc)
        {
            parentItemType = ParagraphItemType.Field;
        }

        /// <summary>
        /// Reads custom properties, which are specific for object.
        /// </summary>
        /// <param name="reader">Current Xml reader.</param>
        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);

            // read properties
            fieldtype = (FieldType)reader.ReadEnum("FieldType", typeof(FieldType));
            // FieldType and ConvertedToText are read unconditionally; each later attribute is read
            // only when present, otherwise the field keeps its initializer default. These
            // assignments go straight to the fields, bypassing the setters, so ClearOldResult does
            // not run during reading.
            convertedToText = reader.ReadBoolean("ConvertedToText");

            if (reader.HasAttribute("TextFormat"))
            {
                textformat = (TextFormat)reader.ReadEnum("TextFormat", typeof(TextFormat));
            }

            if (reader.HasAttribute("IsLocal"))
            {
                isLocal = reader.ReadBoolean("IsLocal");
            }

            if (reader.HasAttribute("FieldFormatting"))
            {
                fieldFormatting = reader.c_YHE("FieldFormatting");
            }

            if (reader.HasAttribute("FieldValue"))
            {
                fieldValue = reader.c_YHE("FieldValue");
            }
        }

        /// <summary>
        /// Writes custom attributes and elements of this object to Xml stream.
        /// </summary>
        /// <param name="writer">Current Xml writer.</param>
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);

            // TextFormat is always written, while c_XT1 reads it only if present. IsLocal is
            // written only when true, and FieldFormatting and FieldValue only when non-empty
            // (FieldValue also not when null), so reading such a file falls back to the defaults.
            writer.WriteAttribute("type", (Enum)parentItemType);
            writer.WriteAttribute("FieldType", (Enum)FieldType);
            writer.WriteAttribute("ConvertedToText", convertedToText);
            writer.WriteAttribute("TextFormat", (Enum)textformat);
            if (isLocal)
            {
                writer.WriteAttribute("IsLocal", isLocal);
            }

            if (fieldFormatting != string.Empty)
            {
                writer.WriteAttribute("FieldFormatting", fieldFormatting);
            }

            if (fieldValue != null && fieldValue != "")
            {
                writer.WriteAttribute("FieldValue", fieldValue);
            }
        }

        /// <summary>
        /// Creates new field layout info.
        /// </summary>
        protected override void CreateLayoutInfo()
        {
            // Builds a fresh layout info on each call, replacing any earlier one.
            // ILayoutWidget.WidgetLayoutInfo calls this only while c_T41 is null.
            c_T41 = new c_L2A(c_Q3A.A);

            // c_RP2 is set only when the very next sibling is a Break whose type is LineBreak;
            // other breaks and other items leave it unset.
            if (NextSibling != null && NextSibling is Break && (NextSibling as Break).BreakType == BreakType.LineBreak)
            {
                c_T41.c_RP2 = true;
            }

            // A raised position goes to Bottom, and a lowered one is stored in Top as its size,
            // e.g. -3 stores 3. A position of zero sets neither.
            if (CharacterFormat.Position > 0)
            {
                c_T41.Margins.Bottom = CharacterFormat.Position;
            }

            if (CharacterFormat.Position < 0)
            {
                c_T41.Margins.Top = -CharacterFormat.Position;
            }

            c_L2A fieldMarkLayoutInfo = c_T41 as c_L2A;
            // c_FQ3 is 1 for FieldPage, 2 for FieldNumPages and 0 for every other type, and a
            // non-zero value triggers the clearing below.
            if (FieldType == FieldType.FieldPage)
            {
                fieldMarkLayoutInfo.c_FQ3 = 1;
            }
            else if (FieldType == FieldType.FieldNumPages)
            {
                fieldMarkLayoutInfo.c_FQ3 = 2;
            }
            else
            {
                fieldMarkLayoutInfo.c_FQ3 = 0;
            }

            // remove page, num pages from the paragraph
            if (fieldMarkLayoutInfo.c_FQ3 > 0)
            {
                // The item right after this field is cleared only if it exists and is a TextRange.
                // Example: a field at index 4 of 6 items clears item 5, but a field at index 5
                // clears nothing.
                if (this.OwnerParagraph.Items.Count > this.OwnerParagraph.Items.IndexOf(this) + 1)
                {
                    TextRange tr = this.OwnerParagraph[this.OwnerParagraph.Items.IndexOf(this) + 1] as TextRange;
                    if (tr != null)
                        tr.Text = "";
                }
            }
        }

        /// <summary>
        /// This method gets values and corresponds them to all fields.
        /// </summary>
        /// <param name="fieldCode">Field Code</param>
        protected internal virtual void ParseFieldCode(string fieldCode)
        {
            // fieldtype and the other members are assigned directly, not through the setters, so
            // parsing does not clear the cached result. Each case trims the code before matching.
            fieldtype = FieldCodes.GetFieldType(fieldCode);

            switch (fieldtype)
            {
                case FieldType.FieldTOC:
                    {
                        fieldCode = fieldCode.Trim();
                        // Example: TOC \o "1-3" \h stores \o "1-3" \h in fieldFormatting, and
                        // fieldValue is left unchanged.
                        Match m = tocRegex.Match(fieldCode);
                        fieldFormatting = m.Groups["Options"].Value;
                        break;
                    }

                case FieldType.FieldPageRef:
                    {
                        fieldCode = fieldCode.Trim();

                        // Example: PAGEREF "name" gives name in group 2. Any text after the name
                        // that is not behind a colon or quote stays in group 2 as well.
                        Match m = fieldParametersRegex.Match(fieldCode);
                        fieldValue = m.Groups[2].Value;
                        break;
                    }

                case FieldType.FieldFormula:
                    {
                        fieldCode = fieldCode.Trim();
                        // Every '=' is removed, not just the leading one. Example: "= 2+3" becomes
                        // " 2+3", with its leading space kept.
                        fieldCode = fieldCode.Replace("=", string.Empty);
                        fieldValue = fieldCode;
                        break;
                    }

                case FieldType.FieldFillIn:
                    {
                        fieldCode = fieldCode.Trim();
                        // The loop appends each non-empty group from 2 on to whatever fieldValue
                        // already holds, rather than replacing it. Example: FILLIN "Enter name"
                        // adds Enter name.
                        var match = fieldValueRegex.Match(fieldCode);
                        for (int i = 2, l = match.Groups.Count; i < l; i++)
                        {
                            if (match.Groups[i].Length > 0)
                                fieldValue += match.Groups[i].Value;
                        }
                        break;
                    }

                case FieldType.FieldIncludePicture:
                    {
                        fieldCode = fieldCode.Trim();
                        // Example: INCLUDEPICTURE "a.png" \d gives fieldValue "a.png" with the
                        // quotes put back, and fieldFormatting ' \d'.
                        Match ipMatch = includePictureRegex.Match(fieldCode);
                        fieldValue = "\"" + ipMatch.Groups[1].Value + "\"";
                        fieldFormatting = ipMatch.Groups[2].Value;
                        break;
                    }

                case FieldType.FieldLink:
                    {
                        fieldCode = fieldCode.Trim();
                        // Removes every occurrence of "LINK " and keeps the rest. Example: LINK x
                        // "a.xls" leaves x "a.xls".
                        fieldCode = fieldCode.Replace("LINK ", string.Empty);
                        fieldValue = fieldCode;
                        break;
                    }
                case FieldType.FieldHyperlink:
                    {
                        fieldCode = fieldCode.Trim();
                        Match match = hyperlinkRegex.Match(fieldCode);
                        // If the regex found no target, fieldValue is the code minus HYPERLINK. If
                        // the target captured is just \l, that switch is also removed. Otherwise
                        // the target is stored re-quoted; for example, HYPERLINK "url" gives "url"
                        // with its quotes.
                        if (match.Groups[2].Value == string.Empty)
                            fieldValue = fieldCode.Replace("HYPERLINK", string.Empty);
                        else if (match.Groups[2].Value == "\\l")
                        {
                            fieldValue = fieldCode.Replace("HYPERLINK", string.Empty);
                            fieldValue = fieldValue.Replace("\\l", string.Empty);
                        }
                        else
                            fieldValue = "\"" + match.Groups[2].Value + "\"";

                        // isLocal is set directly if the regex saw a leading \l or the code
                        // contains \l anywhere. The bookmark is parsed only when the stored value
                        // occurs before \l. Example: HYPERLINK "url" \l "bm" finds "url" at index
                        // 10, before \l, and calls parseSwitches. HYPERLINK \l "bm" has its value
                        // after \l and skips it.
                        int pos = fieldCode.IndexOf("\\l");
                        if (match.Groups[1].Length > 0 || pos != -1)
                        {
                            isLocal = true;
                            if (fieldCode.IndexOf(fieldValue) < pos)
                                parseSwitches(fieldCode, pos);
                        }
                        break;
                    }

                default:
                    // Every other type goes through the generic backslash split.
                    ParseField(fieldCode);
                    break;
            }
        }

        /// <summary>
        /// Builds the case switch from textformat, then \l when isLocal, then the rest of
        /// fieldFormatting. Each case first removes the compact form of its own switch, such as
        /// \*Upper, from fieldFormatting so it is not written twice. That edit goes straight to the
        /// field, bypassing ClearOldResult. Example: Uppercase, isLocal and ' \@ x' give '\* Upper
        /// \l \@ x'.
        /// </summary>
        protected internal virtual string ConvertSwitchesToString()
        {

            string fieldCode = "";
            switch (textformat)
            {
                case TextFormat.Uppercase:
                    fieldFormatting = fieldFormatting.Replace("\\*Upper", string.Empty);
                    fieldCode += "\\* Upper ";
                    break;
                case TextFormat.Lowercase:
                    fieldFormatting = fieldFormatting.Replace("\\*Lower", string.Empty);
                    fieldCode += "\\* Lower ";
                    break;
                case TextFormat.FirstCapital:
                    fieldFormatting = fieldFormatting.Replace("\\*FirstCap", string.Empty);
                    fieldCode += "\\* FirstCap ";
                    break;
                case TextFormat.Titlecase:
                    fieldFormatting = fieldFormatting.Replace("\\*Caps", string.Empty);
                    fieldCode += "\\* Caps ";
                    break;
            }

            if (isLocal)
                fieldCode += " \\l";

            return fieldCode + fieldFormatting;
        }

        /// <summary>
        /// calls FieldDate method to put the current date into the field result
        /// </summary>   
        internal void c_BFX()
        {
            // The only entry to the date path; the text it builds replaces the run after the field
            // separator.
            FieldDate();
        }

        /// <summary>
        /// This method writes the current date according to the given format into the field result
        /// </summary>
        private void FieldDate()
        {
            DateTime date = DateTime.Now;
            bool AMPM = false;

            // c_QFX returns fieldFormatting, so the \@ picture comes from the switches kept by
            // ParseFieldFormat.
            string datetime = c_QFX.Trim().ToString();

            // Without a \@ switch, the current date is written in the current culture's short date
            // form.
            if (c_QFX.Trim() != string.Empty && datetime.Contains("\\@"))
            {
                datetime = datetimeReplacement(datetime, datetime.IndexOf("\\@"));
                // AM/PM markers must be cut before checkday runs, or the M in "AM/PM" would become
                // the month and the m in "am/pm" the minute. Example: \@ "h:mm am/pm" leaves "h:mm
                // ", which becomes "3:05 ", and then "3:05 PM".
                datetime = checkAMPM(datetime, out AMPM);
                // shown switches to a 12-hour clock only when an AM/PM marker was found. Hour 0
                // becomes 12 and hours 13 to 23 lose 12, while hour 12 stays. The designator is
                // chosen from the unshifted date; for example, hour 15 shows 3 and gets PM.
                DateTime shown = date;
                if (AMPM && date.Hour == 0)
                    shown = date.AddHours(12);
                else if (AMPM && date.Hour > 12)
                    shown = date.AddHours(-12);
                datetime = checkday(datetime, shown);

                if (AMPM)
                    datetime = checkTimeAmPmFormat(datetime, date);
            }
            else
            {
                datetime = date.ToShortDateString();
            }
            // ReplaceText expects a field separator right after this field; without it nothing is
            // written.
            ReplaceText(datetime);
        }

        /// <summary>
        /// Parses field code when type is unknown
        /// </summary>
        /// <param name="fieldinfo">The string which is used to parse the field code</param>
        private void ParseFieldValue(string fieldinfo)
        {
            // If the regex fails, both groups are empty and fieldValue becomes empty, as for a
            // bare PAGE with no whitespace after the name. Example: MERGEFIELD Name gives Name
            // from group 2.
            Match paramMatch = fieldParametersRegex.Match(fieldinfo.Trim());
            if (paramMatch.Groups[2].Length == 0)
                fieldValue = paramMatch.Groups[1].Value;
            else
                fieldValue = paramMatch.Groups[2].Value;
        }

        /// <summary>
        /// Drops the first character, which is the switch letter, and then trims spaces and
        /// double quotes. Example: "*Upper" gives "Upper".
        /// </summary>
        private static string ParseStringIntoValues(string fieldValue)
        {
            string v = fieldValue.Remove(0, 1);

            char[] charArray;
            charArray = new char[] { '"' };
            v = v.Trim().Trim(charArray);
            return v;
        }

        // Parses Field code by its type
        protected void ParseField(string fieldCode)
        {
            char[] charArr1;
            charArr1 = new char[] { '\\' };
            // Splits on every backslash: piece 0 holds the field name and argument, and each later
            // piece holds one switch without its backslash. Example: MERGEFIELD Name \* Upper
            // gives 'MERGEFIELD Name ' and '* Upper'. A backslash inside a quoted argument splits
            // it too.
            string[] fieldValues = fieldCode.Split(charArr1);
            ParseFieldValue(fieldValues[0]);
            ParseFieldFormat(fieldValues);
        }

        /// <summary>
        /// This method finds formats in containers in fields
        /// </summary>
        /// <param name="fieldValues"></param>
        protected void ParseFieldFormat(string[] fieldValues)
        {
            // Starts at 1 because piece 0 was the name and argument. Empty pieces, from adjacent
            // backslashes or a trailing one, are skipped.
            for (int i = 1; i < fieldValues.Length; i++)
            {
                string values;
                string val = fieldValues[i];
                if (val.Length > 0)
                {
                    values = ParseStringIntoValues(val);
                    // The first character picks the switch kind. Only a \* switch whose value is
                    // exactly Upper, Lower, Caps or FirstCap is absorbed into textformat, and the
                    // comparison is case-sensitive. Every other piece is appended as a space, a
                    // backslash and the piece; for example, '@ "HH:mm"' adds ' \@ "HH:mm"'.
                    char s = val[0];

                    switch (s)
                    {
                        case '*':
                            if (values == "Upper")
                                textformat = TextFormat.Uppercase;

                            else if (values == "Lower")
                                textformat = TextFormat.Lowercase;

                            else if (values == "Caps")
                                textformat = TextFormat.Titlecase;

                            else if (values == "FirstCap")
                                textformat = TextFormat.FirstCapital;

                            else
                                fieldFormatting = fieldFormatting + " \\" + val;

                            break;

                        case '\\':
                            fieldFormatting = fieldFormatting + " \\" + val;
                            break;

                        case '@':
                            fieldFormatting = fieldFormatting + " \\" + val;
                            break;

                        default:
                            fieldFormatting = fieldFormatting + " \\" + val;
                            break;
                    }
                }

            }

        }

        // parses Switches in hyperlink fields
        private void parseSwitches(string fieldCode, int pos)
        {
            // pos points at the \l found by ParseFieldCode, and adding 2 skips it. The bookmark is
            // the first double-quoted text after it, quotes included. If no opening or closing
            // quote follows, bookmark keeps its previous value. It is assigned directly, so the
            // cached result is not cleared.
            pos = pos + 2;
            if (fieldCode.Length > pos)
            {
                string switches = fieldCode.Substring(pos, fieldCode.Length - pos).Trim();
                int startPos = switches.IndexOf("\"");
                if (startPos == -1)
                    return;
                int endPos = switches.IndexOf("\"", startPos + 1);
                if (endPos == -1)
                    return;
                bookmark = switches.Substring(startPos, endPos + 1 - startPos);
            }
        }

        /// <summary>
        /// Every setter except FormattedResult and ResultNestingLevel calls this, so a changed setting drops the cached
        /// result. While the document's isLoading flag is set, the cache is kept.
        /// </summary>
        private void ClearOldResult()
        {
            if (!Document.isLoading)
                fieldOldResult = string.Empty;
        }

        private string datetimeReplacement(string datetime, int location)
        {
            // Drops everything up to and including \@ and then trims. Quotes are stripped only if
            // the text both starts and ends with one. Example: "dd MMM" becomes dd MMM, while a
            // picture followed by another switch keeps its quotes.
            datetime = datetime.Remove(0, location + 2).Trim();
            if (datetime.StartsWith("\"") && datetime.EndsWith("\""))
            {
                datetime = datetime.Remove(0, datetime.IndexOf("\"") + 1);
                datetime = datetime.Remove(datetime.LastIndexOf("\""));
            }
            return datetime;
        }

        /// <summary>
        /// Cuts from the first marker to the end of the text, so anything after am/pm is dropped
        /// too. Only the all-lower and all-upper spellings are found, since Contains here is
        /// case-sensitive.
        /// </summary>
        private string checkAMPM(string datetime, out bool AMPM)
        {
            AMPM = false;
            if (datetime.Contains("am/pm"))
            {
                datetime = datetime.Remove(datetime.IndexOf("am/pm"), datetime.Length - datetime.IndexOf("am/pm"));
                AMPM = true;
            }
            if (datetime.Contains("AM/PM"))
            {
                datetime = datetime.Remove(datetime.IndexOf("AM/PM"), datetime.Length - datetime.IndexOf("AM/PM"));
                AMPM = true;
            }
            return datetime;
        }

        private string checkTimeAmPmFormat(string datetime, DateTime date)
        {
            // The designator follows the hour of the date: "AM" before noon, "PM" from noon on.
            if (date.Hour < 12)
                datetime += "AM";
            else
                datetime += "PM";

            return datetime;
        }

        /// <summary>
        /// Walks the picture once, turning each run of one letter into a date part and copying
        /// every other character. Letters are case-sensitive: M is month and m is minute, h and H
        /// form one hour run, and D, Y and S stay literal. Nothing can be quoted, so these letters
        /// in literal words are replaced as well. Example: day 7 and month 3 turn 'dd/MM' into
        /// '07/03' and 'MMM d' into 'Mar 7'.
        /// </summary>
        private string checkday(string datetime, DateTime date)
        {
            int count = 0;
            string equalday = string.Empty;
            int pos = 0;
            while (pos < datetime.Length)
            {

                switch (datetime[pos])
                {
                    case 'd':
                        while ((pos < datetime.Length) && (datetime[pos] == 'd'))
                        {
                            pos++;
                            count++;
                        }
                        equalday = replaceDay(equalday, date, count);
                        count = 0;
                        // pos was already moved past the run, so continue goes back to the loop
                        // test; count is reset first so the next run starts from zero.
                        continue;
                    case 'M':
                        while ((pos < datetime.Length) && (datetime[pos] == 'M'))
                        {
                            pos++;
                            count++;
                        }
                        equalday = replaceMonth(equalday, date, count);
                        count = 0;
                        continue;
                    case 'y':
                        while ((pos < datetime.Length) && (datetime[pos] == 'y'))
                        {
                            pos++;
                            count++;
                        }
                        equalday = replaceYear(equalday, date, count);
                        count = 0;
                        continue;
                    case 'h':
                    case 'H':
                        // A mixed run such as hH counts as one hour run of length 2.
                        while ((pos < datetime.Length) && ((datetime[pos] == 'h') || (datetime[pos] == 'H')))
                        {
                            pos++;
                            count++;
                        }
                        equalday = replaceHour(equalday, date, count);
                        count = 0;
                        continue;
                    case 'm':
                        while ((pos < datetime.Length) && (datetime[pos] == 'm'))
                        {
                            pos++;
                            count++;
                        }
                        equalday = replaceMinute(equalday, date, count);
                        count = 0;
                        continue;
                    case 's':
                        while ((pos < datetime.Length) && (datetime[pos] == 's'))
                        {
                            pos++;
                            count++;
                        }
                        equalday = replaceSecond(equalday, date, count);
                        count = 0;
                        continue;
                    default:
                        equalday = equalday + datetime[pos];
                        pos++;
                        continue;
                }
            }
            return equalday;
        }

        /// <summary>
        /// text is reassigned to the run itself and replaced whole, so the result is head plus the
        /// formatted value. Length 1 gives the day number, and 2 pads it with a zero below 10.
        /// Length 3 gives the first three letters of the DayOfWeek name, and 4 or more the full
        /// name. Example: dd on day 7 gives 07.
        /// </summary>
        private string replaceDay(string text, DateTime date, int count)
        {
            string value = string.Empty;

            for (int i = 0; i < count; i++)
                value += "d";

            string head = text;
            text = value;
            switch (count)
            {
                case 1:
                    text = text.Replace(value, date.Day.ToString());
                    break;
                case 2:
                    if (Convert.ToInt16(date.Day.ToString()) < 10)
                        text = text.Replace(value, "0" + date.Day.ToString());
                    else
                        text = text.Replace(value, date.Day.ToString());
                    break;
                case 3:
                    text = text.Replace(value, date.DayOfWeek.ToString().Substring(0, 3));
                    break;
                case 4:
                    text = text.Replace(value, date.DayOfWeek.ToString());
                    break;
                default:
                    text = text.Replace(value, date.DayOfWeek.ToString());
                    break;
            }
            return head + text;
        }

        /// <summary>
        /// Same scheme as replaceDay: 1 gives the month number, 2 zero-pads it below 10, 3 the
        /// first three letters of the Month name, and 4 or more the full name. Example: MM for
        /// month 3 gives 03.
        /// </summary>
        private string replaceMonth(string text, DateTime date, int count)
        {
            string value = string.Empty;

            for (int i = 0; i < count; i++)
                value += "M";

            string head = text;
            text = value;
            switch (count)
            {
                case 1:
                    text = text.Replace(value, date.Month.ToString());
                    break;
                case 2:
                    if (Convert.ToInt16(date.Month.ToString()) < 10)
                        text = text.Replace(value, "0" + date.Month.ToString());
                    else
                        text = text.Replace(value, date.Month.ToString());
                    break;
                case 3:
                    text = text.Replace(value, ((Month)Convert.ToInt32(date.Month.ToString())).ToString().Substring(0, 3));
                    break;
                case 4:
                    text = text.Replace(value, ((Month)Convert.ToInt32(date.Month.ToString())).ToString());
                    break;
                default:
                    text = text.Replace(value, ((Month)Convert.ToInt32(date.Month.ToString())).ToString());
                    break;

            }
            return head + text;
        }

        /// <summary>
        /// One or two y drop the first two characters of the year string, so a four-digit year
        /// keeps its last two digits. Any other count, 3 included, gives the full year.
        /// </summary>
        private string replaceYear(string text, DateTime date, int count)
        {
            string value = string.Empty;

            for (int i = 0; i < count; i++)
                value += "y";

            string head = text;
            text = value;
            switch (count)
            {
                case 1:
                    text = text.Replace(value, date.Year.ToString().Remove(0, 2));
                    break;
                case 2:
                    text = text.Replace(value, date.Year.ToString().Remove(0, 2));
                    break;
                case 4:
                    text = text.Replace(value, date.Year.ToString());
                    break;
                default:
                    text = text.Replace(value, date.Year.ToString());
                    break;
            }
            return head + text;
        }

        /// <summary>
        /// Formats whatever hour the date carries, so FieldDate's 12-hour shift decides between 24-
        /// and 12-hour output. Length 1 gives the plain hour, 2 zero-pads it below 10, and longer
        /// runs give the plain hour again.
        /// </summary>
        private string replaceHour(string text, DateTime date, int count)
        {
            string value = string.Empty;

            for (int i = 0; i < count; i++)
                value += "h";

            string head = text;
            text = value;
            switch (count)
            {
                case 1:
                    text = text.Replace(value, date.Hour.ToString());
                    break;
                case 2:
                    if (Convert.ToInt16(date.Hour.ToString()) < 10)
                        text = text.Replace(value, "0" + date.Hour.ToString());
                    else
                        text = text.Replace(value, date.Hour.ToString());
                    break;
                default:
                    text = text.Replace(value, date.Hour.ToString());
                    break;
            }
            return head + text;
        }

        /// <summary>
        /// Length 1 gives the plain minute, and 2 pads it below 10, so 5 becomes 05. Longer runs
        /// fall back to the plain minute.
        /// </summary>
        private string replaceMinute(string text, DateTime date, int count)
        {
            string value = string.Empty;

            for (int i = 0; i < count; i++)
                value += "m";

            string head = text;
            text = value;
            switch (count)
            {
                case 1:
                    text = text.Replace(value, date.Minute.ToString());
                    break;
                case 2:
                    if (Convert.ToInt16(date.Minute.ToString()) < 10)
                        text = text.Replace(value, "0" + date.Minute.ToString());
                    else
                        text = text.Replace(value, date.Minute.ToString());
                    break;
                default:
                    text = text.Replace(value, date.Minute.ToString());
                    break;
            }
            return head + text;
        }

        /// <summary>
        /// Same rule as replaceMinute, applied to seconds.
        /// </summary>
        private string replaceSecond(string text, DateTime date, int count)
        {
            string value = string.Empty;

            for (int i = 0; i < count; i++)
                value += "s";

            string head = text;
            text = value;
            switch (count)
            {
                case 1:
                    text = text.Replace(value, date.Second.ToString());
                    break;
                case 2:
                    if (Convert.ToInt16(date.Second.ToString()) < 10)
                        text = text.Replace(value, "0" + date.Second.ToString());
                    else
                        text = text.Replace(value, date.Second.ToString());
                    break;
                default:
                    text = text.Replace(value, date.Second.ToString());
                    break;
            }
            return head + text;
        }

        /// <summary>
        /// Expects the items to run: this field, a FieldSeparator, then the result text. The first
        /// TextRange after the separator gets the new text. Each TextRange directly after it is
        /// removed so the result becomes one run, and the loop stops at the first item that is not
        /// a TextRange.
        /// </summary>
        private void ReplaceText(string datetime)
        {
            Paragraph para = OwnerParagraph;
            // pos is used as this field's index in para.Items, and each ++pos steps one item
            // forward.
            int pos = c_WMW();

            ParagraphItem item = para.Items[++pos];
            if (item is FieldMark && (item as FieldMark).Type == FieldMarkType.FieldSeparator)
            {
                item = para.Items[++pos];
                if (item is TextRange)
                {
                    (item as TextRange).Text = datetime;
                    while (pos + 1 < para.Items.Count && para.Items[pos + 1] is TextRange)
                    {
                        para.Items.Remove(para.Items[pos + 1]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns SizeF.Empty for any type not listed, and for hyperlinks whose bookmark begins
        /// with _Toc. The hyperlink and page count branches also write Text or neighbouring runs,
        /// so measuring changes the document.
        /// </summary>
        SizeF IMeasurableWidget.Measure(DocumentRenderer helper)
        {
            SizeF size = SizeF.Empty;
            string text = "";
            CharacterFormat charFormat = null;

            switch (FieldType)
            {
                case FieldType.FieldHyperlink:
                    // A new Hyperlink wrapper is built from this field on every call.
                    Hyperlink link = new Hyperlink(this);

                    if (link != null && (link.BookmarkName == null || !link.BookmarkName.StartsWith("_Toc")))
                    {
                        if (link.PictureToDisplay != null)
                        {
                            size = helper.c_HR3(link.PictureToDisplay);
                            // text is still empty in this branch, so Text is cleared while the
                            // picture's size is returned.
                            Text = text != null ? text : string.Empty;
                        }
                        else
                        {
                            text = link.TextToDisplay;
                            // The character format comes from the run two siblings past link.c_NKL
                            // when that node is a TextRange; otherwise GetFieldCharacterFormat
                            // supplies it.
                            if (link.c_NKL.NextSibling.NextSibling != null && link.c_NKL.NextSibling.NextSibling is TextRange)
                            {
                                charFormat = (link.c_NKL.NextSibling.NextSibling as TextRange).CharacterFormat;

                                Node nextNode = link.c_NKL.NextSibling.NextSibling as Node;
                                // When more runs follow before the field end, the walk goes on
                                // until a FieldMark of type FieldEnd is next. Each TextRange
                                // passed gets a new BoxLayoutInfo with c_VK3 set.
                                if (!(nextNode.NextSibling is FieldMark))
                                {
                                    while (!(nextNode.NextSibling is FieldMark) || (nextNode.NextSibling as FieldMark).Type != FieldMarkType.FieldEnd)
                                    {
                                        nextNode = nextNode.NextSibling as Node;

                                        if (nextNode is TextRange)
                                        {
                                            TextRange txtRange = nextNode as TextRange;
                                            txtRange.c_T41 = new BoxLayoutInfo();
                                            txtRange.c_T41.c_VK3 = true;
                                        }
                                    }

                                }
                            }
                            else
                            {
                                charFormat = this.GetFieldCharacterFormat();
                            }

                            // The whole TextToDisplay is measured with charFormat's font, and Text
                            // is then set to it.
                            size = helper.MeasureString(link.TextToDisplay, charFormat.Font, null);
                            Text = text != null ? text : string.Empty;
                        }
                    }

                    break;

                case FieldType.FieldMergeField:
                    // An empty FieldValue falls back to the run's own Text.
                    text = FieldValue == string.Empty ? Text : FieldValue;
                    size = helper.MeasureString(text, this.GetFieldCharacterFormat().Font, null);
                    break;

                case FieldType.FieldDocVariable:
                    // The text to measure is looked up in Document.Variables by FieldValue.
                    text = Document.Variables[FieldValue];
                    size = helper.MeasureString(text, this.GetFieldCharacterFormat().Font, null);
                    break;
                case FieldType.FieldNumPages:
                    {
                        string resultText = string.Empty;
                        // When DocumentLayouter.IsFirstPass is set, the stored text and the run two siblings on are
                        // cleared, and an empty string is measured.
                        if (DocumentLayouter.IsFirstPass)
                        {
                            Text = "";
                            if ((NextSibling.NextSibling as TextRange) != null)
                                (NextSibling.NextSibling as TextRange).Text = "";
                        }
                        else
                            resultText = Text;

                        // Outside the first pass, the current Text is measured as it stands.
                        size = helper.MeasureString(resultText, this.GetFieldCharacterFormat().Font, null);

                        break;
                    }
            }

            return size;
        }

        IWidgetLayoutInfo ILayoutWidget.WidgetLayoutInfo
        {
            get
            {
                // Layout info is created lazily on first access and reused afterwards. Creating it
                // also clears the run after a page or page count field.
                if (c_T41 == null)
                {
                    CreateLayoutInfo();
                }

                return c_T41;
            }
        }

        /// <summary>
        /// Only hyperlink, merge field, page, doc variable and page count fields draw anything
        /// here.
        /// </summary>
        void ILayoutWidget.Draw(DocumentRenderer helper, LaidOutWidget drawInfo)
        {
            switch (FieldType)
            {
                case FieldType.FieldHyperlink:
                    Hyperlink link = new Hyperlink(this);
                    helper.c_KR3(link, drawInfo);
                    break;

                case FieldType.FieldMergeField:
                    // The merge field branch hands this field to helper.c_MR3 through an as-cast
                    // to MergeField.
                    MergeField mf = this as MergeField;
                    helper.c_MR3(mf, drawInfo);
                    break;

                case FieldType.FieldPage:
                    // A page field draws drawInfo.Text with its own character format and its
                    // paragraph's format.
                    WordField pf = this;
                    helper.DrawString(drawInfo.Text, pf.CharacterFormat, pf.OwnerParagraph.ParagraphFormat, drawInfo.Bounds);
                    break;
                case FieldType.FieldDocVariable:
                    WordField df = this;
                    // drawInfo.Text is overwritten with the variable's current value before
                    // drawing, so drawInfo carries it afterwards.
                    drawInfo.Text = Document.Variables[df.FieldValue];
                    helper.DrawString(drawInfo.Text, df.CharacterFormat, df.OwnerParagraph.ParagraphFormat, drawInfo.Bounds);
                    break;
                case FieldType.FieldNumPages:
                    WordField nmf = this;
                    TextRange wordText = this;
                    // The page count draws its own Text into drawInfo.Bounds, not drawInfo.Text.
                    RectangleF r = new RectangleF(drawInfo.Bounds.Location, helper.MeasureString(wordText.Text, wordText.CharacterFormat.Font, null));
                    helper.DrawString(wordText.Text, nmf.CharacterFormat, nmf.OwnerParagraph.ParagraphFormat, drawInfo.Bounds);
                    break;
            }
        }
    }
}
