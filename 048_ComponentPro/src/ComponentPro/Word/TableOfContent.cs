namespace ComponentPro.Word
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Text.RegularExpressions;

    #endregion

    /// <summary>
    /// Specifies a table of contents in MS Word doc.
    /// </summary>
    public partial class TableOfContent : ParagraphItem, IWidgetLayoutInfo, ISpacingInfo
    {
        #region Enums, Variables and Constants

        /// <summary>
        /// Specifies the default upper heading level.
        /// </summary>
        private const int DefaultUpperHeadingLevel = 3;

        /// <summary>
        /// Specifies the default lower heading level.
        /// </summary>
        private const int DefaultLowerHeadingLevel = 1; //'h'

        /// <summary>
        /// Specifies the character 'o' of the TOC schema
        /// </summary>
        private const char OutlineSwitch = 'o';

        /// <summary>
        /// Specifies the character 'h' of the TOC schema
        /// </summary>
        private const char HyperlinkSwitch = 'h';

        /// <summary>
        /// Specifies the character 'n' of the TOC schema
        /// </summary>
        private const char NoPageNumbersSwitch = 'n';

        /// <summary>
        /// Specifies the character 'p' of the TOC schema
        /// </summary>
        private const char SeparatorSwitch = 'p';

        /// <summary>
        /// Specifies the character 'u' of the TOC schema
        /// </summary>
        private const char OutlineLevelsSwitch = 'u';

        /// <summary>
        /// Specifies the character 'f' of the TOC schema
        /// </summary>
        private const char EntryFieldsSwitch = 'f';

        /// <summary>
        /// Specifies the character 't' of the TOC schema
        /// </summary>
        private const char StylesSwitch = 't';

        /// <summary>
        /// Specifies the <see cref="WordField"/> that holds the TOC field.
        /// </summary>
        private WordField tocField;

        /// <summary>
        /// Flag indicating whether to use '<see cref="TableEntry"/> to build the table of content.
        /// </summary>
        private bool useTableEntryFields = false;

        /// <summary>
        /// Specified table id.
        /// </summary>
        private string tableId;

        /// <summary>
        /// If true, than heading styles ('HeadingN') will be used to build the table of content.
        /// </summary>
        private bool useHeadingStyles = true;

        /// <summary>
        /// Indicates from which heading level the table of content entries are included. The default value is 3 (Heading3).
        /// </summary>
        private int upperHeadingLevel = 3;

        /// <summary>
        /// Indicates the smallest (lowest) heading level included in the table of content. The default value is 1 (Heading1).
        /// </summary>
        private int lowerHeadingLevel = 1;

        /// <summary>
        /// Indicates whether page numbers in the table of content right align. The default value is 'true'.
        /// </summary>
        private bool rightAlignPageNumbers = true;

        /// <summary>
        /// Specifies whether to include hyperlinks in the table of contents.
        /// </summary>
        private bool useHyperlinks = true;

        /// <summary>
        /// Specifies whether paragraphs with outline levels are used.
        /// </summary>
        private bool useOutlineLevels = false;

        /// <summary>
        /// Specifies whether the page numbers are included.
        /// </summary>
        private bool includePageNumbers = true;

        /// <summary>
        /// Holds the paragraph style assigned to each level.
        /// </summary>
        private Dictionary<int, ParagraphStyle> levelStyles;

        /// <summary>
        /// Specifies whether the parameters are changed.
        /// </summary>
        private bool parametersChanged = false;

        /// <summary>
        /// Specifies whether the initial parameters are analyzed.
        /// </summary>
        private bool parametersAnalyzed = false;

        /// <summary>
        /// Specifies the separator
        /// </summary>
        private string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

        /// <summary>
        /// Holds the style names used to collect the entries, by level.
        /// </summary>
        private Dictionary<int, string> headingStyleNames;

        /// <summary>
        /// Holds the page number information
        /// </summary>
        private List<int> pageNumbers;

        /// <summary>
        /// Specifies the start number for the bookmarks.
        /// </summary>
        private int bookmarkCounter = 0;

        /// <summary>
        /// Specifies where the table of content is placed.
        /// </summary>
        private Paragraph outputParagraph;

        /// <summary>
        /// Specifies a list with the custom list styles.
        /// </summary>
        private Dictionary<string, Dictionary<int, int>> listNumbering;

        /// <summary>
        /// Specifies a list with the custom list styles.
        /// </summary>
        private HybridDictionary listItems;
        #endregion

        #region Properties

        /// <summary>
        /// Indicates whether to use built-in heading styles, styles defined in the document as heading styles, or 
        /// custom styles. The default value is 'true'.
        /// </summary>
        public bool UseHeadingStyles
        {
            get
            {
                EnsureAnalyzed(); // Analyzes the properties.
                return useHeadingStyles;
            }
            set
            {
                MarkChanged(); // Must change the value.
                useHeadingStyles = value;
            }
        }

        /// <summary>
        /// Specifies from which heading level the table of content entries are included. The default value is 3 (Heading3).
        /// </summary>
        public int UpperHeadingLevel
        {
            get
            {
                EnsureAnalyzed(); // Analyzes the properties.
                return upperHeadingLevel;
            }
            set
            {
                CheckLevel("UpperHeadingLevel", value); // Checks the value.
                MarkChanged(); // Must change the value.
                upperHeadingLevel = value;
            }
        }

        /// <summary>
        /// Specifies the smallest (lowest) heading level included in the table of content. The default value is 1 (Heading1).
        /// </summary>
        public int LowerHeadingLevel
        {
            get
            {
                EnsureAnalyzed(); // Analyzes the properties.
                return lowerHeadingLevel;
            }
            set
            {
                CheckLevel("LowerHeadingLevel", value); // Checks the value.
                MarkChanged(); // Must change the value.
                lowerHeadingLevel = value;
            }
        }

        /// <summary>
        /// Indicates whether to use '<see cref="TableEntry"/> to build the table of content.
        /// </summary>
        public bool UseTableEntryFields
        {
            get
            {
                return useTableEntryFields; // No need to change the value.
            }
            set
            {
                MarkChanged(); // Must change the value.
                useTableEntryFields = value;
            }
        }


        /// <summary>
        /// Specifies the table id.
        /// </summary>
        public string TableID
        {
            get
            {
                return tableId; // No need to change the value.
            }
            set
            {
                MarkChanged(); // Must change the value.
                tableId = value;
            }
        }

        /// <summary>
        /// Specifies whether to right align page numbers in the table of contents.
        /// </summary>
        public bool RightAlignPageNumbers
        {
            get
            {
                EnsureAnalyzed(); // Analyzes the properties.
                return rightAlignPageNumbers;
            }
            set
            {
                MarkChanged(); // Must change the value.
                rightAlignPageNumbers = value;
            }
        }

        /// <summary>
        /// Specifies whether the page numbers are included.
        /// </summary>
        public bool IncludePageNumbers
        {
            get
            {
                EnsureAnalyzed(); // Analyzes the properties.
                return includePageNumbers;
            }
            set
            {
                MarkChanged(); // Must change the value.
                includePageNumbers = value;
            }
        }
        /// <summary>
        /// Specifies whether to include hyperlinks in the table of contents. The default value is 'true'.
        /// </summary>
        public bool UseHyperlinks
        {
            get
            {
                EnsureAnalyzed(); // Analyzes the properties.
                return useHyperlinks;
            }
            set
            {
                MarkChanged(); // Must change the value.
                useHyperlinks = value;
            }
        }
        /// <summary>
        /// Specifies whether to include paragraphs formatted with a custom outline level.
        /// </summary>
        public bool UseOutlineLevels
        {
            get
            {
                EnsureAnalyzed(); // Analyzes the properties.
                return useOutlineLevels;
            }
            set
            {
                MarkChanged(); // Must change the value.
                useOutlineLevels = value;
            }
        }

        /// <summary>
        /// Gets node type.
        /// </summary>
        public override NodeType NodeType
        {
            get { return NodeType.TOC; }
        }
        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets or sets the internal field.
        /// </summary>
        internal string c_QFX
        {
            get
            {
                return tocField.FieldPattern;
            }
            set
            {
                tocField.FieldPattern = value;
            }
        }

        /// <summary>
        /// Gets the actual field associated with the document.
        /// </summary>
        internal WordField c_K2W
        {
            get
            {
                return this.tocField;
            }
        }

        /// <summary>
        /// Gets the properties for each level.
        /// </summary>
        internal Dictionary<int, ParagraphStyle> c_O50
        {
            get
            {
                if (levelStyles == null)
                {
                    levelStyles = new Dictionary<int, ParagraphStyle>();
                }
                return levelStyles;
            }
        }

        /// <summary>
        /// Gets the style names used to collect the entries, by level.
        /// </summary>
        private Dictionary<int, string> HeadingStyleNames
        {
            get
            {
                if (headingStyleNames == null)
                {
                    headingStyleNames = new Dictionary<int, string>();
                }
                return headingStyleNames;
            }
        }

        /// <summary>
        /// Gets or sets the page numbers of the entries.
        /// </summary>
        private List<int> PageNumbers
        {
            get
            {
                if (pageNumbers == null)
                {
                    pageNumbers = new List<int>();
                }
                return pageNumbers;
            }
            set
            {
                pageNumbers = value;
            }
        }

        /// <summary>
        /// Gets the output paragraph for the preparing of table of contents.
        /// </summary>
        private Paragraph OutputParagraph
        {
            get
            {
                if (outputParagraph == null)
                {
                    outputParagraph = OwnerParagraph;
                }
                return outputParagraph;
            }
        }

        /// <summary>
        /// Gets the list numbering state of the list items.
        /// </summary>
        internal HybridDictionary ListNumberingState
        {
            get
            {
                if (listItems == null)
                {
                    listItems = new HybridDictionary();
                }
                return listItems;
            }
        }

        /// <summary>
        /// Gets the list structure for numbering items
        /// </summary>
        private Dictionary<string, Dictionary<int, int>> ListNumbering
        {
            get
            {
                if (listNumbering == null)
                {
                    listNumbering = new Dictionary<string, Dictionary<int, int>>();
                }
                return listNumbering;
            }
        }
        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TableOfContent"/> class.
        /// </summary>
        /// <param name="doc"><see cref="WordDocument"/> this <see cref="TableOfContent"/> belongs to.</param>
        public TableOfContent(WordDocument doc)
            : base(doc)
        {
            this.tocField = new WordField(doc);
            this.tocField.FieldType = FieldType.FieldTOC;
            this.tableId = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableOfContent"/> class.
        /// </summary>
        /// <param name="doc"><see cref="WordDocument"/> this <see cref="TableOfContent"/> belongs to.</param>
        /// <param name="switches">A string containing a switch.</param>
        public TableOfContent(WordDocument doc, string switches)
            : this(doc)
        {
            this.c_K2W.FieldPattern = switches;
            this.AnalyzeSwitches(); // Analyzes the properties.
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the specified level to the style of the specified name.
        /// The style names are identical to the word style file.
        /// </summary>
        /// <param name="levelNumber">The level that the specified style name is assigned to. The value is
        /// greater than 1 and smaller than 10.</param>
        /// <param name="styleName">The style's string representation that the specified style name is 
        /// assigned to.</param>
        /// <exception cref="ArgumentOutOfRangeException">The value of levelNumber is smaller than 1 or greater than 9.</exception>
        /// <exception cref="ArgumentNullException">The styleName is null.</exception>
        public void SetTOCLevelStyle(int levelNumber, string styleName)
        {
            CheckLevel("levelNumber", levelNumber); // Checks the argument.
            SetLevelStyle(levelNumber, styleName, true); // Sets the value.
        }

        /// <summary>
        /// Gets the style name of the specified level. 
        /// </summary>
        /// <param name="levelNumber">The level number.</param>
        /// <returns>The name of the paragraph style assigned to the specified level.</returns>
        public string GetTOCLevelStyle(int levelNumber)
        {
            // The range check reads the fields after the switches are parsed.
            AnalyzeSwitches();
            if (levelNumber < lowerHeadingLevel || levelNumber > upperHeadingLevel)
            {
                throw new ArgumentException("Level index must be >= LowerHeadingLevel and <= UpperHeadingLevel");
            }
            ParagraphStyle style = null;
            if (!c_O50.ContainsKey(levelNumber))
            {
                // The level is cast straight to a style identifier, so levels 1 to 9 must map to
                // the built-in heading styles.
                StyleIdentifier builtInStyle = (StyleIdentifier)(levelNumber);
                style = GetBuiltinParagraphStyle(builtInStyle);
            }
            else
            {
                style = c_O50[levelNumber];
            }
            return style.Name;
        }

        /// <summary>
        /// Reads the properties from the field switches.
        /// </summary>
        private void AnalyzeSwitches()
        {
            // The parameters are not changed...
            if (parametersAnalyzed)
            {
                return;
            }
            string tocContent = this.c_K2W.FieldPattern;
            // Splitting on backslash gives one token per switch. The first character of each token
            // is the switch letter.
            string[] fieldTokens = tocContent.Split(new char[] { '\\' });
            for (int i = 0, ocount = fieldTokens.Length; i < ocount; i++)
            {
                string token = fieldTokens[i];
                if (token.Length == 0)
                {
                    continue;
                }
                switch (token[0])
                {
                    case 'g':   // format of page numbers (ignored)
                    case 'q':   // format of page numbers (ignored)
                    case 'r':   // format of page numbers (ignored)
                    case 's':   // format of page numbers (ignored)
                        break;
                    case TableOfContent.OutlineSwitch:   // uses heading styles ...
                        useHeadingStyles = true;
                        ParseOutlineSwitch(token);
                        break;
                    case TableOfContent.HyperlinkSwitch:   // properties of hyperlinks ...
                        useHyperlinks = true;
                        break;
                    case TableOfContent.NoPageNumbersSwitch:   // omits the page numbers ...
                        includePageNumbers = false;
                        break;
                    case TableOfContent.SeparatorSwitch:    // omits the tab leader between the entry and the page number ...
                        rightAlignPageNumbers = false;
                        break;
                    case TableOfContent.OutlineLevelsSwitch:   // uses paragraphs with the outline levels ...
                        useOutlineLevels = true;
                        break;
                    case TableOfContent.EntryFieldsSwitch:   // uses entry fields in the document instead of style names and outline level format ...
                        ParseEntryFieldsSwitch(token);
                        break;
                    case TableOfContent.StylesSwitch:    // uses customized styles for the table of content  ...
                        ParseStylesSwitch(token);
                        break;
                    default:
                        break;
                }
            }
            parametersAnalyzed = true;
        }

        /// <summary>
        /// Gets the built-in paragraph style, adding it to the document if missing.
        /// </summary>
        private ParagraphStyle GetBuiltinParagraphStyle(StyleIdentifier builtInStyle)
        {
            string name = Style.GetBuiltInStyleName(builtInStyle);
            ParagraphStyle paragraphStyle = this.c_U7Q.Styles.FindByName(name, StyleType.ParagraphStyle)
                as ParagraphStyle;
            if (paragraphStyle == null)
            {
                ParagraphStyle style = (ParagraphStyle)Style.CreateBuiltinStyle(builtInStyle, c_U7Q);
                this.c_U7Q.Styles.Add(style);
                paragraphStyle = style;
            }
            return paragraphStyle;
        }

        /// <summary>
        /// Assigns the built-in styles to the levels 1 to 9.
        /// </summary>
        private void InitializeLevelStyles()
        {
            for (int i = 1; i < 10; i++)
            {
                StyleIdentifier identifier = (StyleIdentifier)(i);
                c_O50.Add(i, GetBuiltinParagraphStyle(identifier));
            }
        }

        /// <summary>
        /// Rebuilds the field switches from the properties.
        /// </summary>
        internal void c_J2W()
        {
            // The parameters are not changed...
            if (!parametersChanged)
            {
                return;
            }
            // The parameters are changed...
            this.c_K2W.FieldPattern = string.Empty;
            if (useHeadingStyles)
            {
                AppendOutlineSwitch();
            }
            this.AppendStylesSwitch();
            this.AppendNoPageNumbersSwitch();
            this.AppendSeparatorSwitch();
            this.AppendEntryFieldsSwitch();
            this.AppendHyperlinkSwitch();
            this.AppendOutlineLevelsSwitch();
            this.parametersAnalyzed = true;
        }

        /// <summary>
        /// Appends the heading levels switch.
        /// </summary>
        private void AppendOutlineSwitch()
        {
            // Writes the levels as a quoted range, for example \o "1-3".
            string r = string.Format("\\o \"{0}-{1}\" ", this.lowerHeadingLevel, this.upperHeadingLevel);
            this.c_K2W.FieldPattern += r;
        }

        /// <summary>
        /// Appends the hyperlinks switch.
        /// </summary>
        private void AppendHyperlinkSwitch()
        {
            if (this.useHyperlinks)
            {
                this.c_K2W.FieldPattern += "\\h \\z ";
            }
        }

        /// <summary>
        /// Appends the switch omitting page numbers.
        /// </summary>
        private void AppendNoPageNumbersSwitch()
        {
            if (!this.includePageNumbers)
            {
                this.c_K2W.FieldPattern += ("\\" + NoPageNumbersSwitch + " ");
            }
        }

        /// <summary>
        /// Appends the separator switch.
        /// </summary>
        private void AppendSeparatorSwitch()
        {
            if (!this.rightAlignPageNumbers)
            {
                this.c_K2W.FieldPattern += ("\\" + SeparatorSwitch + " \" \" ");
            }
        }

        /// <summary>
        /// Appends the outline levels switch.
        /// </summary>
        private void AppendOutlineLevelsSwitch()
        {
            if (this.useOutlineLevels)
            {
                this.c_K2W.FieldPattern += ("\\" + OutlineLevelsSwitch + " ");
            }
        }

        /// <summary>
        /// Appends the entry fields switch.
        /// </summary>
        private void AppendEntryFieldsSwitch()
        {
            if (this.useTableEntryFields)
            {
                // The table id is appended with no space or quotes of its own.
                this.c_K2W.FieldPattern += ("\\" + EntryFieldsSwitch + " " + tableId);
            }
        }

        /// <summary>
        /// Appends the custom styles switch.
        /// </summary>
        private void AppendStylesSwitch()
        {
            if (this.levelStyles == null || this.levelStyles.Count == 0)
            {
                return;
            }
            this.c_K2W.FieldPattern += ("\\" + StylesSwitch + " \"");
            for (int i = lowerHeadingLevel; i <= upperHeadingLevel; i++)
            {
                // Only levels whose style differs from the default name at that index are written.
                // The pairs are written as name, separator, level, separator.
                if (this.c_O50.ContainsKey(i) && Style.TocStyleNames.c_PM3[i] != c_O50[i].Name)
                {
                    this.c_K2W.FieldPattern += (this.c_O50[i].Name + separator + i + separator);
                }
            }
            this.c_K2W.FieldPattern += ("\"");
        }

        /// <summary>
        /// Reads the heading levels from the switch.
        /// </summary>
        /// <param name="token">The switch text.</param>
        private void ParseOutlineSwitch(string token)
        {
            Regex regEx = new Regex("[0-9]");
            MatchCollection matchs = regEx.Matches(token);
            if (matchs.Count == 2)
            {
                // Exactly two single digits are required, so a range such as "1-10" leaves the
                // levels as they are.
                this.lowerHeadingLevel = int.Parse(matchs[0].Groups[0].Value);
                this.upperHeadingLevel = int.Parse(matchs[1].Groups[0].Value);
            }
        }

        /// <summary>
        /// Reads the separator switch.
        /// </summary>
        /// <param name="token">The switch text.</param>
        private void ParseSeparatorSwitch(string token)
        {
            Regex regEx = new Regex("[\"][ ][\"]");
            Match match = regEx.Match(token);
            if (match.Captures.Count == 1)
            {
                this.rightAlignPageNumbers = false;
            }
        }

        /// <summary>
        /// Reads the entry fields switch.
        /// </summary>
        /// <param name="token">The switch text.</param>
        private void ParseEntryFieldsSwitch(string token)
        {
            this.useTableEntryFields = true;
            this.tableId = token.Substring(1, token.Length - 1);
        }

        /// <summary>
        /// Reads the custom styles switch.
        /// </summary>
        /// <param name="token">The switch text.</param>
        private void ParseStylesSwitch(string token)
        {
            char sep = this.separator.ToCharArray()[0];
            // Takes the text between the first pair of quotes. The parts alternate as style name
            // and then level, and an unpaired last part is ignored.
            string[] tokens = token.Split('"')[1].Split(sep);
            int level = -1;
            for (int i = 0, ocount = tokens.Length; i + 1 < ocount; i += 2)
            {
                level = int.Parse(tokens[i + 1]);
                this.SetLevelStyle(level, tokens[i], false);
            }
            if (this.c_O50.Count > 0)
            {
                this.useHeadingStyles = false;
            }
            // Styles read from the switch itself do not count as a change that needs the switches
            // rebuilt.
            this.parametersChanged = false;
        }

        /// <summary>
        /// Tells that parameters must be changed.
        /// </summary>
        private void MarkChanged()
        {
            this.AnalyzeSwitches();
            this.parametersChanged = true;
        }

        /// <summary>
        /// Tells that parameters must be analyzed.
        /// </summary>
        private void EnsureAnalyzed()
        {
            this.AnalyzeSwitches();
        }

        /// <summary>
        /// Sets the specified level to the style of the specified name.
        /// The style names are identical to the word style file.
        /// </summary>
        /// <param name="levelNumber">The level that the specified style name is assigned to. The value is
        /// greater than 1 and smaller than 10.</param>
        /// <param name="styleName">The style name that the specified level is assigned to.</param>
        /// <param name="markChanged">Whether the field switches must be rebuilt.</param>
        private void SetLevelStyle(int levelNumber, string styleName, bool markChanged)
        {
            if (markChanged)
            {
                this.MarkChanged(); // Must change the value.
            }

            StyleIdentifier builtInStyle = Style.NameToBuiltIn(styleName);
            ParagraphStyle paraStyle = this.c_U7Q.Styles.FindByName(styleName, StyleType.ParagraphStyle)
                as ParagraphStyle;

            ParagraphStyle para = this.c_U7Q.Styles.FindByName(styleName.ToLower(), StyleType.ParagraphStyle)
                as ParagraphStyle;

            // A missing style is created only when the name is a built-in one and no lowercase
            // match exists either.
            if (paraStyle != null || builtInStyle != StyleIdentifier.User)
            {
                if (paraStyle == null && para == null)
                {
                    paraStyle = (ParagraphStyle)Style.CreateBuiltinStyle(builtInStyle, c_U7Q);
                    this.c_U7Q.Styles.Add(paraStyle);
                }
            }
            if (paraStyle != null)
            {
                this.c_O50[levelNumber] = paraStyle;
            }
            else if (para != null)
            {
                this.c_O50[levelNumber] = para;
            }
        }

        /// <summary>
        /// Checks the specified argument was valid.
        /// </summary>
        /// <param name="paramName">Parameter name.</param>
        /// <param name="levelNumber">Level number.</param>
        /// <exception cref="ArgumentOutOfRangeException">If the level number is smaller than 1 or greater than 9.</exception>
        private void CheckLevel(string paramName, int levelNumber)
        {
            // Valid levels are 1 to 9 inclusive.
            if (levelNumber < 1 || levelNumber > 9)
            {
                throw new ArgumentOutOfRangeException(paramName, "Level number value must be greater than 1 and smaller than 10.");
            }
        }

        /// <summary>
        /// Builds the table of contents in the document.
        /// </summary>
        internal void BuildTableOfContents()
        {
            // Creats a list of heading styles. There will be the heading
            // styles on which the TOC will be based.
            this.HeadingStyleNames.Clear();
            if (this.c_O50.Count > 0 && !this.UseHeadingStyles)
            {
                foreach (KeyValuePair<int, ParagraphStyle> kvPair in c_O50)
                {
                    HeadingStyleNames.Add(kvPair.Key, kvPair.Value.Name);
                }
            }
            else
            {
                string heading = "heading ";
                for (int i = this.lowerHeadingLevel; i <= this.upperHeadingLevel; i++)
                {
                    this.HeadingStyleNames.Add(i, heading + i.ToString());
                }
            }
            this.RemoveExistingEntries(); // Removes the existing T.O.C.
            this.RemoveTocBookmarks(); // Removes the previously created bookmarks.

            // Gets the list of the output paragraphs...
            this.ProcessSections(); // Updates the list.

            if (this.IncludePageNumbers)
            {
                DocumentLayouter pageNumberImpl = new DocumentLayouter();
                pageNumberImpl.c_RK3 = this.HeadingStyleNames;
                pageNumberImpl.IncludeTocEntries = this.UseTableEntryFields;
                // The page numbers come back in entry order from a separate computation over the
                // same styles.
                this.PageNumbers = pageNumberImpl.FindPageNumbers(this.Document);
                this.UpdatePageNumbers();
            }
        }

        /// <summary>
        /// Collects the entries of all sections.
        /// </summary>
        private void ProcessSections()
        {
            WordDocument doc = this.Document;
            foreach (Section section in doc.Sections)
            {
                this.ProcessBody(section.Body);
            }
        }

        /// <summary>
        /// Collects the entries of the specified body.
        /// </summary>
        /// <param name="contentParent">The body to process.</param>
        private void ProcessBody(Body contentParent)
        {
            for (int j = 0; j < contentParent.c_FTD.Count; j++)
            {
                if (contentParent.c_FTD[j] is Paragraph)
                {
                    Paragraph paragraph = contentParent.c_FTD[j] as Paragraph;
                    this.ProcessParagraph(paragraph);
                    // Processing can split the paragraph and insert paragraphs after it. The index
                    // is re-read so the loop resumes right after this one.
                    j = contentParent.c_FTD.IndexOf(paragraph);
                }
                else if (contentParent.c_FTD[j] is Table)
                {
                    Table table = contentParent.ChildNodes[j] as Table;
                    this.ProcessTable(table);
                }
            }
        }

        /// <summary>
        /// Collects the entries of the cells of the specified table.
        /// </summary>
        /// <param name="table">The table to process.</param>
        private void ProcessTable(Table table)
        {
            for (int n = 0; n < table.Rows.Count; n++)
            {
                TableRow row = table.Rows[n];
                for (int o = 0; o < row.Cells.Count; o++)
                {
                    TableCell cell = row.Cells[o];
                    ProcessBody(cell);
                }
            }
        }

        /// <summary>
        /// Creates the entries for the specified paragraph.
        /// </summary>
        /// <param name="paragraph">The paragraph to process.</param>
        private void ProcessParagraph(Paragraph paragraph)
        {
            if (this.IsHeadingStyle(paragraph.StyleName))
            {
                this.SplitParagraphBreaks(paragraph);
                if (!string.IsNullOrEmpty(paragraph.Text))
                {
                    int range = 0;
                    foreach (ParagraphItem item in paragraph.Items)
                    {
                        if (item is TextRange && (item as TextRange).Text != "\t")
                        {
                            // Inside the owner paragraph, the "TOC" code run is skipped so the
                            // bookmark starts at real heading text.
                            if (this.OwnerParagraph != paragraph || (!(((item as TextRange).Text == "TOC"))))
                            {
                                range = paragraph.Items.IndexOf(item);
                                break;
                            }
                        }
                    }
                    // The end index passed in is replaced after the entry is created: a heading
                    // bookmark always ends after the paragraph's last item.
                    this.AddBookmark(paragraph, null, range, paragraph.Items.Count + 1);
                }

            }
            List<int> indices = new List<int>();
            for (int i = 0; i < paragraph.Items.Count; i++)
            {
                if (paragraph.Items[i] is TextBox)
                {
                    TextBox textBox = paragraph.Items[i] as TextBox;
                    this.ProcessBody(textBox.Body);
                }
                else if (paragraph.Items[i] is WordField)
                {
                    WordField field = paragraph.Items[i] as WordField;
                    if (field.FieldType == FieldType.FieldTOCEntry && this.UseTableEntryFields)
                    {
                        indices.Add(i);
                    }
                }
            }
            for (int i = 0; i < indices.Count; i++)
            {
                // Each earlier bookmark added a start and an end item, so the field index shifts
                // by two for every bookmark already inserted. For example, fields at 3 and 7
                // become 3 and 9.
                int index = indices[i] + i * 2;
                // The bookmark ends two places after its start, so it spans the start item and the
                // entry field.
                this.AddBookmark(paragraph, paragraph.Items[index] as WordField, index, index + 2);
            }
        }

        /// <summary>
        /// Splits the paragraph at tabs and line breaks.
        /// </summary>
        /// <param name="paragraph">The paragraph to split.</param>
        private void SplitParagraphBreaks(Paragraph paragraph)
        {
            if (paragraph.Text.Contains("\t") || paragraph.Text.Contains("\n") || paragraph.Text.Contains("\r"))
            {
                for (int k = 0; k < paragraph.Items.Count; k++)
                {
                    if (paragraph.Items[k] is TextRange)
                    {
                        TextRange range = paragraph.Items[k] as TextRange;
                        // Lone tab runs are left whole. Only runs with a tab among other text are
                        // split.
                        if (range.Text != "\t" && range.Text.Contains("\t"))
                        {
                            this.SplitAtTab(range);
                        }
                        if (range.Text.Contains("\n"))
                        {
                            this.SplitAtBreak(range, "\n");
                            // Only the first break is handled. The text after it now sits in a new
                            // paragraph that the body loop will reach next.
                            return;
                        }
                        else if (range.Text.Contains("\r"))
                        {
                            this.SplitAtBreak(range, "\r");
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits the text range at the first tab.
        /// </summary>
        /// <param name="textRange">The text range to split.</param>
        private void SplitAtTab(TextRange textRange)
        {
            Paragraph para = textRange.OwnerParagraph;
            string sOR = textRange.Text;
            int iIndex = sOR.IndexOf("\t");
            int ky = para.Items.IndexOf(textRange);
            string txtAfterTab = sOR.Substring(iIndex + 1);
            TextRange range = textRange.Clone() as TextRange;
            if (iIndex > 0)
            {
                // The tab stays at the front of the cloned run, which holds the text from the tab
                // onward.
                range.Text = sOR.Substring(iIndex);
                textRange.Text = sOR.Substring(0, iIndex);
            }
            else if (txtAfterTab != string.Empty)
            {
                range.Text = txtAfterTab;
                textRange.Text = "\t";
            }
            // When the tab is the only character, the clone keeps the whole text, so the run
            // appears twice.
            para.Items.Insert(ky + 1, range);
        }

        /// <summary>
        /// Splits the paragraph at the first break in the text range.
        /// </summary>
        /// <param name="textRange">The text range holding the break.</param>
        /// <param name="breakText">The break text.</param>
        private void SplitAtBreak(TextRange textRange, string breakText)
        {
            Paragraph para = textRange.OwnerParagraph;
            string str = textRange.Text;
            int myIndex = str.IndexOf(breakText);
            int ky = para.Items.IndexOf(textRange);
            string txtAfterNewline = str.Substring(myIndex + 1);
            if (txtAfterNewline != string.Empty)
            {
                TextRange range = textRange.Clone() as TextRange;
                range.Text = txtAfterNewline;
                para.Items.Insert(ky + 1, range);
                textRange.Text = str.Substring(0, myIndex);
            }
            else
            {
                textRange.Text = str.Substring(0, myIndex);
            }
            // Items from the break onward move into a new paragraph placed after this one.
            this.SplitParagraph(para, ky + 1);
            if (textRange.Text == string.Empty)
            {
                // An empty run left before the break is removed.
                para.Items.Remove(textRange);
            }
        }

        /// <summary>
        /// Moves the items from the specified index into a new paragraph after the paragraph.
        /// </summary>
        /// <param name="paragraph">The paragraph to split.</param>
        /// <param name="itemIndex">The index of the first item to move.</param>
        private void SplitParagraph(Paragraph paragraph, int itemIndex)
        {
            Body contentParent = paragraph.OwnerBody;
            int kx = contentParent.c_FTD.IndexOf(paragraph);
            Paragraph newParagraph = paragraph.Clone() as Paragraph;
            int rx = newParagraph.Items.Count;
            // The clone keeps the paragraph formatting but starts with no items.
            for (int i = 0; i < rx; i++)
            {
                newParagraph.Items.RemoveAt(0);
            }
            contentParent.c_FTD.Insert(kx + 1, newParagraph);
            rx = paragraph.Items.Count;
            // Each move takes the item at the same index, since the earlier moves shift the rest
            // down.
            for (int i = itemIndex; i < rx; i++)
            {
                // Moving an item here assumes that inserting it into another paragraph takes it
                // out of this one.
                newParagraph.Items.Insert(newParagraph.Items.Count, paragraph.Items[itemIndex]);
            }
        }

        /// <summary>
        /// Removes the entries of the existing table of contents.
        /// </summary>
        private void RemoveExistingEntries()
        {
            Paragraph para = this.OwnerParagraph;
            Body contentParent = para.OwnerBody;
            int ky = contentParent.c_FTD.IndexOf(para);
            bool notFound = true;
            int i = ky;
            int nestedField = 0;
            for (; i < contentParent.c_FTD.Count; i++)
            {
                if (contentParent.c_FTD[i] is Paragraph)
                {
                    Paragraph paragragh = contentParent.c_FTD[i] as Paragraph;
                    int iStart = 0;
                    if (i == ky)
                    {
                        iStart = paragragh.Items.IndexOf((this));
                    }
                    for (int j = iStart; j < paragragh.Items.Count; j++)
                    {
                        // The TOC item followed by a field start opens the field. The start mark
                        // is skipped so it is kept, and not removed with the old entries.
                        if (paragragh.Items[j] == this && paragragh.Items[j + 1] is FieldMark &&
                            (paragragh.Items[j + 1] as FieldMark).Type == FieldMarkType.FieldStart)
                        {
                            nestedField++;
                            j++;
                        }
                        else if (paragragh.Items[j] is FieldMark)
                        {
                            FieldMark fm = paragragh.Items[j] as FieldMark;
                            if (fm.Type == FieldMarkType.FieldStart)
                            {
                                nestedField++;
                            }
                            else if (fm.Type == FieldMarkType.FieldEnd)
                            {
                                // The end mark at the start of a paragraph at nesting depth 1
                                // closes the TOC field, so it is kept and the sweep stops there.
                                if (j == 0 && nestedField == 1)
                                {
                                    break;
                                }
                                nestedField--;
                            }
                            paragragh.Items.Remove(paragragh.Items[j]);
                            j--;
                        }
                        else if (paragragh.Items[j] is TextRange &&
                            (paragragh.Items[j] as TextRange).Text == "TOC")
                        {
                            notFound = false;
                            break;
                        }
                        else
                        {
                            paragragh.Items.Remove(paragragh.Items[j]);
                            j--;
                        }
                    }
                    if (paragragh.Items.Count == 0)
                    {
                        contentParent.c_FTD.Remove(paragragh);
                        i--;
                    }
                    else
                    {
                        if (paragragh.Items[0] is FieldMark)
                        {
                            if (notFound)
                            {
                                // The field code was not found, so the paragraph is rebuilt as TOC
                                // item, start mark and code run ahead of the closing mark. The
                                // original owner paragraph is then dropped.
                                paragragh.Items.Insert(0, this);
                                paragragh.Items.Insert(1, (para.Items[0]));
                                TextRange tr = new TextRange(Document);
                                tr.Text = "TOC";
                                paragragh.Items.Insert(2, tr);
                                contentParent.c_FTD.Remove(para);
                                return;
                            }
                        }
                        if (!notFound)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the bookmarks created for the table of contents.
        /// </summary>
        private void RemoveTocBookmarks()
        {
            // The loop runs backwards so removals do not shift bookmarks that are still to be
            // visited.
            for (int i = this.Document.Bookmarks.Count - 1; i >= 0; i--)
            {
                Bookmark bookMark = this.Document.Bookmarks[i];
                // Every bookmark with the "_Toc" prefix is removed, whether or not this table
                // created it.
                if (bookMark.Name.StartsWith("_Toc"))
                {
                    // Removes the bookmark...
                    this.Document.Bookmarks.Remove(bookMark);
                }
            }
        }

        /// <summary>
        /// Determines whether the style name is one of the collected styles.
        /// </summary>
        /// <param name="styleName">The style name.</param>
        /// <returns>True if the style is collected; otherwise false.</returns>
        private bool IsHeadingStyle(string styleName)
        {
            if (styleName != null)
            {
                // Names are compared in lower case with all spaces removed, so "Heading 1" matches
                // "heading1".
                styleName = styleName.ToLower().Replace(" ", "");
            }
            else
            {
                // A paragraph with no style name is treated as "normal".
                styleName = "normal";
            }
            foreach (KeyValuePair<int, string> kvPair in this.HeadingStyleNames)
            {
                string value = kvPair.Value.ToLower().Replace(" ", "");
                if (value == styleName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the level of the specified style name.
        /// </summary>
        /// <param name="styleName">The style name.</param>
        /// <returns>The level, or 0 if the style is not collected.</returns>
        private int GetHeadingLevel(string styleName)
        {
            int i = 0;
            if (styleName != null)
            {
                styleName = styleName.ToLower().Replace(" ", "");
            }
            else
            {
                styleName = "normal";
            }
            foreach (KeyValuePair<int, string> kvPair in this.HeadingStyleNames)
            {
                string value = kvPair.Value.ToLower().Replace(" ", "");
                if (value == styleName)
                {
                    // Returns the first matching level, or 0 when no level matches.
                    i = kvPair.Key;
                    break;
                }
            }
            return i;
        }

        /// <summary>
        /// Bookmarks the paragraph text and creates its entry.
        /// </summary>
        /// <param name="paragraph">The referenced paragraph.</param>
        /// <param name="entryField">The entry field, or null for a heading paragraph.</param>
        /// <param name="startIndex">The index of the bookmark start.</param>
        /// <param name="endIndex">The index of the bookmark end.</param>
        private void AddBookmark(Paragraph paragraph, WordField entryField, int startIndex, int endIndex)
        {
            string name = this.NextBookmarkName();
            BookmarkStart start = new BookmarkStart(this.Document, name);
            paragraph.Items.Insert(startIndex, start);
            CreateEntry(paragraph, entryField, name);
            if (entryField == null)
            {
                // For a heading, the end goes after the last item, including any runs added by
                // splitting.
                endIndex = paragraph.Items.Count;
            }
            BookmarkEnd end = new BookmarkEnd(this.Document, name);
            paragraph.Items.Insert(endIndex, end);
        }

        /// <summary>
        /// Creates the entry paragraph for the referenced paragraph.
        /// </summary>
        /// <param name="paragraph">The referenced paragraph.</param>
        /// <param name="entryField">The entry field, or null for a heading paragraph.</param>
        /// <param name="bookmarkName">The bookmark name.</param>
        private void CreateEntry(Paragraph paragraph, WordField entryField, string bookmarkName)
        {
            int heading = GetHeadingLevel(paragraph.StyleName);
            string content = string.Empty;
            string foramt;
            if (entryField != null)
            {
                content = entryField.FieldValue;
                foramt = entryField.c_QFX;
                foramt = foramt.Replace("\\l", "").Replace(" ", "");
                // The entry field's code with "\l" and spaces stripped must be a bare number, or
                // the parse throws.
                heading = int.Parse(foramt);
            }
            Paragraph outPara = this.InsertEntryParagraph(heading);
            this.AppendEntryHyperlink(paragraph, outPara, content, bookmarkName);
            if (IncludePageNumbers)
            {
                this.AppendPageReference(outPara, bookmarkName);
            }
        }

        /// <summary>
        /// Appends the hyperlink with the entry text.
        /// </summary>
        /// <param name="paragraph">The referenced paragraph.</param>
        /// <param name="entryParagraph">The entry paragraph.</param>
        /// <param name="entryText">The entry text, or empty to use the paragraph text.</param>
        /// <param name="bookmarkName">The bookmark name.</param>
        private void AppendEntryHyperlink(Paragraph paragraph, Paragraph entryParagraph, string entryText, string bookmarkName)
        {
            WordField wordField = new WordField(this.Document);
            wordField.FieldType = FieldType.FieldHyperlink;
            entryParagraph.Items.Add(wordField);
            entryParagraph.AppendFieldMarkOfType(FieldMarkType.FieldSeparator);
            TextRange range;
            if (!string.IsNullOrEmpty(entryText))
            {
                range = entryParagraph.AppendText(entryText);
                range.CharacterFormat.CharStyleName = "Hyperlink";
            }
            else
            {
                this.AppendListNumber(paragraph, entryParagraph);
                foreach (ParagraphItem item in paragraph.Items)
                {
                    if (item is TextRange && (item as TextRange).Text != "\t")
                    {
                        range = entryParagraph.AppendText((item as TextRange).Text);
                        // Bold and italic are copied only when the source format sets them
                        // explicitly.
                        if ((item as TextRange).CharacterFormat.IsSet(4))
                        {
                            range.CharacterFormat.Bold = (item as TextRange).CharacterFormat.Bold;
                        }
                        if ((item as TextRange).CharacterFormat.IsSet(5))
                        {
                            range.CharacterFormat.Italic = (item as TextRange).CharacterFormat.Italic;
                        }
                        range.CharacterFormat.CharStyleName = "Hyperlink";
                    }
                }
            }

            FieldMark mark = new FieldMark(this.Document, FieldMarkType.FieldEnd);
            entryParagraph.Items.Add(mark);
            // The hyperlink wraps the field and makes it point to the bookmark.
            Hyperlink link = new Hyperlink(wordField);
            link.Type = HyperlinkType.Bookmark;
            link.BookmarkName = bookmarkName;
        }

        /// <summary>
        /// Appends the page reference field to the entry paragraph.
        /// </summary>
        /// <param name="paragraph">The entry paragraph.</param>
        /// <param name="bookmarkName">The bookmark name.</param>
        private void AppendPageReference(Paragraph paragraph, string bookmarkName)
        {
            TextRange range;
            // Calculates the position for the tab stop...
            if (this.RightAlignPageNumbers)
            {
                paragraph.ParagraphFormat.Tabs.AddTab(this.GetTabPosition(paragraph), TabJustification.Right, TabLeader.Dotted);
                range = new TextRange(this.Document);
                range.Text = "\t";
                // Inserting before the last item keeps each new item ahead of the hyperlink's end
                // mark.
                paragraph.Items.Insert((paragraph.Items.Count - 1), range);
            }
            WordField wordField = new WordField(this.Document);
            wordField.FieldType = FieldType.FieldPageRef;
            wordField.FormattedResult = "PAGEREF " + bookmarkName + " \\h";
            wordField.c_P2W = bookmarkName + " \\h";
            paragraph.Items.Insert((paragraph.Items.Count - 1), wordField);
            FieldMark fieldMark = new FieldMark(this.Document, FieldMarkType.FieldSeparator);
            paragraph.Items.Insert((paragraph.Items.Count - 1), fieldMark);
            range = new TextRange(this.Document);
            paragraph.Items.Insert((paragraph.Items.Count - 1), range);
            fieldMark = new FieldMark(this.Document, FieldMarkType.FieldEnd);
            paragraph.Items.Insert((paragraph.Items.Count - 1), fieldMark);
        }

        /// <summary>
        /// Gets the position of the right tab stop from the owning section.
        /// </summary>
        /// <param name="startNode">The node to start from.</param>
        /// <returns>The tab position.</returns>
        private float GetTabPosition(Node startNode)
        {
            float width = 0f;
            Node node = startNode;
            for (; !(node is Section); node = node.Owner)
            {
                if (node.Owner == null)
                {
                    break;
                }
            }
            if (node is Section)
            {
                // The right tab sits half a point inside the section's text width. The width is 0
                // when no owning section is found.
                width = ((node as Section).PageSetup.ClientWidth - 0.5f);
            }
            return width;
        }

        /// <summary>
        /// Inserts a new entry paragraph for the specified level.
        /// </summary>
        /// <param name="level">The entry level.</param>
        /// <returns>The new paragraph.</returns>
        private Paragraph InsertEntryParagraph(int level)
        {
            Body parent = OutputParagraph.OwnerBody;
            int ky = parent.c_FTD.IndexOf(OutputParagraph);
            int index = OutputParagraph.Items.IndexOf(this);
            if (index > 0)
            {
                this.SplitParagraph(OutputParagraph, index);
                // After the split, the TOC item heads its own paragraph, so that paragraph becomes
                // the output target.
                outputParagraph = this.OwnerParagraph;
            }
            ky = parent.c_FTD.IndexOf(OutputParagraph);
            Paragraph paragraph = new Paragraph(Document);
            // Entries are inserted before the output paragraph, so they appear in document order
            // ahead of the field's remainder.
            parent.c_FTD.Insert(ky, paragraph);
            // Adding 18 maps heading level 1 to 9 onto the built-in entry styles that follow in
            // the identifier enum. Level 0, used for a paragraph whose style matched no level,
            // maps to identifier 18.
            level += 18;
            paragraph.ApplyStyle((StyleIdentifier)level);
            // On the first entry, the TOC item and its field marks move into the new entry
            // paragraph. The first text run, which is the old code, is dropped.
            if (OutputParagraph == this.OwnerParagraph)
            {
                for (int i = 0; i < OutputParagraph.Items.Count; i++)
                {
                    if (OutputParagraph.Items[i] == this)
                    {
                        paragraph.Items.Insert(paragraph.Items.Count, OutputParagraph.Items[i]);
                        i--;
                    }
                    else if (OutputParagraph.Items[i] is FieldMark)
                    {
                        paragraph.Items.Insert(paragraph.Items.Count, OutputParagraph.Items[i]);
                        i--;
                    }
                    else if (OutputParagraph.Items[i] is TextRange)
                    {
                        OutputParagraph.Items.Remove(OutputParagraph.Items[i]);
                        i--;
                        break;
                    }
                }
            }
            return paragraph;
        }

        /// <summary>
        /// Gets the next bookmark name.
        /// </summary>
        /// <returns>The bookmark name.</returns>
        private string NextBookmarkName()
        {
            this.bookmarkCounter++;
            // The counter is zero-padded to ten digits, so the first name is _Toc0000000001. The
            // "_Toc" prefix is what RemoveTocBookmarks matches on.
            string name = ("_Toc" + string.Format("{0:0000000000}", this.bookmarkCounter));
            return name;
        }

        /// <summary>
        /// Writes the page numbers into the entry paragraphs.
        /// </summary>
        private void UpdatePageNumbers()
        {
            Paragraph paragraph = this.OwnerParagraph;
            Body parent = paragraph.OwnerBody;
            int kx = parent.ChildNodes.IndexOf(paragraph);
            int iy2 = parent.ChildNodes.IndexOf(OutputParagraph);
            int i = kx;
            int j = 0;
            for (; i < iy2; i++)
            {
                if (parent.ChildNodes[i] is Paragraph)
                {
                    Paragraph tocPara = parent.ChildNodes[i] as Paragraph;
                    (tocPara.Items[tocPara.Items.Count - 3] as TextRange).Text = PageNumbers[j].ToString();
                    j++;
                }
            }
        }

        /// <summary>
        /// Appends the list number of the referenced paragraph to the entry paragraph.
        /// </summary>
        /// <param name="paragraph">The referenced paragraph.</param>
        /// <param name="entryParagraph">The entry paragraph.</param>
        private void AppendListNumber(Paragraph paragraph, Paragraph entryParagraph)
        {
            Paragraph referencedParagraph = paragraph;
            if (referencedParagraph.ListFormat.RestartNumbering)
            {
                // Restarts child items ...
                this.RestartListNumbering(referencedParagraph.ListFormat, true);
            }
            else if (referencedParagraph.ListFormat.ListLevelNumber == 0)
            {
                this.RestartListNumbering(referencedParagraph.ListFormat, false);
            }
            ParagraphStyle paragraphStyle = referencedParagraph.c_JZX;
            string numValue = string.Empty;
            if (referencedParagraph.ListFormat.CurrentListLevel == null && paragraphStyle.ListFormat != null &&
                paragraphStyle.ListFormat.CurrentListLevel != null)
            {
                numValue = this.GetListItemText(referencedParagraph, GetNextListNumber(paragraphStyle.ListFormat));
            }
            else if (referencedParagraph.ListFormat.CurrentListLevel != null)
            {
                numValue = this.GetListItemText(referencedParagraph, GetNextListNumber(referencedParagraph.ListFormat));
            }
            if (numValue != string.Empty)
            {
                this.AppendListText(paragraph, entryParagraph, numValue);
            }
        }

        /// <summary>
        /// Appends the list text followed by a tab to the entry paragraph.
        /// </summary>
        /// <param name="paragraph">The referenced paragraph.</param>
        /// <param name="entryParagraph">The entry paragraph.</param>
        /// <param name="listText">The list text.</param>
        private void AppendListText(Paragraph paragraph, Paragraph entryParagraph, string listText)
        {
            TextRange range = entryParagraph.AppendText(listText);
            if (paragraph.ParagraphBreakFormat.IsSet(4))
            {
                range.CharacterFormat.Bold = paragraph.ParagraphBreakFormat.Bold;
            }
            if (paragraph.ParagraphBreakFormat.IsSet(5))
            {
                range.CharacterFormat.Italic = paragraph.ParagraphBreakFormat.Italic;
            }
            range.CharacterFormat.CharStyleName = "Hyperlink";
            int paraLeftIndent = 0;
            if (entryParagraph.ParagraphFormat.IsSet(2))
            {
                paraLeftIndent = (int)entryParagraph.ParagraphFormat.LeftIndent;
            }
            else if (entryParagraph.ParagraphFormat.BaseFormat != null && entryParagraph.ParagraphFormat.BaseFormat.IsSet(2))
            {
                paraLeftIndent = (int)(entryParagraph.ParagraphFormat.BaseFormat as ParagraphFormat).LeftIndent;
            }
            DocumentRenderer measurer = new DocumentRenderer();
            double bulletLenght = measurer.MeasureTextRange(range, range.Text).Width;
            paraLeftIndent += (int)bulletLenght;
            // A fixed 14-point gap is kept between the list text and the entry text.
            paraLeftIndent += 14;
            // The indent is rounded up to the next multiple of 11 points. For example, an indent
            // of 0, a text width of 17.4 (truncated to 17) and a 14-point gap give 31, which
            // rounds up to 33.
            paraLeftIndent = (int)(Math.Ceiling((decimal)paraLeftIndent / 11)) * 11;
            entryParagraph.ParagraphFormat.Tabs.AddTab(paraLeftIndent, TabJustification.Left, TabLeader.NoLeader);
            range = entryParagraph.AppendText("\t");
        }

        /// <summary>
        /// Restarts the numbering of the list levels.
        /// </summary>
        /// <param name="listFormat">The list format.</param>
        /// <param name="restartAll">Whether all levels are restarted.</param>
        private void RestartListNumbering(ListFormat listFormat, bool restartAll)
        {
            if (this.listItems == null)
            {
                return;
            }
            c_MZA oTC = null;
            if (listFormat.c_U9X != null && listFormat.c_U9X.Length > 0)
            {
                oTC = listFormat.Document.ListOverrides.FindOverrideStyle(listFormat.c_U9X);
            }
            HybridDictionary currlistItems;
            if (oTC == null || oTC.OverrideLevels.Count == 0)
            {
                currlistItems = ListNumberingState[listFormat.CustomStyleName] as HybridDictionary;
            }
            else
            {
                currlistItems = this.ListNumberingState[listFormat.c_U9X] as HybridDictionary;
            }
            if (currlistItems == null)
            {
                return;
            }
            ICollection keys = currlistItems.Keys;
            // The keys are copied into an array first because the values are reassigned below.
            IEnumerator keysEnumerator = keys.GetEnumerator();
            int count = keys.Count;
            int[] sortedKeys = new int[count];
            int index = 0;
            while (keysEnumerator.MoveNext())
            {
                sortedKeys[index] = (int)keysEnumerator.Current;
                index++;
            }
            for (int i = 0; i < count; i++)
            {
                if (restartAll || (sortedKeys[i] != 0 && !listFormat.CurrentListStyle.Levels[sortedKeys[i]].NoRestartByHigher))
                {
                    // A level is reset only when all are being restarted, or when it is not level
                    // 0 and it does not opt out of restarting under a higher level.
                    currlistItems[sortedKeys[i]] = listFormat.CurrentListStyle.Levels[sortedKeys[i]].StartAt;
                }
            }
        }

        /// <summary>
        /// Gets the next number of the list level.
        /// </summary>
        /// <param name="listFormat">The list format.</param>
        /// <returns>The list number.</returns>
        private int GetNextListNumber(ListFormat listFormat)
        {
            c_MZA oTC = null;
            if (listFormat.c_U9X != null && listFormat.c_U9X.Length > 0)
            {
                oTC = listFormat.Document.ListOverrides.FindOverrideStyle(listFormat.c_U9X);
            }
            HybridDictionary currlistItems;
            if (oTC == null || oTC.OverrideLevels.Count == 0)
            {
                currlistItems = ListNumberingState[listFormat.CustomStyleName] as HybridDictionary;
            }
            else
            {
                currlistItems = this.ListNumberingState[listFormat.c_U9X] as HybridDictionary;
            }
            if (currlistItems == null)
            {
                currlistItems = new HybridDictionary();
                ListLevel levelInList;
                if (oTC == null || oTC.OverrideLevels.Count == 0)
                {
                    ListNumberingState.Add(listFormat.CustomStyleName, currlistItems);
                    levelInList = listFormat.CurrentListStyle.Levels[listFormat.ListLevelNumber];
                }
                else
                {
                    ListNumberingState.Add(listFormat.c_U9X, currlistItems);
                    levelInList = oTC.OverrideLevels[listFormat.ListLevelNumber].OverridedFormat;
                }
                currlistItems.Add(listFormat.ListLevelNumber, levelInList.StartAt + 1);
                // The stored value is StartAt + 1 while StartAt - 1 is returned. Later calls
                // return the stored value minus one and then store it plus one, so successive
                // results run StartAt - 1, StartAt, StartAt + 1.
                return levelInList.StartAt - 1;
            }
            int ret;
            if (currlistItems[listFormat.ListLevelNumber] != null)
            {
                ret = (int)currlistItems[listFormat.ListLevelNumber];
                currlistItems[listFormat.ListLevelNumber] = ret + 1;
                // Returns one less than the stored counter, in step with the first-use return
                // above.
                return ret - 1;
            }
            ListLevel currentListLevel;
            if (oTC == null || oTC.OverrideLevels.Count == 0)
            {
                currentListLevel = listFormat.CurrentListStyle.Levels[listFormat.ListLevelNumber];
            }
            else
            {
                currentListLevel = oTC.OverrideLevels[listFormat.ListLevelNumber].OverridedFormat;
            }
            currlistItems.Add(listFormat.ListLevelNumber, currentListLevel.StartAt + 1);
            return currentListLevel.StartAt - 1;
        }

        /// <summary>
        /// Gets the list text of the paragraph for the specified number.
        /// </summary>
        /// <param name="paragraph">The paragraph.</param>
        /// <param name="number">The list number.</param>
        /// <returns>The list text, or empty if the paragraph is not in a list.</returns>
        private string GetListItemText(Paragraph paragraph, int number)
        {
            string s = string.Empty;
            ParagraphStyle paragraphStyle = paragraph.GetStyle();
            ListFormat referencedListFormat = null;
            if (paragraph.ListFormat.CurrentListLevel == null && paragraphStyle != null &&
                paragraphStyle.ListFormat.CurrentListLevel != null && paragraphStyle.ListFormat.HasKey(0))
            {
                referencedListFormat = paragraphStyle.ListFormat;
            }
            else
            {
                referencedListFormat = paragraph.ListFormat;

            }
            int kx2 = 0;
            if (referencedListFormat != null && referencedListFormat.ListType != ListType.NoList &&
                referencedListFormat.CurrentListLevel != null)
            {
                int listLevel;

                // Gets the level number...
                ListStyle listStyle = null;
                ListStyleCollection listStyleCollection = paragraph.Document.ListStyles;
                if (paragraph.ListFormat.CurrentListLevel == null && paragraphStyle != null &&
                    paragraphStyle.ListFormat.CurrentListLevel != null)
                {
                    listLevel = paragraphStyle.ListFormat.ListLevelNumber;
                    listStyle = listStyleCollection.FindByName(paragraphStyle.ListFormat.CustomStyleName);
                }
                else
                {
                    listLevel = paragraph.ListFormat.ListLevelNumber;
                    listStyle = listStyleCollection.FindByName(paragraph.ListFormat.CustomStyleName);

                }
                // Assumes a list style with the paragraph's custom name exists.
                ListLevel currListLevel = listStyle.GetNearLevel(listLevel);
                s = currListLevel.GetListItemText(number);
                kx2 = this.GetListCounter(referencedListFormat);

                if (referencedListFormat.CurrentListLevel.NumberPrefix != null &&
                    referencedListFormat.CurrentListLevel.NumberPrefix.StartsWith("\0."))
                {
                    s = this.GetLegalListText(referencedListFormat, kx2, number);
                }
                if (currListLevel.PatternType == ListNumberType.Bullet)
                {
                    if(paragraphStyle != null && paragraphStyle.ListFormat.CurrentListLevel != null)
                    {
                        s = paragraphStyle.ListFormat.CurrentListLevel.BulletCharacter;
                    }
                    else
                    {
                        s = currListLevel.BulletCharacter;
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Gets the multi-level list text built from the counters of the higher levels.
        /// </summary>
        /// <param name="listFormat">The list format.</param>
        /// <param name="counter">The counter of the current level.</param>
        /// <param name="number">The list number.</param>
        /// <returns>The list text, or empty if no counters exist for the list.</returns>
        private string GetLegalListText(ListFormat listFormat, int counter, int number)
        {
            string s = string.Empty;
            string prefix = string.Empty;
            int levelNumber = listFormat.CurrentListLevel.c_ZAY;
            prefix = listFormat.CurrentListLevel.NumberPrefix;
            if (this.ListNumbering.ContainsKey(listFormat.CustomStyleName))
            {
                string prefixRest = string.Empty;
                Dictionary<int, int> currentListStyle = this.ListNumbering[listFormat.CustomStyleName];
                int[] keys = new int[currentListStyle.Count];
                currentListStyle.Keys.CopyTo(keys, 0);
                keys = SortKeys(keys);
                int startKey = keys[0];
                // When the first numbered level is the current one, it is included in the prefix.
                // Otherwise only the levels before the current one are used, and the current
                // counter is appended below.
                for (int i = startKey; startKey == levelNumber ? i <= levelNumber : i < levelNumber; i++)
                {
                    if (currentListStyle.ContainsKey(i))
                    {
                        // Stored counters are one ahead of the last value used, hence the minus
                        // one.
                        prefixRest = prefixRest + Convert.ToString((Convert.ToInt32(currentListStyle[i]) - 1)) + '.';
                    }
                }
                prefixRest += counter.ToString();
                prefix = prefixRest + listFormat.CurrentListLevel.NumberSufix;
                s = prefix;
            }
            return s;
        }

        /// <summary>
        /// Sorts the keys in ascending order.
        /// </summary>
        /// <param name="keys">The keys to sort.</param>
        /// <returns>The sorted keys.</returns>
        private int[] SortKeys(int[] keys)
        {
            int i;
            int j;
            int temp;

            i = 0;
            while (i < keys.Length - 1)
            {
                j = i + 1;
                while (j < keys.Length)
                {
                    if (keys[i] > keys[j])
                    {
                        temp = keys[i];
                        keys[i] = keys[j];
                        keys[j] = temp;
                    }
                    j = j + 1;
                }
                i = i + 1;
            }
            return keys;
        }

        /// <summary>
        /// Gets the counter of the current list level and advances it.
        /// </summary>
        /// <param name="listFormat">The list format.</param>
        /// <returns>The counter value.</returns>
        private int GetListCounter(ListFormat listFormat)
        {
            if (listFormat.CurrentListLevel != null && listFormat.CurrentListLevel.PatternType == ListNumberType.Bullet)
            {
                // Bullets have no counter, so they always report 1.
                return 1;
            }
            if (!this.ListNumbering.ContainsKey(listFormat.CustomStyleName))
            {
                Dictionary<int, int> currentListStyle = new Dictionary<int, int>();
                this.ListNumbering.Add(listFormat.CustomStyleName, currentListStyle);
                if (listFormat.CurrentListStyle != null)
                {
                    ListLevel currentLevel = listFormat.CurrentListStyle.Levels[listFormat.ListLevelNumber];
                    currentListStyle.Add(listFormat.ListLevelNumber, currentLevel.StartAt + 1);
                    // On first use the level returns StartAt and stores the next value, StartAt +
                    // 1.
                    return currentLevel.StartAt;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                Dictionary<int, int> currentListStyle = this.ListNumbering[listFormat.CustomStyleName];
                int v;
                int k;
                if (currentListStyle.ContainsKey(listFormat.ListLevelNumber))
                {
                    v = currentListStyle[listFormat.ListLevelNumber];
                    currentListStyle[listFormat.ListLevelNumber] = v + 1;
                    // Advancing a level resets every deeper level that has a counter back to 1.
                    for (k = listFormat.ListLevelNumber; currentListStyle.ContainsKey(k + 1); k++)
                    {
                        currentListStyle[k + 1] = 1;
                    }
                    return v;
                }
                ListLevel ltv = listFormat.CurrentListStyle.Levels[listFormat.ListLevelNumber];
                currentListStyle.Add(listFormat.ListLevelNumber, ltv.StartAt + 1);
                return ltv.StartAt;
            }
        }
        #endregion

        #region Overridden Methods and Properties

        /// <summary>
        /// Creates layout information.
        /// </summary>
        protected override void CreateLayoutInfo()
        {
            c_T41 = new BoxLayoutInfo();
        }

        /// <summary>
        /// Updates child nodes inside of this container.
        /// </summary>
        internal override void c_LU1()
        {
            if (parametersChanged)
            {
                // Rebuild the switches before the field is written so pending property changes are
                // kept.
                c_J2W();

            }
            this.c_K1A.SetStoreValue("toc-field", tocField);
        }

        /// <summary>
        /// Implements proxy method of <see cref="Node.c_EU1"/> method. Serializes the data into the xml output writer.
        /// </summary>
        /// <param name="writer">Xml output writer to serialize the data.</param>
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("type", ParagraphItemType.TOC);
        }

        /// <summary>
        /// Implements <see cref="Node.Clone"/> method.
        /// </summary>
        /// <returns> A new node that is a copy of this node instance.</returns>
        internal override object c_NV1()
        {
            // Rebuild the switches first so the copied field carries the current properties.
            if (this.parametersChanged)
            {
                this.c_J2W();
            }
            TableOfContent toc = (TableOfContent)base.c_NV1();
            toc.tocField = (WordField)(this.tocField.Clone());
            return toc;
        }

        bool IWidgetLayoutInfo.c_UJ2
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        bool IWidgetLayoutInfo.c_VK3
        {
            get
            {
                return true;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        bool IWidgetLayoutInfo.c_KF3
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        bool IWidgetLayoutInfo.IsLineLayout
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        c_Q3A IWidgetLayoutInfo.c_Q3A
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        bool IWidgetLayoutInfo.c_RP2
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        bool IWidgetLayoutInfo.c_NDY
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        bool IWidgetLayoutInfo.c_PF3
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        float IWidgetLayoutInfo.c_MK2
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gets the border boundary.
        /// </summary>
        Spacings ISpacingInfo.Paddings
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Gets the renderable bounds.
        /// </summary>
        Spacings ISpacingInfo.Margins
        {
            get { throw new NotSupportedException(); }
        }
        #endregion
    }
}
