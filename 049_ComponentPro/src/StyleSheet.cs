// Written from their callers (c_HCB, c_GCB, DocContentWriter, DocWriter, TableStream, ListTable, ListFormatConverter, CharacterFormatMapper, RtfDocumentReader): the style sheet and font list a .doc reader or writer keeps, its styles, and the character properties of a run.
using System;
using System.Collections.Generic;
using ComponentPro.DF.DocumentModel.Word.Main;
using ComponentPro.Word;

/// <summary>
/// The styles of a document by their index in the style sheet (empty slots hold StyleSheetStyle.c_WOE), with the
/// font names the runs use by index, and the two fixed style slots (13, 14) the document names.
/// </summary>
[CLSCompliant(false)]
internal class StyleSheet
{
    private readonly List<StyleSheetStyle> styles = new List<StyleSheetStyle>();
    internal readonly List<string> c_QCX = new List<string>();
    internal Dictionary<string, string> c_LTW = new Dictionary<string, string>();
    internal string c_LHX;
    internal string c_OHX;
    internal bool c_MHX;
    internal bool c_NHX;

    internal StyleSheet()
    {
    }

    /// <summary>A style sheet for writing: the first font is the default Times New Roman.</summary>
    internal StyleSheet(bool forWriting) : this()
    {
        if (forWriting) GetFontIndex("Times New Roman");
    }

    /// <summary>The count of style slots.</summary>
    internal int c_D4W { get { return styles.Count; } }

    /// <summary>The style in the slot, or StyleSheetStyle.c_WOE when the slot is empty or beyond the table.</summary>
    internal StyleSheetStyle c_F4W(int index)
    {
        return index >= 0 && index < styles.Count && styles[index] != null ? styles[index] : StyleSheetStyle.c_WOE;
    }

    /// <summary>The index of the style with the name and kind, or -1.</summary>
    internal int FindStyleIndex(string name, bool characterStyle)
    {
        for (int i = 0; i < styles.Count; i++)
            if (styles[i] != StyleSheetStyle.c_WOE && styles[i].c_OZ == name && styles[i].c_CGX == characterStyle) return i;
        return -1;
    }

    /// <summary>The index of the style with the name, of either kind, or -1.</summary>
    internal int FindStyleIndex(string name)
    {
        for (int i = 0; i < styles.Count; i++)
            if (styles[i] != StyleSheetStyle.c_WOE && styles[i].c_OZ == name) return i;
        return -1;
    }

    /// <summary>Makes the table long enough to hold the slot.</summary>
    internal void EnsureSlot(int index)
    {
        while (styles.Count <= index) styles.Add(StyleSheetStyle.c_WOE);
    }

    /// <summary>Puts the style into the slot (appending it at the end).</summary>
    internal void SetStyleAt(int index, StyleSheetStyle style)
    {
        EnsureSlot(index - 1);
        if (index < styles.Count) styles[index] = style;
        else styles.Add(style);
    }

    /// <summary>A new style with the name, appended.</summary>
    internal StyleSheetStyle AddStyle(string name, bool characterStyle)
    {
        StyleSheetStyle style = new StyleSheetStyle(this, name);
        style.c_CGX = characterStyle;
        styles.Add(style);
        return style;
    }

    /// <summary>A new style with the name, in the slot.</summary>
    internal StyleSheetStyle AddStyleAt(int index, string name)
    {
        StyleSheetStyle style = new StyleSheetStyle(this, name);
        SetStyleAt(index, style);
        return style;
    }

    /// <summary>Appends an empty slot.</summary>
    internal void AddEmptySlot()
    {
        styles.Add(StyleSheetStyle.c_WOE);
    }

    /// <summary>The index of the font, added when the list lacks it.</summary>
    internal int GetFontIndex(string fontName)
    {
        if (fontName == null) return 0;
        int index = c_QCX.IndexOf(fontName);
        if (index < 0)
        {
            c_QCX.Add(fontName);
            index = c_QCX.Count - 1;
        }
        return index;
    }

    /// <summary>The style index a paragraph has before any is set (Normal).</summary>
    internal int c_MJ8 = 0;

    /// <summary>Keeps a font of the file's font table: its name, and its alternative name where it has one.</summary>
    internal void AddFont(Ffn font)
    {
        if (font == null || font.c_VUN == null) return;
        if (!string.IsNullOrEmpty(font.c_KJ6)) c_LTW[font.c_VUN] = font.c_KJ6;
    }

    /// <summary>Drops the fonts kept so far.</summary>
    internal void ClearFonts()
    {
        c_QCX.Clear();
    }

    /// <summary>Takes the font names in the order of the file's font table, so indexes read from runs name them.</summary>
    internal void SetFontNames(string[] fontNames)
    {
        c_QCX.Clear();
        c_QCX.AddRange(fontNames);
    }

    /// <summary>The name of the font at the index, or null.</summary>
    internal string GetFontName(int index)
    {
        return index >= 0 && index < c_QCX.Count ? c_QCX[index] : null;
    }
}

/// <summary>A style of the style sheet: name, identifier, base, next and linked styles, kind, and its character and paragraph properties.</summary>
[CLSCompliant(false)]
internal class StyleSheetStyle
{
    /// <summary>The empty slot.</summary>
    internal static readonly StyleSheetStyle c_WOE = new StyleSheetStyle(null, null);

    private readonly StyleSheet owner;
    internal string c_OZ;
    internal int c_PMF = -1;
    internal int c_R4W = 4095;
    internal int c_U4W = -1;
    internal int c_X4W = -1;
    internal bool c_CGX;
    internal bool c_M4W;
    internal bool c_L4W;
    internal bool c_N4W;
    internal bool c_MZ6;
    internal StyleKind c_GYE = StyleKind.A;
    internal byte[] c_O4W;
    private c_G4A characterProperties;
    private ParagraphFormatCache paragraphProperties;

    internal StyleSheetStyle(StyleSheet styleSheet, string name)
    {
        owner = styleSheet;
        c_OZ = name;
    }

    internal c_G4A c_G4A
    {
        get
        {
            if (characterProperties == null) characterProperties = new c_G4A(owner);
            return characterProperties;
        }
    }

    internal ParagraphFormatCache c_H5A
    {
        get
        {
            if (paragraphProperties == null) paragraphProperties = new ParagraphFormatCache();
            return paragraphProperties;
        }
    }

    internal void c_YG8(c_G4A properties) { characterProperties = properties; }

    internal void c_AH8(ParagraphFormatCache properties) { paragraphProperties = properties; }
}

/// <summary>
/// The character properties of a run or style: the readable sprm list of Chpx with the properties the
/// format mappers read and write, the fonts looked up in the style sheet's font list.
/// </summary>
[CLSCompliant(false)]
internal class c_G4A : Chpx
{
    internal StyleSheet c_MTW;

    internal c_G4A(StyleSheet styleSheet)
    {
        c_MTW = styleSheet;
    }

    internal c_G4A(SprmList sprms, StyleSheet styleSheet) : this(styleSheet)
    {
        if (sprms != null) Sprms = sprms;
    }

    internal c_G4A(Chpx source, StyleSheet styleSheet) : this(source == null ? null : source.Sprms, styleSheet)
    {
    }

    internal SprmList PropertySprms { get { return Sprms; } }

    internal Chpx Chpx { get { return this; } }

    /// <summary>Whether the properties carry over to the next run when a writer takes them.</summary>
    internal bool c_NTW = true;

    /// <summary>Takes the properties set so far as the record a writer stores for the run; the next run starts with copies of them when c_NTW is set, else empty.</summary>
    internal Chpx TakeRunRecord()
    {
        Chpx result = new Chpx();
        result.Sprms = Sprms;
        SprmList next = new SprmList();
        if (c_NTW)
        {
            byte[] data = new byte[Sprms.c_QYB];
            Sprms.c_CBC(data, 0);
            if (data.Length > 0) next.c_ZCC(data, 0, data.Length);
        }
        Sprms = next;
        return result;
    }

    /// <summary>The sprm with the opcode, or null.</summary>
    internal c_Y5A c_WY3(int sprmCode) { return Sprms[sprmCode]; }

    private string Font(int sprmCode)
    {
        c_Y5A sprm = Sprms[sprmCode];
        return sprm == null || c_MTW == null ? null : c_MTW.GetFontName(sprm.UShortValue);
    }

    private void Font(int sprmCode, string name)
    {
        if (c_MTW != null) Sprms.c_TMG(sprmCode, (ushort)c_MTW.GetFontIndex(name));
    }

    private short Short(int sprmCode, short defaultValue) { return (short)Sprms.GetUInt16(sprmCode, (ushort)defaultValue); }
    private void SetShort(int sprmCode, short value) { Sprms.c_TMG(sprmCode, (ushort)value); }

    internal string c_VUN { get { return Font(0x4A4F); } set { Font(0x4A4F, value); } }
    internal string c_E1W { get { return Font(0x4A4F); } set { Font(0x4A4F, value); } }
    internal string c_C5W { get { return Font(0x4A50); } set { Font(0x4A50, value); } }
    internal string c_E5W { get { return Font(0x4A51); } set { Font(0x4A51, value); } }
    internal string BidiFontName { get { return Font(0x4A5E); } set { Font(0x4A5E, value); } }

    internal bool Emboss { get { return Sprms.GetToggle(0x0858, false); } set { Sprms.c_TMG(0x0858, value); } }
    internal bool Imprint { get { return Sprms.GetToggle(0x0854, false); } set { Sprms.c_TMG(0x0854, value); } }
    internal bool Hidden { get { return Sprms.GetToggle(0x083C, false); } set { Sprms.c_TMG(0x083C, value); } }
    internal bool AllCaps { get { return Sprms.GetToggle(0x083B, false); } set { Sprms.c_TMG(0x083B, value); } }
    internal bool SmallCaps { get { return Sprms.GetToggle(0x083A, false); } set { Sprms.c_TMG(0x083A, value); } }
    internal bool c_OF1 { get { return Sprms.GetToggle(0x085A, false); } set { Sprms.c_TMG(0x085A, value); } }
    internal bool BoldBi { get { return Sprms.GetToggle(0x085C, false); } set { Sprms.c_TMG(0x085C, value); } }
    internal bool ItalicBi { get { return Sprms.GetToggle(0x085D, false); } set { Sprms.c_TMG(0x085D, value); } }
    internal bool NoProof { get { return Sprms.GetToggle(0x0875, false); } set { Sprms.c_TMG(0x0875, value); } }
    internal bool c_O3W { get { return Sprms.GetToggle(0x0800, false); } set { Sprms.c_TMG(0x0800, value); } }
    internal bool c_P3W { get { return Sprms.GetToggle(0x0801, false); } set { Sprms.c_TMG(0x0801, value); } }
    internal bool c_ZEY { get { return Sprms.GetToggle(0x0802, false); } set { Sprms.c_TMG(0x0802, value); } }
    internal bool IsEmbeddedObject { get { return Sprms.GetToggle(0x0856, false); } set { Sprms.c_TMG(0x0856, value); } }
    internal bool c_VXW { get { return Sprms.GetToggle(0x080A, false); } set { Sprms.c_TMG(0x080A, value); } }
    /// <summary>The run's mark has data in the data stream (sprmCFData: a form field's data), over Chpx's stand-in.</summary>
    internal new bool c_ZJV { get { return Sprms.GetToggle(0x0806, false); } set { Sprms.c_TMG(0x0806, value); } }
    /// <summary>The run's character is a special one (sprmCFSpec: field marks, pictures, note references), over Chpx's stand-in.</summary>
    internal new bool c_DY2 { get { return Sprms.GetToggle(0x0855, false); } set { Sprms.c_TMG(0x0855, value); } }
    internal bool ComplexScripts { get { return Sprms.GetToggle(0x0882, false); } set { Sprms.c_TMG(0x0882, value); } }
    internal bool DoubleStrike { get { return Sprms.GetToggle(0x2A53, false); } set { Sprms.c_TMG(0x2A53, value); } }

    /// <summary>The position of the picture's data (sprmCPicLocation).</summary>
    internal int c_UXW
    {
        get { c_Y5A sprm = Sprms[0x6A03]; return sprm == null ? 0 : sprm.IntValue; }
        set { Sprms.c_TMG(0x6A03, BitConverter.GetBytes(value)); }
    }

    /// <summary>The colour value (sprmCCv).</summary>
    internal uint c_CZ3
    {
        get { c_Y5A sprm = Sprms[0x6870]; return sprm == null ? 0xFF000000u : (uint)sprm.IntValue; }
        set { Sprms.c_TMG(0x6870, BitConverter.GetBytes(value)); }
    }

    /// <summary>The font size in points (sprmCHps, half-points).</summary>
    internal float c_JRH
    {
        get { return Sprms.GetUInt16(0x4A43, 20) / 2f; }
        set { Sprms.c_TMG(0x4A43, (ushort)Math.Round(value * 2)); }
    }

    internal byte SubSuperScript { get { return Sprms.GetByte(0x2A48, 0); } set { Sprms.c_TMG(0x2A48, value); } }
    internal byte Highlight { get { return Sprms.GetByte(0x2A0C, 0); } set { Sprms.c_TMG(0x2A0C, value); } }
    internal byte FontHint { get { return Sprms.GetByte(0x286F, 0); } set { Sprms.c_TMG(0x286F, value); } }
    internal short c_FCC { get { return Short(0x4845, 0); } set { SetShort(0x4845, value); } }
    internal short c_MK2 { get { return Short(0x8840, 0); } set { SetShort(0x8840, value); } }
    internal ushort FontSizeBi { get { return Sprms.GetUInt16(0x4A61, 20); } set { Sprms.c_TMG(0x4A61, value); } }
    internal short LanguageId80 { get { return Short(0x486D, 32767); } set { SetShort(0x486D, value); } }
    internal short EastAsianLanguageId80 { get { return Short(0x486E, 32767); } set { SetShort(0x486E, value); } }
    internal short LanguageId { get { return Short(0x4873, 32767); } set { SetShort(0x4873, value); } }
    internal short EastAsianLanguageId { get { return Short(0x4874, 32767); } set { SetShort(0x4874, value); } }

    internal short Kerning { get { return Short(0x484B, 0); } set { SetShort(0x484B, value); } }
    internal short CharacterScale { get { return Short(0x4852, 100); } set { SetShort(0x4852, value); } }
    internal bool c_MEY { get { return Sprms.GetToggle(0x0811, false); } set { Sprms.c_TMG(0x0811, value); } }
    internal bool UsePageGridSettings { get { return Sprms.GetToggle(0x0818, false); } set { Sprms.c_TMG(0x0818, value); } }

    internal int c_T2W
    {
        get { c_Y5A sprm = Sprms[0x6816]; return sprm == null ? 0 : sprm.IntValue; }
        set { Sprms.c_TMG(0x6816, BitConverter.GetBytes(value)); }
    }

    /// <summary>The run's symbol (sprmCSymbol: the font index, then the character).</summary>
    internal SymbolCharacter c_VAL
    {
        get
        {
            byte[] data = Sprms.GetOperand(0x6A09);
            if (data == null || data.Length < 4) return null;
            return new SymbolCharacter { c_H1W = BitConverter.ToInt16(data, 0), c_XKO = (byte)BitConverter.ToUInt16(data, 2) };
        }
        set
        {
            byte[] data = new byte[4];
            BitConverter.GetBytes(value.c_H1W).CopyTo(data, 0);
            BitConverter.GetBytes((ushort)(0xF000 | value.c_XKO)).CopyTo(data, 2);
            Sprms.c_TMG(0x6A09, data);
        }
    }

    /// <summary>The run's shading (sprmCShd: foreground, background, pattern).</summary>
    internal ShadingDescriptor c_V92
    {
        get
        {
            ShadingDescriptor shading = new ShadingDescriptor();
            byte[] data = Sprms.GetOperand(0xCA71);
            if (data != null && data.Length >= 10) shading.c_DV5(data, data.Length - 10);
            return shading;
        }
        set { Sprms.c_TMG(0xCA71, value.ToBytes()); }
    }

    /// <summary>The run's border (sprmCBrc80).</summary>
    internal BorderRecord c_O7M
    {
        get { byte[] data = Sprms.GetOperand(0x6865); return data == null || data.Length < 4 ? null : new BorderRecord(data, 0); }
        set
        {
            byte[] data = new byte[4];
            value.c_CBC(data, 0);
            Sprms.c_TMG(0x6865, data);
        }
    }
}

/// <summary>A symbol character: the index of its font and its character code.</summary>
internal class SymbolCharacter
{
    internal short c_H1W;
    internal byte c_XKO;

    /// <summary>The character code as the sprm stores it (0xF000 and the code).</summary>
    internal ushort c_G1W { get { return (ushort)(0xF000 | c_XKO); } set { c_XKO = (byte)value; } }
}
