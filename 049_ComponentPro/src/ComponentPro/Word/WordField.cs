namespace ComponentPro.Word
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Represents a field in a document.
    /// </summary>
    public partial class WordField : TextRange
    {
        #region Variables

        /// <summary>
        /// Switch options of the field
        /// </summary>
        private static Regex switchOptionsRegex = new Regex(@"(\w+)\s+""?([^:""]+):?([^""]*)""?");

        /// <summary>
        /// Switch options of the field
        /// </summary>
        private static Regex switchOptionsHyperlinkRegex = new Regex(@"(\w+)\s+""?([^:""]+)?([^""]*)""?");

        /// <summary>
        /// Group 1 is an optional \l switch before the target. Group 2 is the target without
        /// quotes, ending at a quote or a space.
        /// </summary>
        private static Regex hyperlinkTextRegex = new Regex(@"HYPERLINK\s+(\\l\s+)?[""]?([^""]+)(""| )");

        /// <summary>
        /// Options captures all text after the keyword and its spaces.
        /// </summary>
        private static Regex tocOptionsRegex = new Regex(@"(TOC\s+)(?<Options>.*)");

        /// <summary>
        /// Group 1 is the quoted path and Options is the text that follows it.
        /// </summary>
        private static Regex includePictureOptionsRegex = new Regex(@"INCLUDEPICTURE\s+""([^""]+)""(?<Options>.*)");

        #region Nested type: MonthValue

        /// <summary>
        /// This enum represents the month.
        /// </summary>
        internal enum MonthValue
        {
            A = 1,
            B = 2,
            C = 3,
            D = 4,
            E = 5,
            F = 6,
            G = 7,
            H = 8,
            J = 9,
            K = 10,
            M = 11,
            L = 12
        }

        #endregion

        /// <summary>
        /// The type of the field.
        /// </summary>
        private FieldType fieldType;

        /// <summary>
        /// Specifies whether this field converted to text.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private bool convertedToText;
#endif

        /// <summary>
        /// Specifies whether this field is local.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private bool isLocal;
#endif

        /// <summary>
        /// The type of the paragraph item.
        /// </summary>
        internal ParagraphItemType itemType = ParagraphItemType.Field;

        /// <summary>
        /// Specifies whether the text of field is in lowercase, uppercase, or titlecase.
        /// </summary>
        internal TextFormat textFormat;

        /// <summary>
        /// Represents the expression used as field format.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private string fieldPattern = "{0}";
#endif

        /// <summary>
        /// Represents the options of the field.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal string fieldFormatting = string.Empty;
#endif

        /// <summary>
        /// Represents the value of the field.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal string fieldValue = string.Empty;
#endif

        /// <summary>
        /// Represents the value of the text.
        /// </summary>
        private string dataFieldValue = string.Empty;

        /// <summary>
        /// Represents the field text.
        /// </summary>
        private string fieldText;

        /// <summary>
        /// Represents the index of the start position for the start text.
        /// </summary>
        private int fieldTextIndex;

        #endregion

        /// <summary>
        /// Initializes a new instance of the field class.
        /// </summary>
        /// <param name="doc">The document which this object belongs.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public WordField(WordDocument doc) : base(doc)
        {
            this.itemType = ParagraphItemType.Field;
        }
#endif

        /// <summary>
        /// Gets or sets a value specifying the format applied to the field result or convert it to text.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextFormat TextFormat
        {
            get
            {
                return this.textFormat;
            }

            set
            {
                this.textFormat = value;
                this.ResetDataFieldValue();
            }
        }
#endif

        /// <summary>
        /// Gets the node type.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public override NodeType NodeType
        {
            get
            {
                return NodeType.Field;
            }
        }
#endif

        /// <summary>
        /// Gets or sets the expression used as field format.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public string FieldPattern
        {
            get
            {
                return this.fieldPattern;
            }

            set
            {
                this.fieldPattern = value;
                this.ResetDataFieldValue();
            }
        }
#endif

        /// <summary>
        /// Gets the value of field.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public string FieldValue
        {
            get
            {
                return this.fieldValue;
            }
        }
#endif

        /// <summary>
        /// Gets or sets the type of field.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public FieldType FieldType
        {
            get
            {
                return this.fieldType;
            }

            set
            {
                this.fieldType = value;
                this.ResetDataFieldValue();
            }
        }
#endif

        /// <summary>
        /// Gets or sets a value indicating if this field is local.
        /// </summary>
        internal bool IsLocal
        {
            get
            {
                return this.isLocal;
            }

            set
            {
                this.isLocal = value;
                this.ResetDataFieldValue();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this field is converted to text.
        /// </summary>
        internal bool ConvertedToText
        {
            get
            {
                return this.convertedToText;
            }

            set
            {
                this.convertedToText = value;
                this.ResetDataFieldValue();
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the format of the field.
        /// </summary>
        internal string FieldFormatting
        {
            get
            {
                return this.fieldFormatting;
            }

            set
            {
                this.fieldFormatting = value;
                this.ResetDataFieldValue();
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the value of the field.
        /// </summary>
        internal string DataFieldValue
        {
            get
            {
                return this.dataFieldValue;
            }

            set
            {
                this.dataFieldValue = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the length of the field text.
        /// </summary>
        internal int FieldTextLength
        {
            get
            {
                return this.fieldTextIndex;
            }

            set
            {
                this.fieldTextIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the field text.
        /// </summary>
        internal string FieldText
        {
            get
            {
                return this.fieldText;
            }

            set
            {
                this.fieldText = value;
                this.ResetDataFieldValue();
            }
        }

        /// <summary>
        /// Write this class to XML stream.
        /// </summary>
        /// <param name="writer">The DocxWriter object.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
        internal override void ToXmlInternal(XmlTreeWriter writer)
        {
            base.ToXmlInternal(writer);

            writer.WriteAttribute("type", itemType);
            writer.WriteAttribute("FieldType", this.FieldType);
            writer.WriteAttribute("ConvertedToText", convertedToText);
            writer.WriteAttribute("TextFormat", textFormat);

            // Optional attributes are written only when they differ from their defaults.
            // FromXmlInternal reads them only when they are present.
            if (isLocal)
                writer.WriteAttribute("IsLocal", isLocal);
            if (fieldFormatting != string.Empty)
                writer.WriteAttribute("FieldFormatting", fieldFormatting);
            if (!(fieldValue == null || fieldValue == ""))
                writer.WriteAttribute("FieldValue", fieldValue);
        }
#endif

        /// <summary>
        /// Reads the document content.
        /// </summary>
        /// <param name="reader">The XML reader.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
        internal override void FromXmlInternal(XmlTreeReader reader)
        {
            base.FromXmlInternal(reader);

            this.fieldType = (FieldType)reader.GetEnumAttribute("FieldType", typeof(FieldType));
            this.convertedToText = reader.GetBooleanAttribute("ConvertedToText");
            // An absent attribute leaves the current value of the member. FieldType and
            // ConvertedToText are always read.
            if (reader.HasAttribute("TextFormat"))
                this.textFormat = (TextFormat)reader.GetEnumAttribute("TextFormat", typeof(TextFormat));
            if (reader.HasAttribute("IsLocal"))
                this.isLocal = reader.GetBooleanAttribute("IsLocal");
            if (reader.HasAttribute("FieldFormatting"))
                this.fieldFormatting = reader.GetAttribute("FieldFormatting");
            if (reader.HasAttribute("FieldValue"))
                this.fieldValue = reader.GetAttribute("FieldValue");
        }
#endif

        /// <summary>
        /// Parses a filed code and sets the field's properties.
        /// </summary>
        /// <param name="fieldCode">The field code</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        protected internal virtual void ParseFieldCode(string fieldCode)
        {
            this.fieldType = FieldInfoUtils.GetType(fieldCode);

            switch (this.fieldType)
            {
                case FieldType.FieldTOC:
                    //Gets the field code options.
                    fieldCode = fieldCode.Trim();
                    Match m = tocOptionsRegex.Match(fieldCode);
                    // Everything after "TOC " is kept as the options. If there is no match, the
                    // options are empty.
                    fieldFormatting = m.Groups["Options"].Value;
                    break;
                case FieldType.FieldPageRef:
                    //Gets the field value.
                    fieldCode = fieldCode.Trim();
                    m = switchOptionsRegex.Match(fieldCode);
                    // The value runs to the first colon or quote, so switches that follow the name
                    // stay in it.
                    fieldValue = m.Groups[2].Value;
                    break;
                case FieldType.FieldFormula:
                    //Gets the field value.
                    fieldCode = fieldCode.Trim();
                    // Every '=' is removed, not only the leading one.
                    fieldCode = fieldCode.Replace("=", string.Empty);
                    fieldValue = fieldCode;
                    break;
                case FieldType.FieldFillIn:
                    //Gets the field value and the field options.
                    fieldCode = fieldCode.Trim();
                    m = switchOptionsHyperlinkRegex.Match(fieldCode);
                    // Groups 2 and 3 are joined so that a prompt containing a colon is rebuilt
                    // whole. For example, FILLIN "Name: first" gives "Name" and ": first", which
                    // become "Name: first". The text is appended to the current fieldValue, which
                    // starts empty.
                    for (int i = 2, l = m.Groups.Count; i < l; i++)
                        if (m.Groups[i].Length > 0)
                            fieldValue += m.Groups[i].Value;
                    break;
                case FieldType.FieldIncludePicture:
                    //Gets the field code options.
                    fieldCode = fieldCode.Trim();
                    m = includePictureOptionsRegex.Match(fieldCode);
                    // The path is stored with its quotes, matching the form a quoted HYPERLINK
                    // target is given.
                    fieldValue = "\"" + m.Groups[1].Value + "\"";
                    // The named group Options is numbered after the unnamed group, so it is group
                    // 2. Renaming or adding groups changes this index.
                    fieldFormatting = m.Groups[2].Value;
                    break;
                case FieldType.FieldLink:
                    //Gets the field code options.
                    fieldCode = fieldCode.Trim();
                    // Every "LINK " in the code is removed, not only the keyword.
                    fieldCode = fieldCode.Replace("LINK ", string.Empty);
                    fieldValue = fieldCode;
                    break;
                case FieldType.FieldHyperlink:
                    //Gets the field code options.
                    fieldCode = fieldCode.Trim();
                    m = hyperlinkTextRegex.Match(fieldCode);
                    // When the pattern does not match, group 2 is empty and the whole code without
                    // the keyword becomes the value.
                    if (m.Groups[2].Value == string.Empty)
                        fieldValue = fieldCode.Replace("HYPERLINK", string.Empty);
                    else if (m.Groups[2].Value == @"\l")
                    {
                        fieldValue = fieldCode.Replace("HYPERLINK", string.Empty);
                        fieldValue = fieldValue.Replace(@"\l", string.Empty);
                    }
                    else fieldValue = "\"" + m.Groups[2].Value + "\"";
                    // isLocal is set when \l appears anywhere in the code, not only when it comes
                    // right after the keyword.
                    int tempHyper = fieldCode.IndexOf(@"\l");
                    if (m.Groups[1].Length > 0 || tempHyper != -1)
                    {
                        isLocal = true;
                        // fieldValue includes its quotes here. If that quoted value comes before
                        // the \l switch, the first quoted string after the switch is kept as
                        // fieldText. For example, HYPERLINK "a" \l "b" stores "\"b\"".
                        if (fieldCode.IndexOf(fieldValue) < tempHyper)
                            this.SetContentControlWidth(fieldCode, tempHyper);
                    }
                    break;
                default:
                    this.ParseField(fieldCode);
                    break;
            }
        }
#endif

        /// <summary>
        /// Converts options of field to string.
        /// </summary>
        /// <returns>The switches of the field as a string.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        protected internal virtual string ConvertSwitchesToString()
        {
            string returnText = "";
            switch (this.textFormat)
            {
                case TextFormat.Uppercase:
                    // Case switches parsed by ParseFieldFormat live in textFormat. An unspaced
                    // copy still in fieldFormatting is removed here so it is not written twice.
                    // This changes fieldFormatting without clearing DataFieldValue.
                    fieldFormatting = fieldFormatting.Replace(@"\*Upper", string.Empty);
                    returnText += @"\* Upper ";
                    break;
                case TextFormat.Lowercase:
                    fieldFormatting = fieldFormatting.Replace(@"\*Lower", string.Empty);
                    returnText += @"\* Lower ";
                    break;
                case TextFormat.FirstCapital:
                    fieldFormatting = fieldFormatting.Replace(@"\*FirstCap", string.Empty);
                    returnText += @"\* FirstCap ";
                    break;
                case TextFormat.Titlecase:
                    fieldFormatting = fieldFormatting.Replace(@"\*Caps", string.Empty);
                    returnText += @"\* Caps ";
                    break;
            }

            if (isLocal)
                returnText += @" \l";

            // Order is case switch, then \l, then the other options. For example, Uppercase with
            // local set and formatting " \h" gives "\* Upper  \l \h".
            return returnText + fieldFormatting;
        }
#endif

        /// <summary>
        /// Sets the field value.
        /// </summary>
        internal void SetFieldValue()
        {
            this.SetDateFieldValue(); 
        }

        /// <summary>
        /// Sets the date field value.
        /// </summary>
        private void SetDateFieldValue()
        {
            // One snapshot of the local time is used for every part, so the date and the time
            // shown always agree.
            DateTime dtm = DateTime.Now;
            bool indicator = false;

            string returnText = this.FieldFormatting.Trim();

            if (this.FieldFormatting.Trim() != string.Empty && returnText.Contains(@"\@"))
            {
                returnText = this.ExtractField(returnText, returnText.IndexOf(@"\@"));
                // Cut the am/pm marker off before the letters are replaced. Otherwise the 'm' in
                // "am/pm" would be read as minutes and the 'M' in "AM/PM" as months. The suffix is
                // added back afterwards by GetDateFormatText.
                returnText = this.GetdateFormat(returnText, out indicator);
                returnText = this.GetFormatYears(returnText, dtm);

                if (indicator)
                {
                    returnText = this.GetDateFormatText(returnText, dtm);
                }
            }
            else
            {
                // Without a \@ switch, the short date pattern of the current culture is used.
                returnText = dtm.ToShortDateString();
            }

            this.AssignText(returnText);
        }

        /// <summary>
        /// Parses the value of the field from the field code.
        /// </summary>
        /// <param name="fieldCode">The field code without switches.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private void ParseFieldValue(string fieldCode)
        {
            // Group 2 is the text after the keyword, up to a colon or quote. A code with only the
            // keyword matches nothing and gives an empty value.
            Match m = switchOptionsRegex.Match(fieldCode.Trim());
            if (m.Groups[2].Length == 0)
            {
                fieldValue = m.Groups[1].Value;
            }
            else
            {
                fieldValue = m.Groups[2].Value;
            }
        }
#endif

        /// <summary>
        /// Gets the argument of a switch.
        /// </summary>
        /// <param name="option">The switch text after the backslash.</param>
        /// <returns>The argument without the switch letter and the quotes.</returns>
        private static string GetSwitchArgument(string option)
        {
            // The option must not be empty, because its first character is removed.
            return option.Remove(0, 1).Trim('"');
        }

        /// <summary>
        /// Parses the value and the switches of the field.
        /// </summary>
        /// <param name="fieldCode">The field code</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        protected void ParseField(string fieldCode)
        {
            // The first part holds the keyword and the value, and each later part is one switch.
            // For example, "REF bm \h" gives "REF bm " and "h".
            string[] fieldValues = fieldCode.Split('\\');
            this.ParseFieldValue(fieldValues[0]);
            this.ParseFieldFormat(fieldValues);
        }
#endif

        /// <summary>
        /// Parses the switches of the field.
        /// </summary>
        /// <param name="fieldValues">The parts of the field code split at the backslashes.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        protected void ParseFieldFormat(string[] fieldValues)
        {
            for (int i = 1; i < fieldValues.Length; i++)
            {
                string option = fieldValues[i];
                if (option.Length > 0)
                {
                    // Only the switch letter and the quotes are removed, not spaces. So "*Upper"
                    // gives "Upper" and sets the case, while "* Upper " gives " Upper ", matches
                    // no case and is kept in fieldFormatting.
                    string argument = GetSwitchArgument(option);
                    if (option[0] == '*')
                    {
                        switch (argument)
                        {
                            case "Upper":
                                textFormat = TextFormat.Uppercase;
                                // This continue applies to the for loop, so a case switch that was
                                // recognized is kept in textFormat and is not copied into
                                // fieldFormatting.
                                continue;
                            case "Lower":
                                textFormat = TextFormat.Lowercase;
                                continue;
                            case "Caps":
                                textFormat = TextFormat.Titlecase;
                                continue;
                            case "FirstCap":
                                textFormat = TextFormat.FirstCapital;
                                continue;
                        }
                    }

                    // The backslash is put back with a leading space. The option keeps its own
                    // trailing spaces, so "h" becomes " \h".
                    fieldFormatting = fieldFormatting + " \\" + option;
                }
            }
        }
#endif

        /// <summary>
        /// Sets the width of the content control.
        /// </summary>
        /// <param name="fieldCode">The string contains the field text width.</param>
        /// <param name="range">The index of the start position for the width.</param>
        private void SetContentControlWidth(string fieldCode, int range)
        {
            // Skips the two characters of "\l" so the search starts after the switch.
            range = range + 2;
            if (fieldCode.Length > range)
            {
                string content = fieldCode.Substring(range, (fieldCode.Length - (range))).Trim();

                int firstIndex = content.IndexOf("\"");
                if (firstIndex == -1)
                {
                    return;
                }

                int lastIndex = content.IndexOf("\"", firstIndex + 1);
                if (lastIndex == -1)
                {
                    return;
                }

                // fieldText is kept with its quotes. It is assigned directly, so DataFieldValue is
                // not cleared as it would be through the FieldText setter. When no closing quote
                // exists, fieldText is left unchanged.
                this.fieldText = content.Substring(firstIndex, ((lastIndex + 1) - firstIndex));
            }
        }

        /// <summary>
        /// Sets the text of field to an empty string.
        /// </summary>
        private void ResetDataFieldValue()
        {
            // Every setter that changes what the field shows clears the cached result, unless the
            // document is set to ignore data fields.
            if (!this.Document.IgnoreDataField)
            {
                this.dataFieldValue = string.Empty;
            }
        }

        /// <summary>
        /// Removes the field format from the string.
        /// </summary>
        /// <param name="str">The source string to format.</param>
        /// <param name="formatIndex">The index of field format.</param>
        /// <returns>The formatted string.</returns>
        private string ExtractField(string str, int formatIndex)
        {
            // The + 2 drops the two characters of "\@" as well as everything before them. One pair
            // of surrounding quotes is then stripped. For example, "\@ \"dd.MM.yyyy\"" becomes
            // "dd.MM.yyyy".
            str = str.Remove(0, formatIndex + 2).Trim();
            if (str.StartsWith(@"""") && str.EndsWith(@""""))
            {
                str = str.Remove(0, str.IndexOf(@"""") + 1);
                str = str.Remove(str.LastIndexOf(@""""));
            }

            return str;
        }

        /// <summary>
        /// Removes the text before and after the date format.
        /// </summary>
        /// <param name="str">The source string to format.</param>
        /// <param name="indicator">The indicator value.</param>
        /// <returns>The formatted string.</returns>
        private string GetdateFormat(string str, out bool indicator)
        {
            indicator = false; ;
            if (str.Contains("am/pm"))
            {
                // Everything from the marker to the end is removed, so text written after "am/pm"
                // is lost. The indicator tells the caller to append AM or PM.
                str = str.Remove(str.IndexOf("am/pm"), str.Length - str.IndexOf("am/pm"));
                indicator = true;
            }

            if (str.Contains("AM/PM"))
            {
                str = str.Remove(str.IndexOf("AM/PM"), str.Length - str.IndexOf("AM/PM"));
                indicator = true;
            }

            return str;
        }

        /// <summary>
        /// Adds tine format to string.
        /// </summary>
        /// <param name="str">The source string to format.</param>
        /// <param name="dtm">The DateTime value.</param>
        /// <returns>The formatted string.</returns>
        private string GetDateFormatText(string str, DateTime dtm)
        {
            // The AM suffix is chosen for hours before noon. Any later hour gives "PM".
            if (dtm.Hour < 12)
            {
                str = str + "AM";
            }
            else
            {
                str = str + "PM";
            }

            return str;
        }

        /// <summary>
        /// Replaces the date and time format letters of the string with their values.
        /// </summary>
        /// <param name="str">The source string to format.</param>
        /// <param name="dtm">The DateTime value.</param>
        /// <returns>The formatted string.</returns>
        private string GetFormatYears(string str, DateTime dtm)
        {
            int count = 0;
            string strSub = string.Empty;

            // Each run of the same letter is counted and replaced as one unit, so "dd" and "d"
            // give different results. Lowercase 'm' means minutes and uppercase 'M' means months.
            // Any other character is copied unchanged.
            for (int i = 0; i < str.Length; )
            {
                switch (str[i])
                {
                    case 'd':
                        // The inner loop moves i past the whole run, so the outer loop has no
                        // increment of its own.
                        for (; i < str.Length && str[i] == 'd'; ++i)
                        {
                            count++;
                        }

                        strSub = this.SetDays(strSub, dtm, count);
                        count = 0;
                        break;

                    case 'M':
                        for (; i < str.Length && str[i] == 'M'; ++i)
                        {
                            count++;
                        }

                        strSub = this.SetMonths(strSub, dtm, count);
                        count = 0;
                        break;

                    case 'y':
                        for (; i < str.Length && str[i] == 'y'; ++i)
                        {
                            count++;
                        }

                        strSub = this.SetYears(strSub, dtm, count);
                        count = 0;
                        break;

                    case 'h':
                    case 'H':
                        // 'h' and 'H' count as one run. A run starting with 'h' gives the 1 to 12
                        // hour and one starting with 'H' gives the 0 to 23 hour of dtm. The
                        // helper always appends lowercase letters, so its Replace still finds
                        // them.
                        bool twelveHour = str[i] == 'h';
                        for (; i < str.Length && (str[i] == 'h' || str[i] == 'H'); ++i)
                        {
                            count++;
                        }

                        strSub = this.SetHours(
                            strSub,
                            twelveHour
                                ? new DateTime(dtm.Year, dtm.Month, dtm.Day, ((dtm.Hour + 11) % 12) + 1, dtm.Minute, dtm.Second)
                                : dtm,
                            count);
                        count = 0;
                        break;

                    case 'm':
                        for (; i < str.Length && str[i] == 'm'; ++i)
                        {
                            count++;
                        }

                        strSub = this.SetMinutes(strSub, dtm, count);
                        count = 0;
                        break;

                    case 's':
                        for (; i < str.Length && str[i] == 's'; ++i)
                        {
                            count++;
                        }

                        strSub = this.SetSeconds(strSub, dtm, count);
                        count = 0;
                        break;

                    default:
                        strSub = strSub + str[i];
                        i++;
                        break;
                }
            }

            return strSub;
        }

        /// <summary>
        /// Sets the days to the string.
        /// </summary>
        /// <param name="strSub">The source string to format.</param>
        /// <param name="dtm">The DateTime value.</param>
        /// <param name="count">The count of letters.</param>
        /// <returns>The formatted string.</returns>
        private string SetDays(string strSub, DateTime dtm, int count)
        {
            var strSource = string.Empty;
            for (var j = 0; j < count; j++)
            {
                strSource = strSource + "d";
            }

            strSub += strSource;

            switch (count)
            {
                case 1:
                    strSub = strSub.Replace(strSource, dtm.Day.ToString());
                    break;
                case 2:
                    // A two-letter run pads values below 10 with a zero. For example, day 7 gives
                    // "07", and day 12 stays "12".
                    if (Convert.ToInt16(dtm.Day.ToString()) < 10)
                    {
                        strSub = strSub.Replace(strSource, "0" + dtm.Day.ToString());
                    }
                    else
                    {
                        strSub = strSub.Replace(strSource, dtm.Day.ToString());
                    }

                    break;
                case 3:
                    // Day names come from the DayOfWeek enum name, not from the culture. "ddd"
                    // gives its first three letters, for example "Wed", and four or more letters
                    // give the full name.
                    strSub = strSub.Replace(strSource, dtm.DayOfWeek.ToString().Substring(0, 3));
                    break;
                case 4:
                    strSub = strSub.Replace(strSource, dtm.DayOfWeek.ToString());
                    break;
                default:
                    strSub = strSub.Replace(strSource, dtm.DayOfWeek.ToString());
                    break;
            }

            return strSub;
        }

        /// <summary>
        /// Sets the mounths to the string.
        /// </summary>
        /// <param name="strSub">The source string to format.</param>
        /// <param name="dtm">The DateTime value.</param>
        /// <param name="count">The count of letters.</param>
        /// <returns>The formatted string.</returns>
        private string SetMonths(string strSub, DateTime dtm, int count)
        {
            var strSource = string.Empty;
            for (var j = 0; j < count; j++)
            {
                strSource = strSource + "M";
            }

            strSub += strSource;
                  
            switch (count)
            {
                case 1:
                    strSub = strSub.Replace(strSource, dtm.Month.ToString());
                    break;
                case 2:
                    if (Convert.ToInt16(dtm.Month.ToString()) < 10)
                    {
                        strSub = strSub.Replace(strSource, "0" + dtm.Month.ToString());
                    }
                    else
                    {
                        strSub = strSub.Replace(strSource, dtm.Month.ToString());
                    }

                    break;
                case 3:
                    strSub =
                        strSub.Replace(
                            strSource,
                            CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(dtm.Month));
                    break;
                case 4:
                    strSub =
                        strSub.Replace(
                            strSource, CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(dtm.Month));
                    break;
                default:
                    strSub =
                        strSub.Replace(
                            strSource, CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(dtm.Month));
                    break;
            }

            return strSub;
        }

        /// <summary>
        /// Sets the years to the string.
        /// </summary>
        /// <param name="strSub">The source string to format.</param>
        /// <param name="dtm">The DateTime value.</param>
        /// <param name="count">The count of letters.</param>
        /// <returns>The formatted string.</returns>
        private string SetYears(string strSub, DateTime dtm, int count)
        {
            var strSource = string.Empty;
            for (var j = 0; j < count; j++)
            {
                strSource = strSource + "y";
            }

            strSub += strSource;
                        
            switch (count)
            {
                case 1:
                    // "y" and "yy" both keep the last two digits and "yyyy" keeps all of them. For
                    // example, year 2024 gives "24" or "2024". This assumes a four-digit year.
                    strSub = strSub.Replace(strSource, dtm.Year.ToString().Remove(0, 2));
                    break;
                case 2:
                    strSub = strSub.Replace(strSource, dtm.Year.ToString().Remove(0, 2));
                    break;
                case 4:
                    strSub = strSub.Replace(strSource, dtm.Year.ToString());
                    break;
                default:
                    strSub = strSub.Replace(strSource, dtm.Year.ToString());
                    break;
            }

            return strSub;
        }

        /// <summary>
        /// Sets the hours to the string.
        /// </summary>
        /// <param name="strSub">The source string to format.</param>
        /// <param name="dtm">The DateTime value.</param>
        /// <param name="count">The count of letters.</param>
        /// <returns>The formatted string.</returns>
        private string SetHours(string strSub, DateTime dtm, int count)
        {
            var strSource = string.Empty;
            for (var j = 0; j < count; j++)
            {
                strSource = strSource + "h";
            }
                       
            strSub += strSource;

            switch (count)
            {
                case 1:
                    strSub = strSub.Replace(strSource, dtm.Hour.ToString());
                    break;
                case 2:
                    if (Convert.ToInt16(dtm.Hour.ToString()) < 10)
                    {
                        strSub = strSub.Replace(strSource, "0" + dtm.Hour.ToString());
                    }
                    else
                    {
                        strSub = strSub.Replace(strSource, dtm.Hour.ToString());
                    }

                    break;
                default:
                    strSub = strSub.Replace(strSource, dtm.Hour.ToString());
                    break;
            }

            return strSub;
        }

        /// <summary>
        /// Sets the minutes to the string.
        /// </summary>
        /// <param name="strSub">The source string to format.</param>
        /// <param name="dtm">The DateTime value.</param>
        /// <param name="count">The count of letters.</param>
        /// <returns>The formatted string.</returns>
        private string SetMinutes(string strSub, DateTime dtm, int count)
        {
            var strSource = string.Empty;
            for (var j = 0; j < count; j++)
            {
                strSource = strSource + "m";
            }

            strSub += strSource;
            
            switch (count)
            {
                case 1:
                    strSub = strSub.Replace(strSource, dtm.Minute.ToString());
                    break;
                case 2:
                    if (Convert.ToInt16(dtm.Minute.ToString()) < 10)
                    {
                        strSub = strSub.Replace(strSource, "0" + dtm.Minute.ToString());
                    }
                    else
                    {
                        strSub = strSub.Replace(strSource, dtm.Minute.ToString());
                    }

                    break;
                default:
                    strSub = strSub.Replace(strSource, dtm.Minute.ToString());
                    break;
            }

            return strSub;
        }

        /// <summary>
        /// Sets the seconds to the string.
        /// </summary>
        /// <param name="strSub">The source string to format.</param>
        /// <param name="dtm">The DateTime value.</param>
        /// <param name="count">The count of letters.</param>
        /// <returns>The formatted string.</returns>
        private string SetSeconds(string strSub, DateTime dtm, int count)
        {
            string strSource = string.Empty;
            for (var j = 0; j < count; j++)
            {
                strSource = strSource + "s";
            }

            strSub += strSource;

            switch (count)
            {
                case 1:
                    strSub = strSub.Replace(strSource, dtm.Second.ToString());
                    break;
                case 2:
                    if (Convert.ToInt16(dtm.Second.ToString()) < 10)
                    {
                        strSub = strSub.Replace(strSource, "0" + dtm.Second.ToString());
                    }
                    else
                    {
                        strSub = strSub.Replace(strSource, dtm.Second.ToString());
                    }

                    break;
                default:
                    strSub = strSub.Replace(strSource, dtm.Second.ToString());
                    break;
            }

            return strSub;
        }

        /// <summary>
        /// Sets the text to the field.
        /// </summary>
        /// <param name="str">The source string to format.</param>
        private void AssignText(string str)
        {
            Paragraph paragraph = this.OwnerParagraph;
            int idx = this.GetFieldIndex();

            // The field item must be followed by a field separator and then a TextRange. If either
            // is missing, the paragraph is left unchanged.
            ParagraphItem paragraphItem = paragraph.Items[++idx];
            if (paragraphItem is FieldMark && (paragraphItem as FieldMark).Type == FieldMarkType.FieldSeparator)
            {
                paragraphItem = paragraph.Items[++idx];
                if (paragraphItem is TextRange)
                {
                    (paragraphItem as TextRange).Text = str;

                    // Runs after the first one are removed so the result is held in a single run.
                    // The loop stops at the first item that is not a TextRange, so such an item
                    // must follow the result.
                    while (paragraph.Items[idx + 1] is TextRange)
                    {
                        paragraph.Items.Remove(paragraph.Items[idx + 1]);
                    }
                }
            }
        }
    }
}
