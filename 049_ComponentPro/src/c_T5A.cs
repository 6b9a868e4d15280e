// Written from its callers (DocFileWriter, Word97Reader, SectionPropertyConverter, RtfDocumentReader): a section's properties (SEP) over the sprms of its SEPX.
using System;
using System.Collections.Generic;
using ComponentPro.Word;

/// <summary>
/// The properties of a section as its sprms hold them (break type, title page, line numbering, page size,
/// margins, header and footer distances, orientation, borders, columns, page numbering), with the default
/// tab width and the facing pages flag the document options keep beside.
/// </summary>
[CLSCompliant(false)]
internal class c_T5A
{
    /// <summary>The columns of a section (sprmSCcolumns, sprmSDxaColumns, sprmSDxaColWidth, sprmSDxaColSpacing, sprmSFEvenlySpaced).</summary>
    internal class Columns : List<SectionColumn>
    {
        private readonly SprmList sprms;
        private bool evenlySpaced = true;

        internal Columns(SprmList sprms)
        {
            this.sprms = sprms;
        }

        /// <summary>Whether the columns are evenly spaced (sprmSFEvenlySpaced).</summary>
        internal bool c_L23
        {
            get { return evenlySpaced; }
            set { evenlySpaced = value; Store(); }
        }

        /// <summary>No columns: the section's column sprms go too.</summary>
        internal new void Clear()
        {
            base.Clear();
            Store();
        }

        /// <summary>A new last column, whose width and spacing the caller sets.</summary>
        internal SectionColumn AddColumn()
        {
            SectionColumn column = new SectionColumn(this);
            Add(column);
            Store();
            return column;
        }

        /// <summary>Writes the columns back as the section's sprms: the count less one, each column's width and
        /// spacing (index byte, twips), and the evenly spaced flag.</summary>
        internal void Store()
        {
            if (sprms == null)
                return;
            foreach (int code in new[] { 0x500B, 0xF203, 0xF204, 0x3005 })
                sprms.c_K4W(code);
            if (Count == 0)
                return;
            sprms.c_TMG(0x500B, (ushort)(Count - 1));
            sprms.c_TMG(0x3005, evenlySpaced);
            for (int i = 0; i < Count; i++)
            {
                AddColumnSprm(0xF203, i, this[i].c_VQH);
                AddColumnSprm(0xF204, i, this[i].c_ATH);
            }
        }

        private void AddColumnSprm(int code, int index, ushort value)
        {
            c_Y5A sprm = new c_Y5A(code);
            sprm.Operand = new byte[] { (byte)index, (byte)value, (byte)(value >> 8) };
            sprms.c_JEC(sprm);
        }

        // Reading fills the list without writing it back.
        internal void Load(SectionColumn column)
        {
            Add(column);
        }

        internal void LoadFlag(bool value)
        {
            evenlySpaced = value;
        }
    }

    private SprmList sprms;

    internal ushort c_KG1 = 720;
    internal bool c_T5W;
    internal bool c_NTW;

    internal c_T5A()
    {
        sprms = new SprmList();
    }

    internal c_T5A(SectionPropertiesRecord properties)
    {
        sprms = properties == null ? new SprmList() : properties.Sprms;
    }

    internal SprmList PropertySprms { get { return sprms; } }

    /// <summary>Whether the sprm is set.</summary>
    internal bool c_QZ3(int sprmCode) { return sprms.c_S3W(sprmCode); }

    /// <summary>A copy of the sprms.</summary>
    internal SprmList c_R23()
    {
        byte[] data = new byte[sprms.c_QYB];
        sprms.c_CBC(data, 0);
        SprmList copy = new SprmList();
        if (data.Length > 0) copy.c_ZCC(data, 0, data.Length);
        return copy;
    }

    /// <summary>The section properties record to store.</summary>
    internal SectionPropertiesRecord c_NS6() { return new SectionPropertiesRecord(sprms); }

    /// <summary>A border sprm's border: four bytes in the older form, eight in the newer.</summary>
    internal BorderRecord c_FQQ(c_Y5A sprm)
    {
        byte[] data = sprm.Operand;
        if (data.Length == 4) return new BorderRecord(data, 0);
        BorderRecord border = new BorderRecord();
        if (data.Length >= 8) border.ReadBrc(data, 0);
        return border;
    }

    private short Short(int code, short defaultValue) { return (short)sprms.GetUInt16(code, (ushort)defaultValue); }
    private void SetShort(int code, short value) { sprms.c_TMG(code, (ushort)value); }
    private BorderRecord Border(int code) { byte[] d = sprms.GetOperand(code); return d == null ? new BorderRecord() : d.Length == 4 ? new BorderRecord(d, 0) : c_FQQ(sprms[code]); }
    private void Border80(int code, BorderRecord value) { byte[] d = new byte[4]; value.c_CBC(d, 0); sprms.c_TMG(code, d); }
    private void Border(int code, BorderRecord value) { byte[] d = new byte[8]; value.WriteBrc(d, 0); sprms.c_TMG(code, d); }

    internal byte BreakType { get { return sprms.GetByte(0x3009, 2); } set { sprms.c_TMG(0x3009, value); } }
    internal bool TitlePage { get { return sprms.GetToggle(0x300A, false); } set { sprms.c_TMG(0x300A, value); } }
    internal bool IsProtected { get { return sprms.GetToggle(0x3006, false); } set { sprms.c_TMG(0x3006, value); } }
    internal byte PageNumberFormat { get { return sprms.GetByte(0x300E, 0); } set { sprms.c_TMG(0x300E, value); } }
    internal bool RestartPageNumbering { get { return sprms.GetToggle(0x3011, false); } set { sprms.c_TMG(0x3011, value); } }
    internal int PageNumberStart { get { return sprms.GetUInt16(0x501C, 1); } set { sprms.c_TMG(0x501C, (ushort)value); } }
    internal LineNumberRestartMode LineNumberRestart { get { return (LineNumberRestartMode)sprms.GetByte(0x3013, 0); } set { sprms.c_TMG(0x3013, (byte)value); } }
    internal ushort LineNumberInterval { get { return sprms.GetUInt16(0x5015, 0); } set { sprms.c_TMG(0x5015, value); } }
    internal short LineNumberStart { get { return Short(0x501B, 0); } set { SetShort(0x501B, value); } }
    internal short LineNumberDistance { get { return Short(0x9016, 0); } set { SetShort(0x9016, value); } }
    internal byte c_QZW { get { return sprms.GetByte(0x301A, 0); } set { sprms.c_TMG(0x301A, value); } }
    internal byte Orientation { get { return sprms.GetByte(0x301D, 1); } set { sprms.c_TMG(0x301D, value); } }
    internal ushort PageWidth { get { return sprms.GetUInt16(0xB01F, 12240); } set { sprms.c_TMG(0xB01F, value); } }
    internal ushort PageHeight { get { return sprms.GetUInt16(0xB020, 15840); } set { sprms.c_TMG(0xB020, value); } }
    internal short c_M2Y { get { return Short(0xB021, 1800); } set { SetShort(0xB021, value); } }
    internal short c_L2Y { get { return Short(0xB022, 1800); } set { SetShort(0xB022, value); } }
    internal short c_N2Y { get { return Short(0x9023, 1440); } set { SetShort(0x9023, value); } }
    internal short c_O2Y { get { return Short(0x9024, 1440); } set { SetShort(0x9024, value); } }
    internal short HeaderDistance { get { return Short(0xB017, 720); } set { SetShort(0xB017, value); } }
    internal short FooterDistance { get { return Short(0xB018, 720); } set { SetShort(0xB018, value); } }
    internal short c_RJY { get { return Short(0xB025, 0); } set { SetShort(0xB025, value); } }
    internal bool c_OF1 { get { return sprms.GetToggle(0x3228, false); } set { sprms.c_TMG(0x3228, value); } }
    internal bool c_HJY { get { return sprms.GetToggle(0x3019, false); } set { sprms.c_TMG(0x3019, value); } }
    internal short c_CJY { get { return Short(0x9031, 0); } set { SetShort(0x9031, value); } }
    internal byte c_DJY { get { return (byte)sprms.GetUInt16(0x5032, 0); } set { sprms.c_TMG(0x5032, (ushort)value); } }

    /// <summary>The page border options (sprmSPgbProp): applies to (3 bits), in front (bits 3-4), measured from (bits 5-7).</summary>
    private ushort PageBorderOptions { get { return sprms.GetUInt16(0x522F, 0); } set { sprms.c_TMG(0x522F, value); } }
    internal PageBorderAppliesTo BorderAppliesTo { get { return (PageBorderAppliesTo)(PageBorderOptions & 7); } set { PageBorderOptions = (ushort)((PageBorderOptions & ~7) | ((int)value & 7)); } }
    internal bool BorderInFront { get { return (PageBorderOptions & 0x18) == 0; } set { PageBorderOptions = (ushort)((PageBorderOptions & ~0x18) | (value ? 0 : 0x08)); } }
    internal PageBorderDistanceFrom BorderDistanceFrom { get { return (PageBorderDistanceFrom)((PageBorderOptions >> 5) & 7); } set { PageBorderOptions = (ushort)((PageBorderOptions & ~0xE0) | (((int)value & 7) << 5)); } }

    internal BorderRecord c_NQH { get { return Border(0x702B); } set { Border80(0x702B, value); } }
    internal BorderRecord c_QQH { get { return Border(0x702C); } set { Border80(0x702C, value); } }
    internal BorderRecord c_PQH { get { return Border(0x702D); } set { Border80(0x702D, value); } }
    internal BorderRecord c_OQH { get { return Border(0x702E); } set { Border80(0x702E, value); } }
    internal BorderRecord c_J03 { get { return Border(0xD234); } set { Border(0xD234, value); } }
    internal BorderRecord c_K03 { get { return Border(0xD235); } set { Border(0xD235, value); } }
    internal BorderRecord c_M03 { get { return Border(0xD236); } set { Border(0xD236, value); } }
    internal BorderRecord c_L03 { get { return Border(0xD237); } set { Border(0xD237, value); } }

    /// <summary>The columns the sprms set: their count, the even spacing, and each column's width and space.</summary>
    private Columns columns;

    /// <summary>The section's columns, read from its sprms once; changes to them are written back.</summary>
    internal Columns c_MVH
    {
        get
        {
            if (this.columns != null)
                return this.columns;
            Columns columns = new Columns(sprms);
            int count = sprms.GetUInt16(0x500B, 0) + 1;
            ushort spacing = sprms.GetUInt16(0x900C, 720);
            columns.LoadFlag(sprms.GetToggle(0x3005, true));
            ushort[] widths = new ushort[count];
            ushort[] spaces = new ushort[count];
            for (int i = 0; i < count; i++) spaces[i] = spacing;
            foreach (c_Y5A sprm in sprms)
            {
                byte[] data = sprm.Operand;
                if (data == null || data.Length < 3 || data[0] >= count) continue;
                if (sprm.c_XFB == 0xF203) widths[data[0]] = BitConverter.ToUInt16(data, 1);
                else if (sprm.c_XFB == 0xF204) spaces[data[0]] = BitConverter.ToUInt16(data, 1);
            }
            for (int i = 0; i < count; i++) columns.Load(new SectionColumn(columns, widths[i], spaces[i]));
            this.columns = columns;
            return columns;
        }
    }
}

/// <summary>One column of a section: its width (c_VQH) and the space after it (c_ATH), in twips; a change is
/// written back into its section's sprms.</summary>
internal class SectionColumn
{
    private readonly c_T5A.Columns owner;
    private ushort width;
    private ushort space;

    internal SectionColumn() { }

    internal SectionColumn(c_T5A.Columns owner)
    {
        this.owner = owner;
    }

    internal SectionColumn(c_T5A.Columns owner, ushort width, ushort space)
    {
        this.owner = owner;
        this.width = width;
        this.space = space;
    }

    internal ushort c_VQH { get { return width; } set { width = value; Changed(); } }
    internal ushort c_ATH { get { return space; } set { space = value; Changed(); } }

    private void Changed()
    {
        if (owner != null && owner.Contains(this))
            owner.Store();
    }
}
