// Written from its callers in 048, 049 and 113 (no part holds them): the style interface, the base of the
// paragraph, character and table styles, and the paragraph style.
using System;
using System.Collections.Generic;

namespace ComponentPro.Word
{
    /// <summary>A style of the document's style collection.</summary>
    public interface IStyle
    {
        string Name { get; set; }

        StyleType StyleType { get; }

        IStyle Clone();
    }

    /// <summary>
    /// A named style: its character formatting, the style it is based on (whose formatting it inherits), the style it
    /// is linked to, and the flags the style sheets keep (built-in identifier, quick style, semi-hidden, unhide when
    /// used).
    /// </summary>
    public abstract partial class Style : SerializableNode, IStyle
    {
        /// <summary>The default names of the built-in styles the table of contents uses, by level.</summary>
        internal static class TocStyleNames
        {
            internal static readonly string[] c_PM3 = new string[]
            {
                "Normal", "heading 1", "heading 2", "heading 3", "heading 4", "heading 5", "heading 6",
                "heading 7", "heading 8", "heading 9"
            };
        }

        private string name;
        private CharacterFormat characterFormat;
        private Style baseStyle;
        private string baseStyleName;
        private int identifier = (int)ComponentPro.Word.StyleIdentifier.User;

        /// <summary>The style's kind as the .doc style sheet stores it (sgc: paragraph, character, table, list).</summary>
        internal StyleKind c_GYE;
        internal byte[] c_O4W;
        internal string c_S4W;
        internal string c_V4W;
        internal string c_F4W;
        internal bool c_L4W;
        internal bool c_M4W;
        internal bool c_N4W;
        internal bool c_JAZ;
        internal bool c_YAZ;
        internal int c_YPW;
        internal int BuiltInStyleIndex;

        internal Style(WordDocument doc) : base(doc, null)
        {
            characterFormat = new CharacterFormat(doc);
            characterFormat.c_DNW(this);
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public abstract StyleType StyleType { get; }

        public abstract IStyle Clone();

        public CharacterFormat CharacterFormat
        {
            get { return characterFormat; }
        }

        /// <summary>The built-in style identifier (sti); User for a style of the document's own.</summary>
        internal int StyleIdentifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

        internal int StyleId
        {
            get { return identifier; }
            set { identifier = value; }
        }

        internal int c_OQW
        {
            get { return identifier; }
            set { identifier = value; }
        }

        internal StyleKind c_PXE
        {
            get { return c_GYE; }
        }

        /// <summary>The style this one is based on.</summary>
        public Style c_P4W
        {
            get { return baseStyle; }
        }

        internal Style c_Z3W
        {
            get { return baseStyle; }
        }

        public string BaseStyleName
        {
            get { return baseStyle != null ? baseStyle.Name : baseStyleName; }
        }

        internal string LinkedStyleName
        {
            get { return c_S4W; }
            set { c_S4W = value; }
        }

        internal bool IsSemiHidden
        {
            get { return c_L4W; }
            set { c_L4W = value; }
        }

        internal bool IsPrimaryStyle
        {
            get { return c_M4W; }
            set { c_M4W = value; }
        }

        internal bool UnhideWhenUsed
        {
            get { return c_N4W; }
            set { c_N4W = value; }
        }

        internal bool c_W3W
        {
            get { return c_L4W; }
        }

        internal bool c_V3W
        {
            get { return c_M4W; }
        }

        internal bool c_X3W
        {
            get { return c_N4W; }
        }

        /// <summary>Renames the style.</summary>
        internal void Rename(string newName)
        {
            name = newName;
        }

        internal void c_SE0(string newName)
        {
            name = newName;
        }

        /// <summary>Bases the style on the document's style of that name (kept by name until it exists).</summary>
        public virtual void ApplyBaseStyle(string baseName)
        {
            baseStyleName = baseName;
            Style style = null;
            if (baseName != null && Document != null && Document.Styles != null)
                style = Document.Styles.FindByName(baseName) as Style;
            if (style != null && style != this)
                SetBaseStyle(style);
        }

        internal virtual void SetBaseStyle(Style style)
        {
            baseStyle = style;
            characterFormat.SetBaseFormat(style == null ? null : style.CharacterFormat);
        }

        /// <summary>Takes the base style away: the style then inherits from none.</summary>
        internal void RemoveBaseStyle()
        {
            baseStyleName = null;
            SetBaseStyle(null);
        }

        /// <summary>The name of a built-in style.</summary>
        internal static string GetBuiltInStyleName(StyleIdentifier identifier)
        {
            int index = (int)identifier;
            if (index >= 0 && index < TocStyleNames.c_PM3.Length)
                return TocStyleNames.c_PM3[index];
            switch (identifier)
            {
                case ComponentPro.Word.StyleIdentifier.MacroText:
                    return "Macro Text";
                case ComponentPro.Word.StyleIdentifier.Title:
                    return "Title";
                case ComponentPro.Word.StyleIdentifier.Hyperlink:
                    return "Hyperlink";
                case ComponentPro.Word.StyleIdentifier.CommentSubject:
                    return "annotation subject";
                default:
                    return identifier.ToString();
            }
        }

        /// <summary>The built-in style of that name, or User.</summary>
        internal static StyleIdentifier NameToBuiltIn(string styleName)
        {
            foreach (StyleIdentifier identifier in Enum.GetValues(typeof(StyleIdentifier)))
                if (identifier != ComponentPro.Word.StyleIdentifier.User &&
                    string.Equals(GetBuiltInStyleName(identifier), styleName, StringComparison.OrdinalIgnoreCase))
                    return identifier;
            return ComponentPro.Word.StyleIdentifier.User;
        }

        /// <summary>Makes a built-in style: a character style for Hyperlink, else a paragraph style.</summary>
        internal static Style CreateBuiltinStyle(StyleIdentifier identifier, WordDocument doc)
        {
            Style style;
            if (identifier == ComponentPro.Word.StyleIdentifier.Hyperlink)
            {
                style = new CharacterStyle(doc);
                style.CharacterFormat.TextColor = System.Drawing.Color.Blue;
                style.CharacterFormat.UnderlineStyle = UnderlineStyle.Single;
            }
            else
            {
                style = new ParagraphStyle(doc);
                if (identifier >= ComponentPro.Word.StyleIdentifier.Heading1 && (int)identifier <= 9)
                {
                    style.CharacterFormat.Bold = true;
                    style.CharacterFormat.FontSize = (int)identifier == 1 ? 16f : (int)identifier == 2 ? 14f : 13f;
                    ((ParagraphStyle)style).ParagraphFormat.OutlineLevel = (OutlineLevel)((int)identifier - 1);
                }
                else if (identifier == ComponentPro.Word.StyleIdentifier.Title)
                    style.CharacterFormat.FontSize = 26f;
            }
            style.name = GetBuiltInStyleName(identifier);
            style.identifier = (int)identifier;
            return style;
        }

        internal override object c_NV1()
        {
            Style clone = (Style)base.c_NV1();
            clone.characterFormat = (CharacterFormat)characterFormat.c_NV1();
            clone.characterFormat.c_DNW(clone);
            return clone;
        }

        internal virtual void c_ZNB()
        {
            characterFormat.c_ZNB();
        }
    }

    /// <summary>A paragraph style: paragraph and list formatting besides the character formatting.</summary>
    public partial class ParagraphStyle : Style
    {
        private ParagraphFormat paragraphFormat;
        private ListFormat listFormat;
        private int listIndex = -1;
        private int listLevel;

        public ParagraphStyle(WordDocument doc) : base(doc)
        {
            paragraphFormat = new ParagraphFormat(doc);
            paragraphFormat.c_DNW(this);
        }

        public override StyleType StyleType
        {
            get { return StyleType.ParagraphStyle; }
        }

        public ParagraphFormat ParagraphFormat
        {
            get { return paragraphFormat; }
        }

        public ListFormat ListFormat
        {
            get
            {
                if (listFormat == null)
                    listFormat = new ListFormat(Document, this);
                return listFormat;
            }
        }

        public ParagraphStyle BaseStyle
        {
            get { return c_P4W as ParagraphStyle; }
        }

        /// <summary>The list the style numbers its paragraphs with (-1: none) and the level.</summary>
        internal int ListIndex
        {
            get { return listIndex; }
            set { listIndex = value; }
        }

        internal int ListLevel
        {
            get { return listLevel; }
            set { listLevel = value; }
        }

        internal int _numPrListID
        {
            get { return listIndex; }
            set { listIndex = value; }
        }

        internal int _numPrListLevel
        {
            get { return listLevel; }
            set { listLevel = value; }
        }

        internal int c_CBZ
        {
            get { return listIndex; }
        }

        internal int c_DBZ
        {
            get { return listLevel; }
        }

        internal int c_NAZ
        {
            get { return listIndex; }
        }

        internal int c_OAZ
        {
            get { return listLevel; }
        }

        internal override void SetBaseStyle(Style style)
        {
            base.SetBaseStyle(style);
            ParagraphStyle paragraphStyle = style as ParagraphStyle;
            paragraphFormat.SetBaseFormat(paragraphStyle == null ? null : paragraphStyle.ParagraphFormat);
        }

        public override IStyle Clone()
        {
            return (IStyle)c_NV1();
        }

        internal override object c_NV1()
        {
            ParagraphStyle clone = (ParagraphStyle)base.c_NV1();
            // A new format takes the values (as TableStyle copies its formats), so the two styles share none.
            clone.paragraphFormat = new ParagraphFormat(Document);
            clone.paragraphFormat.c_KZX(paragraphFormat);
            clone.paragraphFormat.c_DNW(clone);
            clone.listFormat = null;
            return clone;
        }

        internal override void c_ZNB()
        {
            base.c_ZNB();
            paragraphFormat.c_ZNB();
        }
    }
}
