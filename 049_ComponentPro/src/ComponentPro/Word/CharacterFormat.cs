// Written from its callers in 048, 049 and 113 (no part holds it). The keys are those of 049's CharacterFormatMapper,
// which turns each into a field of the .doc run record, and of the callers' IsSet/HasKey tests: 1 colour, 2 font,
// 3 size, 4 bold, 5 italic, 6 strike, 7 underline, 9 background, 10 sub/superscript, 14 double strike, 18 spacing,
// 50-55 shadow to small caps, 58-60 the bidi toggles, 61 bidi font, 62 bidi size, 63 highlight, 67 border, 68-70
// the ASCII, East Asian and other fonts, 71 outline, 73/75 languages, 79, 80 shading colour, 81 texture, 99 complex
// script, 103-105 and 107-109; the style name and the rest have keys of their own.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

namespace ComponentPro.Word
{
    /// <summary>
    /// The character formatting of a run, a style, a list level or a paragraph mark: its values stand in the
    /// property store, and a value not set here comes from the base format, then the character style, then (for a
    /// run or paragraph mark) the paragraph's style, then the default.
    /// </summary>
    public partial class CharacterFormat : FormatBase
    {
        internal enum Prop
        {
            StyleName = 112
        }

        internal const int BorderKey = 67;

        private Style charStyle;
        internal bool _delPara;
        private c_G4A runProperties;
        private Font font;
        internal Color m_TCMShadeColor = Color.Empty;
        internal int m_TCMShd;

        public CharacterFormat(WordDocument doc) : base(doc)
        {
        }

        public Color TextColor
        {
            get { return (Color)this[1]; }
            set { this[1] = value; }
        }

        /// <summary>
        /// The run's font; set, it is the ASCII and other (hAnsi) font too, which the writers write apart from it.
        /// </summary>
        public string FontName
        {
            get { return (string)this[2]; }
            set
            {
                this[2] = value;
                this[68] = value;
                this[70] = value;
            }
        }

        public float FontSize
        {
            get { return (float)this[3]; }
            set { this[3] = value; }
        }

        public bool Bold
        {
            get { return GetToggle(4); }
            set { this[4] = value; }
        }

        public bool Italic
        {
            get { return GetToggle(5); }
            set { this[5] = value; }
        }

        public bool Strikeout
        {
            get { return GetToggle(6); }
            set { this[6] = value; }
        }

        public UnderlineStyle UnderlineStyle
        {
            get { return (UnderlineStyle)this[7]; }
            set { this[7] = value; }
        }

        public Color TextBackgroundColor
        {
            get { return (Color)this[9]; }
            set { this[9] = value; }
        }

        public SubSuperScript SubSuperScript
        {
            get { return (SubSuperScript)this[10]; }
            set { this[10] = value; }
        }

        public float Position
        {
            get { return (float)this[11]; }
            set { this[11] = value; }
        }

        public bool DoubleStrike
        {
            get { return GetToggle(14); }
            set { this[14] = value; }
        }

        public float CharacterSpacing
        {
            get { return (float)this[18]; }
            set { this[18] = value; }
        }

        public bool Shadow
        {
            get { return GetToggle(50); }
            set { this[50] = value; }
        }

        public bool Emboss
        {
            get { return GetToggle(51); }
            set { this[51] = value; }
        }

        public bool Engrave
        {
            get { return GetToggle(52); }
            set { this[52] = value; }
        }

        public bool Hidden
        {
            get { return GetToggle(53); }
            set { this[53] = value; }
        }

        public bool AllCaps
        {
            get { return GetToggle(54); }
            set { this[54] = value; }
        }

        public bool SmallCaps
        {
            get { return GetToggle(55); }
            set { this[55] = value; }
        }

        public bool Bidi
        {
            get { return GetToggle(58); }
            set { this[58] = value; }
        }

        public bool BoldBidi
        {
            get { return GetToggle(59); }
            set { this[59] = value; }
        }

        public bool ItalicBidi
        {
            get { return GetToggle(60); }
            set { this[60] = value; }
        }

        public string FontNameBidi
        {
            get { return (string)this[61]; }
            set { this[61] = value; }
        }

        public float FontSizeBidi
        {
            get { return (float)this[62]; }
            set { this[62] = value; }
        }

        public Color HighlightColor
        {
            get { return (Color)this[63]; }
            set { this[63] = value; }
        }

        public string FontNameAscii
        {
            get { return (string)this[68]; }
            set { this[68] = value; }
        }

        public string FontNameFarEast
        {
            get { return (string)this[69]; }
            set { this[69] = value; }
        }
        /// <summary>
        /// The name of the run's character style. Read from this format's own store: the indexer would ask the
        /// character style for the key, and finding the style needs its name.
        /// </summary>
        public string CharStyleName
        {
            get
            {
                object value;
                return Properties.TryGetValue(GetFullKey((int)Prop.StyleName), out value) ? (string)value : null;
            }
            set
            {
                this[(int)Prop.StyleName] = value;
                charStyle = null;
            }
        }

        public bool OutLine
        {
            get { return GetToggle(71); }
            set { this[71] = value; }
        }

        public Color c_WUN
        {
            get { return (Color)this[80]; }
            set { this[80] = value; }
        }

        public TextureStyle TextureStyle
        {
            get { return (TextureStyle)this[81]; }
            set { this[81] = value; }
        }

        public bool ComplexScript
        {
            get { return GetToggle(99); }
            set { this[99] = value; }
        }

        public bool c_VE1
        {
            get { return (bool)this[109]; }
            set { this[109] = value; }
        }

        public short LocaleIdASCII
        {
            get { return (short)this[73]; }
            set { this[73] = value; }
        }

        public short LocaleIdFarEast
        {
            get { return (short)this[75]; }
            set { this[75] = value; }
        }

        public string FontNameNonFarEast
        {
            get { return (string)this[70]; }
            set { this[70] = value; }
        }

        public bool c_O3W
        {
            get { return (bool)this[104]; }
            set { this[104] = value; }
        }

        public bool c_P3W
        {
            get { return (bool)this[103]; }
            set { this[103] = value; }
        }

        public bool c_MEY
        {
            get { return (bool)this[79]; }
            set { this[79] = value; }
        }

        public bool c_ZEY
        {
            get { return (bool)this[105]; }
            set { this[105] = value; }
        }

        public string c_PX2
        {
            get { return (string)this[117]; }
            set { this[117] = value; }
        }

        /// <summary>True when the font is kerned.</summary>
        internal bool IsKernFont
        {
            get { return GetToggle(121); }
            set { this[121] = value; }
        }

        /// <summary>The width the characters are drawn at, in percent of their own.</summary>
        internal float Scaling
        {
            get { return (float)this[122]; }
            set { this[122] = value; }
        }

        /// <summary>Whether the run's text is laid out right to left whatever its characters (113's renderer asks).</summary>
        internal BiDiOverride BiDirectionalOverride
        {
            get { return (BiDiOverride)this[123]; }
            set { this[123] = value; }
        }

        /// <summary>True when a run with the other format is underlined the same way (one underline goes on).</summary>
        internal bool HasSameUnderline(CharacterFormat other)
        {
            return other != null && UnderlineStyle == other.UnderlineStyle && TextColor == other.TextColor
                && SubSuperScript == other.SubSuperScript && Position == other.Position;
        }

        /// <summary>The index of the picture bullet the run shows (c_U2W: it shows one).</summary>
        internal int c_T2W
        {
            get { return (int)this[107]; }
            set { this[107] = value; }
        }

        internal bool c_U2W
        {
            get { return (bool)this[108]; }
            set { this[108] = value; }
        }

        internal string FontNameEastAsia
        {
            get { return FontNameFarEast; }
            set { FontNameFarEast = value; }
        }

        internal string FontNameFE
        {
            get { return FontNameFarEast; }
            set { FontNameFarEast = value; }
        }

        internal string c_C5W
        {
            get { return FontNameFarEast; }
            set { FontNameFarEast = value; }
        }

        internal string FontNameHAnsi
        {
            get { return FontNameNonFarEast; }
            set { FontNameNonFarEast = value; }
        }

        internal string FontNameAnsi
        {
            get { return FontNameNonFarEast; }
            set { FontNameNonFarEast = value; }
        }

        internal string c_E5W
        {
            get { return FontNameNonFarEast; }
            set { FontNameNonFarEast = value; }
        }

        internal string c_E1W
        {
            get { return FontNameAscii; }
            set { FontNameAscii = value; }
        }

        internal Color c_GUN
        {
            get { return c_WUN; }
            set { c_WUN = value; }
        }

        internal TextureStyle c_AWX
        {
            get { return TextureStyle; }
            set { TextureStyle = value; }
        }

        internal TextureStyle c_MVX
        {
            get { return TextureStyle; }
            set { TextureStyle = value; }
        }
        /// <summary>The border around the text.</summary>
        public Border Border
        {
            get { return (Border)this[BorderKey]; }
        }

        /// <summary>The font the text is drawn with.</summary>
        public Font Font
        {
            get
            {
                FontStyle style = FontStyle.Regular;
                if (Bold) style |= FontStyle.Bold;
                if (Italic) style |= FontStyle.Italic;
                if (UnderlineStyle != UnderlineStyle.None) style |= FontStyle.Underline;
                if (Strikeout || DoubleStrike) style |= FontStyle.Strikeout;
                float size = FontSize > 0 ? FontSize : 10f;
                string name = FontName ?? "Times New Roman";
                // The font is made again only when its name, size or style changed.
                if (font == null || font.Size != size || font.Style != style || font.OriginalFontName != name)
                    font = new Font(name, size, style, GraphicsUnit.Point);
                return font;
            }
        }

        /// <summary>True when no toggle of the text is on.</summary>
        public bool Regular
        {
            get { return !Bold && !Italic && UnderlineStyle == UnderlineStyle.None && !Strikeout; }
        }

        internal bool IsFormatChanged
        {
            get { return !IsDefault; }
        }

        /// <summary>The character style the format names (CharStyleName).</summary>
        internal Style c_Z30
        {
            get
            {
                if (charStyle == null && CharStyleName != null && Document != null && Document.Styles != null)
                    charStyle = Document.Styles.FindByName(CharStyleName) as Style;
                return charStyle;
            }
            set { charStyle = value; }
        }

        internal Style CharStyle
        {
            get { return c_Z30; }
        }

        /// <summary>
        /// Loads a key's value from the run's sprms (sprmList) before the store is read, once per key: the .doc reader
        /// hands a format its sprms, and the values are taken from them when first asked for. A toggle keeps its
        /// operand (0, 1, or 128/129 against the inherited value).
        /// </summary>
        internal void LoadProperty(int key)
        {
            if (sprmList == null || sprmList.Count == 0 || IsPropertyUpdated(key))
                return;
            SetPropUpdateFlag(key);
            int fullKey = GetFullKey(key);
            if (Properties.ContainsKey(fullKey))
                return;
            object value = ReadSprmValue(key);
            if (value != null)
                Properties[fullKey] = value;
        }

        private object ReadSprmValue(int key)
        {
            switch (key)
            {
                case 4: return ReadToggle(0x0835);
                case 5: return ReadToggle(0x0836);
                case 6: return ReadToggle(0x0837);
                case 71: return ReadToggle(0x0838);
                case 50: return ReadToggle(0x0839);
                case 55: return ReadToggle(0x083A);
                case 54: return ReadToggle(0x083B);
                case 53: return ReadToggle(0x083C);
                case 52: return ReadToggle(0x0854);
                case 51: return ReadToggle(0x0858);
                case 58: return ReadToggle(0x085A);
                case 59: return ReadToggle(0x085C);
                case 60: return ReadToggle(0x085D);
                case 99: return ReadToggle(0x0882);
                case 14: return ReadToggle(0x2A53);
            }
            c_Y5A sprm;
            switch (key)
            {
                case 3:
                    sprm = sprmList[0x4A43];
                    return sprm == null ? null : (object)(sprm.UShortValue / 2f);
                case 62:
                    sprm = sprmList[0x4A61];
                    return sprm == null ? null : (object)(sprm.UShortValue / 2f);
                case 7:
                    sprm = sprmList[0x2A3E];
                    return sprm == null ? null : (object)(UnderlineStyle)sprm.ByteValue;
                case 10:
                    sprm = sprmList[0x2A48];
                    return sprm == null ? null : (object)(SubSuperScript)sprm.ByteValue;
                case 11:
                    sprm = sprmList[0x4845];
                    return sprm == null ? null : (object)(sprm.ShortValue / 2f);
                case 18:
                    sprm = sprmList[0x8840];
                    return sprm == null ? null : (object)(sprm.ShortValue / 20f);
                case 1:
                    sprm = sprmList[0x6870];
                    if (sprm != null)
                    {
                        int cv = sprm.IntValue;
                        return (cv & 0xFF000000) != 0 ? Color.Empty : Color.FromArgb(cv & 0xFF, (cv >> 8) & 0xFF, (cv >> 16) & 0xFF);
                    }
                    sprm = sprmList[0x2A42];
                    return sprm == null ? null : (object)IcoColor(sprm.ByteValue);
                case 63:
                    sprm = sprmList[0x2A0C];
                    return sprm == null ? null : (object)IcoColor(sprm.ByteValue);
                case 73:
                    sprm = sprmList[0x486D];
                    return sprm == null ? null : (object)(short)sprm.UShortValue;
                case 75:
                    sprm = sprmList[0x486E];
                    return sprm == null ? null : (object)(short)sprm.UShortValue;
            }
            return null;
        }

        private object ReadToggle(int sprmCode)
        {
            c_Y5A sprm = sprmList[sprmCode];
            if (sprm == null)
                return null;
            byte operand = sprm.ByteValue;
            return operand >= 128 ? (object)operand : operand != 0;
        }

        private static Color IcoColor(byte ico)
        {
            return DocColors.GetIndexedColor(ico);
        }

        internal object GetPropertyValue(int key)
        {
            return this[key];
        }

        /// <summary>
        /// A toggle's value. A .doc reader stores a toggle as 128 (the inherited value: the character style's, else
        /// the base format's, else off) or 129 (its opposite).
        /// </summary>
        private bool GetToggle(int key)
        {
            object value = this[key];
            if (!(value is byte))
                return value is bool && (bool)value;
            bool inherited = false;
            if (c_Z30 != null && c_Z30.CharacterFormat != this && c_Z30.CharacterFormat.IsSet(key))
                inherited = c_Z30.CharacterFormat.GetToggle(key);
            else if (BaseFormat is CharacterFormat && BaseFormat.IsSet(key))
                inherited = ((CharacterFormat)BaseFormat).GetToggle(key);
            return (byte)value == 129 ? !inherited : inherited;
        }

        internal bool GetBoolValue(int key)
        {
            return GetToggle(key);
        }

        /// <summary>A string value of the key, or null.</summary>
        internal string GetStringValue(int key)
        {
            return this[key] as string;
        }

        /// <summary>True when the toggle is set on in this format.</summary>
        internal bool IsToggleOn(int key)
        {
            return HasKey(key) && GetBoolValue(key);
        }

        /// <summary>True when the toggle is set off in this format.</summary>
        internal bool c_HFZ(int key)
        {
            return HasKey(key) && !GetBoolValue(key);
        }

        /// <summary>True when the run sets the key: in its store, or in the sprms a .doc gave it (loaded now).</summary>
        internal override bool IsSet(int key)
        {
            LoadProperty(key);
            return HasKey(key);
        }

        internal override object GetDefaultValue(int key)
        {
            // A run's or paragraph mark's value that neither it nor its character style sets is its paragraph
            // style's (a .doc run holds only its own sprms); the defaults below stand after it.
            Paragraph paragraph = Owner as Paragraph ?? (Owner is ParagraphItem ? ((ParagraphItem)Owner).OwnerParagraph : null);
            ParagraphStyle paragraphStyle = paragraph == null ? null : paragraph.GetStyle();
            if (paragraphStyle != null && key != (int)Prop.StyleName)
                return paragraphStyle.CharacterFormat[key];
            switch (key)
            {
                case 1:
                case 9:
                case 63:
                case 80:
                    return Color.Empty;
                case 2:
                case 61:
                case 68:
                case 69:
                case 70:
                    return "Times New Roman";
                case 3:
                case 62:
                    return 10f;
                case 4:
                case 5:
                case 6:
                case 14:
                case 50:
                case 51:
                case 52:
                case 53:
                case 54:
                case 55:
                case 58:
                case 59:
                case 60:
                case 71:
                case 99:
                case 109:
                case 104:
                case 103:
                case 79:
                case 105:
                    return false;
                case 7:
                    return UnderlineStyle.None;
                case 10:
                    return SubSuperScript.None;
                case 11:
                case 18:
                    return 0f;
                case 112:
                case 117:
                    return null;
                case 81:
                    return TextureStyle.TextureNone;
                case 73:
                case 75:
                    return (short)1033;
                case 107:
                    return -1;
                case 121:
                    return false;
                case 122:
                    return 100f;
                case 123:
                    return BiDiOverride.None;
                case 108:
                    return false;
                default:
                    return null;
            }
        }

        protected override FormatBase GetDefComposite(int key)
        {
            if (key == BorderKey)
                return GetDefComposite(BorderKey, new Border(this, BorderKey));
            return null;
        }

        public object Clone()
        {
            return c_NV1();
        }

        internal override object c_NV1()
        {
            CharacterFormat clone = (CharacterFormat)base.c_NV1();
            clone.CopyValues(this);
            return clone;
        }

        /// <summary>Takes every value of another format.</summary>
        internal void CloneFrom(CharacterFormat source)
        {
            c_MMW(source);
        }

        /// <summary>Takes the values another format sets.</summary>
        internal void CopyFormat(CharacterFormat source)
        {
            c_MMW(source);
        }

        internal void Assign(CharacterFormat source)
        {
            c_MMW(source);
        }

        /// <summary>
        /// The run record of the format for the .doc writer: its sprms are the format's (sprmList), its fonts are looked up
        /// in the style sheet PrepareForDocWriter gives it.
        /// </summary>
        internal c_G4A c_E50
        {
            get
            {
                if (sprmList == null)
                    sprmList = new SprmList();
                if (runProperties == null || runProperties.PropertySprms != sprmList)
                    runProperties = new c_G4A(sprmList, runProperties == null ? null : runProperties.c_MTW);
                return runProperties;
            }
        }

        /// <summary>
        /// Readies the format for the .doc writer: the values set on it (not the toggles kept as a .doc stored them)
        /// become sprms of its run record, whose fonts go into the writer's style sheet.
        /// </summary>
        internal void PrepareForDocWriter(StyleSheet styleSheet)
        {
            c_E50.c_MTW = styleSheet;
            foreach (int key in new List<int>(Properties.Keys))
            {
                object value = Properties[key];
                if (key <= 128 && value != null && !(value is byte))
                    CharacterFormatMapper.SetProperty(key, value, c_E50, this);
            }
        }

        // The three steps of reading a run record's fonts: the ASCII font, then the East Asian and bidi fonts, then the
        // other (high ANSI) font; a font the record does not give is left unset.
        internal void ReadRunFonts(c_G4A source)
        {
            SetFont(2, source.c_VUN);
            SetFont(68, source.c_E1W);
        }

        internal void c_TY2(c_G4A source)
        {
            SetFont(69, source.c_C5W);
            SetFont(61, source.BidiFontName);
        }

        internal void c_XY2(c_G4A source)
        {
            SetFont(70, source.c_E5W);
        }

        private void SetFont(int key, string name)
        {
            if (name != null)
                Properties[GetFullKey(key)] = name;
        }

        /// <summary>
        /// The revision sprms a paragraph mark or cell had in the original document (the DOCX writer merges a cell's into
        /// its last paragraph mark); no reader sets them yet, so they stay null.
        /// </summary>
        internal SprmList RevisionsOriginalIds;

        /// <summary>The run's sprms, as the WordML writer asks for them (null while the format has none).</summary>
        internal SprmList c_NTW
        {
            get { return sprmList; }
        }

        /// <summary>The name of the run's style as the record's own sprm gives it.</summary>
        internal string c_EY2
        {
            get { return c_PX2; }
            set { c_PX2 = value; }
        }

        internal override void c_TS2(FormatBase source)
        {
            base.c_TS2(source);
            CharacterFormat format = source as CharacterFormat;
            if (format != null)
            {
                CopyValues(format);
                charStyle = format.charStyle;
                if (format.sprmList != null)
                    sprmList = format.sprmList.c_HBC();
            }
        }

        /// <summary>Accepts the format's tracked changes: the deletion and insertion marks go.</summary>
        internal override void AcceptChanges()
        {
            c_O3W = false;
            c_P3W = false;
            base.AcceptChanges();
        }

        /// <summary>Rejects the format's tracked changes.</summary>
        internal void RejectChanges()
        {
            c_O3W = false;
            c_P3W = false;
        }
    }
}
