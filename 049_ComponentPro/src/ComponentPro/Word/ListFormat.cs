// Written from its callers in 048, 049 and 113 (no part holds them): a paragraph's or paragraph style's list
// format, the list level of the document model, and the override list styles with their level overrides. The
// name ListLevel is also that of 049's .doc LVL record (ListLevel.cs; the obfuscated callers name that record ListLevelRecord,
// which ListTable now makes; ListDefinition, ListOverride and ListOverrideLevel, which nothing calls, use it): those
// stay out of the build, and ListLevel here is the model's level that the readers, writers and ListStyle use.
using System;
using System.Collections.Generic;
using System.Text;

namespace ComponentPro.Word
{
    /// <summary>
    /// Which list a paragraph belongs to (the list style's name, or the override list's name) and at which level,
    /// kept in the property store under its keys.
    /// </summary>
    public partial class ListFormat : FormatBase
    {
        internal const int StyleNameKey = 0;
        internal const int LevelNumberKey = 1;
        internal const int RestartKey = 2;
        internal const int OverrideNameKey = 3;
        internal const int NoListKey = 4;
        internal const int ListTypeKey = 5;

        private Paragraph ownerParagraph;

        public ListFormat(Paragraph paragraph) : base(paragraph == null ? null : paragraph.Document, paragraph)
        {
            ownerParagraph = paragraph;
        }

        internal ListFormat(WordDocument doc, OwnerHolder owner) : base(doc)
        {
            c_DNW(owner);
        }

        public Paragraph OwnerParagraph
        {
            get { return ownerParagraph; }
        }

        /// <summary>The name of the list style the paragraph is numbered with.</summary>
        public string CustomStyleName
        {
            get { return (string)this[StyleNameKey]; }
            set { this[StyleNameKey] = value; }
        }

        /// <summary>The level of the list (0 to 8).</summary>
        public int ListLevelNumber
        {
            get { return (int)this[LevelNumberKey]; }
            set { this[LevelNumberKey] = value; }
        }

        /// <summary>True when the list's numbers start again at this paragraph.</summary>
        public bool RestartNumbering
        {
            get { return (bool)this[RestartKey]; }
            set { this[RestartKey] = value; }
        }

        /// <summary>The name of the override list style the paragraph is numbered with.</summary>
        internal string c_AJ2
        {
            get { return (string)this[OverrideNameKey]; }
            set { this[OverrideNameKey] = value; }
        }

        internal string c_U9X
        {
            get { return c_AJ2; }
            set { c_AJ2 = value; }
        }

        /// <summary>True when the paragraph was taken out of its style's list on purpose.</summary>
        internal bool c_Y7W
        {
            get { return (bool)this[NoListKey]; }
            set { this[NoListKey] = value; }
        }

        internal bool c_J7W
        {
            get { return c_Y7W; }
            set { c_Y7W = value; }
        }

        internal bool c_W7W
        {
            get { return c_Y7W; }
        }

        /// <summary>The list style the paragraph is numbered with, or null.</summary>
        public ListStyle CurrentListStyle
        {
            get
            {
                string name = CustomStyleName;
                if (name == null || Document == null)
                    return null;
                return Document.ListStyles.FindByName(name);
            }
        }

        /// <summary>The level of the list style the paragraph is at, or null.</summary>
        public ListLevel CurrentListLevel
        {
            get
            {
                ListStyle style = CurrentListStyle;
                if (style == null)
                    return null;
                int level = ListLevelNumber;
                return level >= 0 && level < style.Levels.Count ? style.Levels[level] : null;
            }
        }

        internal ListLevel _listLevel
        {
            get { return CurrentListLevel; }
        }

        public ListType ListType
        {
            get
            {
                ListStyle style = CurrentListStyle;
                return style == null || c_Y7W ? ListType.NoList : style.ListType;
            }
        }

        /// <summary>True when the paragraph is explicitly in no list (it drops its style's numbering).</summary>
        internal bool IsEmptyList
        {
            get { return c_Y7W; }
        }

        /// <summary>Numbers the paragraph with the document's first bulleted (or numbered) list style.</summary>
        public void ApplyDefBulletStyle()
        {
            ApplyDefaultStyle(ListType.Bulleted);
        }

        public void ApplyDefNumberedStyle()
        {
            ApplyDefaultStyle(ListType.Numbered);
        }

        private void ApplyDefaultStyle(ListType type)
        {
            ListStyleCollection styles = Document.ListStyles;
            for (int i = 0; i < styles.Count; i++)
            {
                if (styles[i].ListType == type)
                {
                    ApplyStyle(styles[i].Name);
                    return;
                }
            }
        }

        /// <summary>The paragraph continues the numbering of the list before it.</summary>
        public void ContinueListNumbering()
        {
            RestartNumbering = false;
        }

        /// <summary>Takes the list, level and flags of another list format.</summary>
        internal void CopyFormat(ListFormat source)
        {
            CopyValues(source);
        }

        /// <summary>Numbers the paragraph with the list style of that name.</summary>
        public void ApplyStyle(string styleName)
        {
            CustomStyleName = styleName;
            c_Y7W = false;
        }

        internal override bool IsSet(int key)
        {
            return HasKey(key);
        }

        internal override object GetDefaultValue(int key)
        {
            switch (key)
            {
                case LevelNumberKey:
                    return 0;
                case RestartKey:
                case NoListKey:
                    return false;
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// One level of a list style: its number pattern (type, prefix and suffix, or the bullet), start value,
    /// alignment and positions, what follows the number, and the formatting of the number.
    /// </summary>
    public partial class ListLevel : SerializableNode
    {
        private CharacterFormat characterFormat;
        private ParagraphFormat paragraphFormat;
        private Picture picture;

        public ListNumberType PatternType = ListNumberType.Arabic;
        public string NumberPrefix = string.Empty;
        public string NumberSufix = string.Empty;
        public string BulletCharacter = string.Empty;
        public ListNumberAlignment NumberAlignment = ListNumberAlignment.Left;
        public int StartAt = 1;
        public FollowCharacterType FollowCharacter = FollowCharacterType.Tab;
        public bool NoRestartByHigher;
        public bool IsLegalStyleNumbering;
        public bool UsePrevLevelPattern;
        public float NumberPosition;
        public float TextPosition;
        public float TabSpaceAfter;
        public string ParagraphStyleName;
        internal string _linkStyle;

        internal string NumberSuffix
        {
            get { return NumberSufix; }
            set { NumberSufix = value; }
        }

        /// <summary>The .doc level's flags and saved indent: the indent is kept (fIndentSav), the level is tentative.</summary>
        internal bool c_M73;
        internal int c_LQ1;
        internal bool c_NQ1;
        internal string c_UHX;
        internal bool c_OAZ;
        internal int c_JAZ;
        internal bool c_KKX;
        internal int c_JKX = -1;
        internal short PictureID = -1;
        private int levelIndex;

        internal ListLevel(ListStyle owner) : base(owner == null ? null : owner.Document, null)
        {
            c_DNW(owner);
            characterFormat = new CharacterFormat(Document);
            characterFormat.c_DNW(this);
            paragraphFormat = new ParagraphFormat(Document);
            paragraphFormat.c_DNW(this);
        }

        public CharacterFormat CharacterFormat
        {
            get { return characterFormat; }
        }

        public ParagraphFormat ParagraphFormat
        {
            get { return paragraphFormat; }
        }

        /// <summary>The level's index in its list style (0 to 8).</summary>
        public int LevelIndex
        {
            get { return levelIndex; }
            set { levelIndex = value; }
        }

        internal int c_ZAY
        {
            get { return levelIndex; }
            set { levelIndex = value; }
        }

        internal ListNumberType c_F73
        {
            get { return PatternType; }
        }

        internal bool IsLegalNumbering
        {
            get { return IsLegalStyleNumbering; }
        }

        /// <summary>The picture a picture bullet shows.</summary>
        public Picture Picture
        {
            get { return picture; }
            set { picture = value; }
        }

        internal Picture PicBullet
        {
            get { return picture; }
            set { picture = value; }
        }

        internal Picture c_S2W
        {
            get { return picture; }
            set { picture = value; }
        }

        internal void SetOwner(OwnerHolder owner)
        {
            c_DNW(owner);
        }

        internal void SetLevelOwner(OwnerHolder owner)
        {
            c_DNW(owner);
        }

        /// <summary>The paragraph style the level is linked to.</summary>
        internal string StyleName
        {
            get { return ParagraphStyleName; }
            set { ParagraphStyleName = value; }
        }

        /// <summary>A numbered level (CreateNumberedLevel) or a bulleted one (CreateBulletedLevel) at an indent in points.</summary>
        internal static ListLevel CreateNumberedLevel(int indent, int levelIndex, ListNumberType type, ListNumberAlignment alignment, ListStyle owner)
        {
            ListLevel level = new ListLevel(owner);
            level.levelIndex = levelIndex;
            level.PatternType = type;
            level.NumberAlignment = alignment;
            level.NumberSufix = ".";
            level.TextPosition = indent;
            level.NumberPosition = -18f;
            level.TabSpaceAfter = indent;
            return level;
        }

        internal static ListLevel CreateBulletedLevel(int indent, string bullet, ListStyle owner)
        {
            ListLevel level = new ListLevel(owner);
            level.PatternType = ListNumberType.Bullet;
            level.BulletCharacter = bullet;
            level.TextPosition = indent;
            level.NumberPosition = -18f;
            level.TabSpaceAfter = indent;
            return level;
        }

        /// <summary>The label of the list item with that number: the bullet, or prefix, number and suffix.</summary>
        public string GetListItemText(int number)
        {
            switch (PatternType)
            {
                case ListNumberType.Bullet:
                    return BulletCharacter;
                case ListNumberType.None:
                    return NumberPrefix + NumberSufix;
            }
            return NumberPrefix + FormatNumber(number, PatternType) + NumberSufix;
        }

        internal static string FormatNumber(int number, ListNumberType type)
        {
            switch (type)
            {
                case ListNumberType.UppercaseRoman:
                    return ToRoman(number);
                case ListNumberType.LowercaseRoman:
                    return ToRoman(number).ToLowerInvariant();
                case ListNumberType.UppercaseLetter:
                    return ToLetters(number);
                case ListNumberType.LowercaseLetter:
                    return ToLetters(number).ToLowerInvariant();
                case ListNumberType.LeadingZero:
                    return number.ToString("00");
                case ListNumberType.Ordinal:
                    return number + (number % 100 / 10 == 1 ? "th" : number % 10 == 1 ? "st" : number % 10 == 2 ? "nd" : number % 10 == 3 ? "rd" : "th");
                default:
                    return number.ToString();
            }
        }

        private static string ToRoman(int number)
        {
            int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            string[] digits = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < values.Length && number > 0; i++)
                for (; number >= values[i]; number -= values[i])
                    text.Append(digits[i]);
            return text.ToString();
        }

        // A, B, ... Z, AA, BB, ... as lists letter their items.
        private static string ToLetters(int number)
        {
            if (number <= 0)
                return string.Empty;
            return new string((char)('A' + (number - 1) % 26), (number - 1) / 26 + 1);
        }

        internal override object c_NV1()
        {
            ListLevel clone = (ListLevel)base.c_NV1();
            clone.characterFormat = (CharacterFormat)characterFormat.c_NV1();
            clone.characterFormat.c_DNW(clone);
            clone.paragraphFormat = new ParagraphFormat(Document);
            clone.paragraphFormat.c_KZX(paragraphFormat);
            clone.paragraphFormat.c_DNW(clone);
            return clone;
        }

        internal void c_ZNB()
        {
            characterFormat.c_ZNB();
            paragraphFormat.c_ZNB();
        }
    }

    /// <summary>
    /// A list override style: a list style's levels with some of them overridden (a start value, or a whole level).
    /// OverrideListStyle and OverridedListStyle are the names other readers and writers give it.
    /// </summary>
    public partial class ListOverrideStyle : SerializableNode, IStyle
    {
        private string name;
        private ListOverrideLevelFormatCollection levels;

        public ListOverrideStyle(WordDocument doc) : base(doc, null)
        {
            levels = new ListOverrideLevelFormatCollection(doc);
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public StyleType StyleType
        {
            get { return StyleType.OtherStyle; }
        }

        /// <summary>The overridden levels.</summary>
        internal ListOverrideLevelFormatCollection OverrideLevels
        {
            get { return levels; }
        }

        internal ListOverrideLevelFormatCollection OverriedLevelList
        {
            get { return levels; }
        }

        public IStyle Clone()
        {
            return (IStyle)c_NV1();
        }

        internal override object c_NV1()
        {
            ListOverrideStyle clone = (ListOverrideStyle)base.c_NV1();
            clone.levels = new ListOverrideLevelFormatCollection(Document);
            levels.CloneItemsTo(clone.levels);
            return clone;
        }
    }

    public partial class OverrideListStyle : ListOverrideStyle
    {
        public OverrideListStyle(WordDocument doc) : base(doc)
        {
        }
    }

    public partial class OverridedListStyle : ListOverrideStyle
    {
        public OverridedListStyle(WordDocument doc) : base(doc)
        {
        }
    }

    /// <summary>The override list styles a writer has met, by name.</summary>
    public partial class OverriedListStyleCollection : List<OverridedListStyle>
    {
        public OverridedListStyle FindByName(string name)
        {
            return Find(delegate(OverridedListStyle style) { return style.Name == name; });
        }
    }

    /// <summary>
    /// One overridden level of an override list style: a new start value (IsStart, StartAt) or a whole new level
    /// (IsOverrideLevel, OverridedFormat).
    /// </summary>
    public partial class OverrideLevelFormat : SerializableNode
    {
        private ListLevel level;
        private ListOverrideStyle owner;

        public OverrideLevelFormat(WordDocument doc) : base(doc, null)
        {
        }

        /// <summary>True when the level's numbers start at StartAt.</summary>
        public bool IsStart;

        /// <summary>True when OverridedFormat replaces the list style's level.</summary>
        public bool IsOverrideLevel;

        public int StartAt;

        internal int c_HV2;
        internal int c_JV2;
        internal int c_KV2;

        internal int c_HAY
        {
            get { return StartAt; }
            set { StartAt = value; }
        }

        /// <summary>The level that replaces the list style's one (made on first use).</summary>
        public ListLevel OverridedFormat
        {
            get
            {
                if (level == null)
                    level = new ListLevel(null);
                return level;
            }
        }

        internal void SetOwner(ListOverrideStyle style)
        {
            owner = style;
            c_DNW(style);
        }

        internal void SetLevelOwner(ListOverrideStyle style)
        {
            SetOwner(style);
        }

        internal override object c_NV1()
        {
            OverrideLevelFormat clone = (OverrideLevelFormat)base.c_NV1();
            if (level != null)
                clone.level = (ListLevel)level.c_NV1();
            return clone;
        }
    }
}

/// <summary>The override levels of a list override style, as the .doc list converter adds them.</summary>
internal partial class ListOverrideLevelFormatCollection
{
    internal int c_JEC(ComponentPro.Word.OverrideLevelFormat overrideLevelFormat)
    {
        return Add(overrideLevelFormat);
    }
}
