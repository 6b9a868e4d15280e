using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Globalization;

namespace ComponentPro.Word
{
	/// <summary>
	/// Represents an implementation of table of contents.
	/// </summary>
	public partial class TableOfContent : ParagraphItem
	{
		#region Constants

		private const int DefaultUpperLevel = 3;
		private const int DefaultLowerLevel = 1;
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		private const char OutlineSwitch = 'o';
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		private const char HyperlinkSwitch = 'h';
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		private const char NoPageNumbersSwitch = 'n';
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		private const char SeparatorSwitch = 'p';
#endif
		private const char OutlineLevelSwitch = 'u';
		private const char TableEntrySwitch = 'f';
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		private const char StylesSwitch = 't';
#endif

		#endregion

        #region Fields

        /// <summary>
        /// WordField of Toc whose FieldType is FieldToc. 
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private WordField tocField;
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private bool useTableEntryFields = false;
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private string tableId = null;
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private bool useOutlineLevels = false;
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private Dictionary<int, ParagraphStyle> levelStyles = null;
#endif
        private bool switchesChanged = false;
        private bool switchesParsed = false;
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private bool useHeadingStyles = true;
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private int upperHeadingLevel = DefaultUpperLevel;
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private int lowerHeadingLevel = DefaultLowerLevel;
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private bool rightAlignPageNumbers = true;
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private bool useHyperlinks = true;
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private bool includePageNumbers = true;
#endif
        private string listSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

        #endregion

        #region Properties

        /// <summary>
        /// If true, Word based on paragraph styles provided standart.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool UseHeadingStyles
        {
            get
            {
                EnsureSwitchesParsed();
                return useHeadingStyles;
            }
            set
            {
                MarkSwitchesChanged();
                useHeadingStyles = value;
            }
        }
#endif

        /// <summary>
        /// Gets or sets the highest heading levels in toc.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int UpperHeadingLevel
        {
            get
            {
                EnsureSwitchesParsed();
                return upperHeadingLevel;
            }
            set
            {
                CheckLevel("UpperHeadingLevel", value);
                MarkSwitchesChanged();
                upperHeadingLevel = value;
            }
        }
#endif

        /// <summary>
        /// Gets or sets the lowest heading levels in toc.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int LowerHeadingLevel
        {
            get
            {
                EnsureSwitchesParsed();
                return lowerHeadingLevel;
            }
            set
            {
                CheckLevel("LowerHeadingLevel", value);
                MarkSwitchesChanged();
                lowerHeadingLevel = value;
            }
        }
#endif

        /// <summary>
        /// Gets or sets whether table entry fields are included in the table of contents.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool UseTableEntryFields
        {
            get { return useTableEntryFields; }
            set
            {
                MarkSwitchesChanged();
                useTableEntryFields = value;
            }
        }
#endif

        /// <summary>
        /// Gets or sets the identifier of the table entry fields to include.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public string TableID
        {
            get { return tableId; }
            set
            {
                MarkSwitchesChanged();
                tableId = value;
            }
        }
#endif

        /// <summary>
        /// If this information is true, Word right-aligns page numbers.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool RightAlignPageNumbers
        {
            get
            {
                EnsureSwitchesParsed();
                return rightAlignPageNumbers;
            }
            set
            {
                MarkSwitchesChanged();
                rightAlignPageNumbers = value;
            }
        }
#endif

        /// <summary>
        /// Information about including page numbers.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool IncludePageNumbers
        {
            get
            {
                EnsureSwitchesParsed();
                return includePageNumbers;
            }
            set
            {
                MarkSwitchesChanged();
                includePageNumbers = value;
            }
        }
#endif

        /// <summary>
        /// If this information is true, Word uses hyperlinks instead of page numbers.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool UseHyperlinks
        {
            get
            {
                EnsureSwitchesParsed();
                return useHyperlinks;
            }
            set
            {
                MarkSwitchesChanged();
                useHyperlinks = value;
            }
        }
#endif

        /// <summary>
        /// Gets or sets Whether paragraph outline levels in table-of-contents entries.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool UseOutlineLevels
        {
            get
            {
                EnsureSwitchesParsed();
                return useOutlineLevels;
            }
            set
            {
                MarkSwitchesChanged();
                useOutlineLevels = value;
            }
        }
#endif

        /// <summary>
        /// Gets node type, implements  <see cref="BodyItemBase.NodeType"/>.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public override NodeType NodeType
        {
            get { return NodeType.TOC; }
        }
#endif

        #endregion

        #region Internal Properties

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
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
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal WordField c_K2W
        {
            get
            {
                return tocField;
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal Dictionary<int, ParagraphStyle> c_O50
        {
            get
            {
                if (levelStyles == null)
                    levelStyles = new Dictionary<int, ParagraphStyle>();
                return levelStyles;
            }
        }
#endif

        #endregion

        #region Constructors

        /// <summary>
        /// Initialize a new instance of <see cref="TableOfContent"/> class.
        /// </summary>
        /// <param name="doc">The owner document of the toc.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TableOfContent(WordDocument doc)
            : base(doc)
        {
            tocField = new WordField(doc);
            tocField.FieldType = FieldType.FieldTOC;
            tableId = string.Empty;
        }
#endif

        /// <summary>
        /// Initialize a new instance of <see cref="TableOfContent"/> class.
        /// </summary>
        /// <param name="doc">The owner document of the toc.</param>
        /// <param name="switches">Preset switches for toc.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TableOfContent(WordDocument doc, string switches)
            : this(doc)
        {
            c_K2W.FieldPattern = switches;
            ParseSwitches();
        }
#endif

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the paragraph style to be used for toc entries at the specified level.
        /// </summary>
        /// <param name="levelNumber">Level index.</param>
        /// <param name="styleName">Style name.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void SetTOCLevelStyle(int levelNumber, string styleName)
        {
            CheckLevel("levelNumber", levelNumber);
            SetLevelStyle(levelNumber, styleName, true);
        }
#endif

        /// <summary>
        /// Gets the paragraph style to be used for toc entries at the specified level.
        /// </summary>
        /// <param name="levelNumber">Level index.</param>
        /// <returns></returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public string GetTOCLevelStyle(int levelNumber)
        {
            // The range check uses the fields after the switch text is parsed.
            ParseSwitches();
            if (levelNumber < lowerHeadingLevel || levelNumber > upperHeadingLevel)
                throw new ArgumentException("Level index must be >= LowerHeadingLevel and <= UpperHeadingLevel");

            ParagraphStyle toc = null;
            if (!c_O50.ContainsKey(levelNumber))
            {
                // A level without a mapping falls back to the built-in style whose identifier
                // equals the level number. The style is created and added to the document if
                // missing.
                toc = GetBuiltinParagraphStyle((StyleIdentifier)levelNumber);
            }
            else
                toc = c_O50[levelNumber];

            return toc.Name;
        }
#endif

        #endregion

        #region Methods

        /// <summary>
        /// Parsing runs once; afterwards the fields are the source and the switch text is left
        /// alone until c_J2W rebuilds it. The text is split on backslashes and the first letter
        /// picks the switch. Empty pieces and the g, q, r, s and l switches are skipped.
        /// </summary>
        private void ParseSwitches()
        {
            //Switch information is not needed.
            if (switchesParsed)
                return;

            //Gets switches information
            string switches = c_K2W.FieldPattern;
            foreach (string item in switches.Split('\\'))
            {
                if (item.Length == 0 || item[0] == 'g' || item[0] == 'q' || item[0] == 'r' ||
                    item[0] == 's' || item[0] == 'l')
                    continue;

                switch (item[0])
                {
                    case OutlineSwitch:
                        {
                            useHeadingStyles = true;
                            ParseOutlineSwitch(item);
                            break;
                        }
                    case HyperlinkSwitch:
                        {
                            useHyperlinks = true;
                            break;
                        }
                    case NoPageNumbersSwitch:
                        {
                            includePageNumbers = false;
                            break;
                        }
                    case SeparatorSwitch:
                        {
                            rightAlignPageNumbers = false;
                            break;
                        }
                    case OutlineLevelSwitch:
                        {
                            useOutlineLevels = true;
                            break;
                        }
                    case TableEntrySwitch:
                        {
                            ParseTableEntrySwitch(item);
                            break;
                        }
                    case StylesSwitch:
                        {
                            ParseStylesSwitch(item);
                            break;
                        }
                }
            }

            switchesParsed = true;
        }

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private ParagraphStyle GetBuiltinParagraphStyle(StyleIdentifier styleId)
        {
            string builtinStyle = Style.GetBuiltInStyleName(styleId);

            ParagraphStyle p = c_U7Q.Styles.FindByName(builtinStyle,
                StyleType.ParagraphStyle) as ParagraphStyle;
            if (p == null)
            {
                p = Style.CreateBuiltinStyle(styleId, c_U7Q) as ParagraphStyle;
                c_U7Q.Styles.Add(p);
            }

            return p;
        }
#endif

        private void AddDefaultLevelStyles()
        {
            for (int i = 1; i <= 9; i++)
            {
                StyleIdentifier sti = (StyleIdentifier)i;
                ParagraphStyle p = GetBuiltinParagraphStyle(sti);
                c_O50.Add(i, p);
            }
        }

        /// <summary>
        /// Rebuilds the switch text from the properties, but only after a setter changed one.
        /// Outline comes first, then styles, no-page-numbers, separator, table entry, hyperlink and
        /// outline-level switches. Example: levels 1 to 3 with hyperlinks on gives "\o "1-3" \h \z
        /// ".
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal void c_J2W()
        {
            if (!switchesChanged)
                return;

            c_K2W.FieldPattern = string.Empty;
            if (useHeadingStyles)
            {
                AppendOutlineSwitch();
            }

            AppendStylesSwitch();
            AppendNoPageNumbersSwitch();
            AppendSeparatorSwitch();
            AppendTableEntrySwitch();
            AppendHyperlinkSwitch();
            AppendOutlineLevelSwitch();
            // The text now matches the fields, so a later parse would only reset them.
            switchesParsed = true;
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private void AppendOutlineSwitch()
        {
            string switchC = string.Format("\\o \"{0}-{1}\" ", lowerHeadingLevel, upperHeadingLevel);
            c_K2W.FieldPattern += switchC;
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private void AppendHyperlinkSwitch()
        {
            if (useHyperlinks)
                c_K2W.FieldPattern += "\\h \\z ";
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private void AppendNoPageNumbersSwitch()
        {
            if (!includePageNumbers)
                c_K2W.FieldPattern += "\\" + NoPageNumbersSwitch + " ";
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private void AppendSeparatorSwitch()
        {
            if (!rightAlignPageNumbers)
                c_K2W.FieldPattern += "\\" + SeparatorSwitch + " \" \" ";
        }
#endif

        private void AppendOutlineLevelSwitch()
        {
            if (useOutlineLevels)
                c_K2W.FieldPattern += "\\" + OutlineLevelSwitch + " ";
        }

        private void AppendTableEntrySwitch()
        {
            if (useTableEntryFields)
                c_K2W.FieldPattern += "\\" + TableEntrySwitch + " " + this.tableId;
        }

        /// <summary>
        /// A style is written only when it differs from the built-in name for its level, and only
        /// within the current lower-to-upper range.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private void AppendStylesSwitch()
        {
            if (levelStyles == null || levelStyles.Count == 0)
                return;

            c_K2W.FieldPattern += "\\" + StylesSwitch + " \"";
            for (int i = lowerHeadingLevel; i <= upperHeadingLevel; i++)
            {
                if (c_O50.ContainsKey(i) && Style.TocStyleNames.c_PM3[i] != c_O50[i].Name)
                    c_K2W.FieldPattern += c_O50[i].Name + listSeparator + i + listSeparator;
            }

            c_K2W.FieldPattern += "\"";
        }
#endif

        /// <summary>
        /// Only exactly two digits are taken, the first as the lower level and the second as the
        /// upper. "1-3" gives 1 and 3; a two-digit level or a single digit leaves the defaults.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private void ParseOutlineSwitch(string switchText)
        {
            Regex r = new Regex("[0-9]");
            MatchCollection matches = r.Matches(switchText);

            if (matches.Count == 2)
            {
                lowerHeadingLevel = int.Parse(matches[0].Groups[0].Value);
                upperHeadingLevel = int.Parse(matches[1].Groups[0].Value);
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private void ParseSeparatorSwitch(string switchText)
        {
            Regex r = new Regex(@"[""][ ][""]");
            Match match = r.Match(switchText);

            if (match.Captures.Count == 1)
                rightAlignPageNumbers = false;
        }
#endif

        /// <summary>
        /// The rest of the piece after the switch letter becomes the id, so the space after "f" is
        /// kept in it.
        /// </summary>
        private void ParseTableEntrySwitch(string switchText)
        {
            useTableEntryFields = true;
            tableId = switchText.Substring(1, switchText.Length - 1);
        }

        //Load level styles from switch.
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private void ParseStylesSwitch(string switchText)
        {
            Char convertCS = listSeparator.ToCharArray()[0];
            String[] switchC = switchText.Split('"')[1].Split(convertCS);

            int number = -1;
            for (int i = 0, length = switchC.Length; i + 1 < length; i += 2)
            {
                number = int.Parse(switchC[i + 1]);
                SetLevelStyle(number, switchC[i], false);
            }

            // Any style mapping turns off heading styles, even when an outline switch set them on
            // earlier in the same text.
            if (c_O50.Count > 0)
                useHeadingStyles = false;

            // Loading styles clears the pending-change flag, so a setter called before parsing can
            // lose its mark.
            switchesChanged = false;
        }
#endif


        /// <summary>
        /// The switch text is parsed before the flag is set, so values not changed by the setter
        /// keep what the text held.
        /// </summary>
        private void MarkSwitchesChanged()
        {
            //The information should be read from switch.
            ParseSwitches();
            switchesChanged = true;
        }

        private void EnsureSwitchesParsed()
        {
            //The information should be read from switch.
            ParseSwitches();
        }

        /// <summary>
        /// An exact name match wins, then a lowercase match. A new built-in style is created only
        /// when the name is built-in and neither match exists. An unknown name with no match leaves
        /// the level unchanged.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private void SetLevelStyle(int level, string styleName, bool markChanged)
        {
            if (markChanged)
                MarkSwitchesChanged();

            StyleIdentifier si = Style.NameToBuiltIn(styleName);

            ParagraphStyle use = (c_U7Q.Styles.FindByName(styleName, StyleType.ParagraphStyle)) as ParagraphStyle;

            Style.NameToBuiltIn(styleName.ToLower());

            ParagraphStyle used = (c_U7Q.Styles.FindByName(styleName.ToLower(), StyleType.ParagraphStyle)) as ParagraphStyle;

            if (use != null || si != StyleIdentifier.User)
            {
                if (use == null && used == null)
                {
                    use = Style.CreateBuiltinStyle(si, c_U7Q) as ParagraphStyle;
                    c_U7Q.Styles.Add(use);
                }
            }

            if (use != null)
                c_O50[level] = use;
            else if (used != null)
                c_O50[level] = used;
        }
#endif

        /// <summary>
        /// Levels run from 1 to 9 inclusive.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private void CheckLevel(string paramName, int level)
        {
            if (level < 1 || level > 9)
                throw new ArgumentOutOfRangeException(paramName, "Level number value must be greater than 1 and smaller than 10.");
        }
#endif

        #endregion

        #region IDocumentSerialization Implementation

        #region Write

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_LU1()
        {
            if (switchesChanged)
                c_J2W();

            base.c_K1A.SetStoreValue("toc-field", this.tocField);
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("type", ParagraphItemType.TOC);
        }
#endif

        /// <summary>
        /// Pending switch changes are written into the field before it is cloned, so the copy
        /// carries the current settings.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override object c_NV1()
        {
            if (switchesChanged)
                c_J2W();

            TableOfContent toc = (TableOfContent)base.c_NV1();
            toc.tocField = (WordField)tocField.Clone();

            return toc;
        }
#endif

        #endregion

        #endregion
    }
}
