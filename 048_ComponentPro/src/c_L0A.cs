// Written from their callers (the page layouter c_G0A, the widget layouters c_K2A, c_T2A, c_V2A, c_W2A, c_X2A, c_Y2A and the model's widgets): the layout contracts and layout information of the page-by-page layout.
using System;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Word;

namespace ComponentPro.Word
{
    /// <summary>A run of text the renderer measures piece by piece when it splits the text to a width.</summary>
    internal interface c_Y1A
    {
        SizeF c_K4S(c_J0A renderer, string text);
    }

    /// <summary>A widget: an element the layouter places, with its layout information, that draws itself.</summary>
    internal interface c_C2A
    {
        c_P2A c_N2A { get; }
        void c_PQL(c_J0A renderer, c_H2A layout);
    }
}

/// <summary>A widget holding other widgets (a body, a cell).</summary>
internal interface c_D2A : IElementList
{
}

/// <summary>A table widget: its rows and cells and its layout information.</summary>
internal interface c_B2A : c_C2A
{
    c_A2A c_FZA { get; }
    int c_XM2 { get; }
    int c_YM2 { get; }
    int c_ZM2 { get; }
    c_C2A c_HL2(int row, int column);
    c_C2A c_JL2(int row);
}

/// <summary>What a widget layouter reports to: the renderer and the place for each laid-out widget.</summary>
internal interface c_U2A
{
    c_J0A c_J0A { get; }
    void c_PC5(c_H2A widget);
}

/// <summary>The page layouter as the paragraph layouter sees it: the next free area, and the laid-out widgets it takes.</summary>
internal interface c_X1A
{
    bool c_FC4(out RectangleF bounds, ref bool splitColumns);
    void c_RC4(c_H2A newRoot);
    bool c_YC4(c_C3A splitContainer, c_N3A splitInfo, c_H2A node, ref bool columnBreak);
    void c_JD4(c_H2A newRoot);
}

/// <summary>Spacing on four sides (margins, paddings) in points.</summary>
internal class c_M3A
{
    internal double c_YBG;
    internal double c_ZBG;
    internal double c_O5L;
    internal double c_P5L;

    /// <summary>Whether no side is set.</summary>
    internal bool c_LVX
    {
        get { return c_YBG == 0 && c_ZBG == 0 && c_O5L == 0 && c_P5L == 0; }
    }
}

/// <summary>The layout information of a widget: its margins and paddings and how it sits among pages.</summary>
internal class c_N2A : LayoutInfo, c_P2A
{
    private readonly c_Q3A owner;
    private readonly c_M3A margins = new c_M3A();
    private readonly c_M3A paddings = new c_M3A();

    internal c_N2A() : this(c_Q3A.A)
    {
    }

    internal c_N2A(c_Q3A owner)
    {
        this.owner = owner;
    }

    internal c_N2A(c_N3A split) : this(c_Q3A.A)
    {
    }

    public c_M3A c_GDY { get { return paddings; } }
    public c_M3A c_WJ2 { get { return margins; } }
    public bool c_UJ2 { get; set; }
    public bool c_VK3 { get; set; }
    public bool c_KF3 { get; set; }
    public bool c_OJ2 { get { return owner != c_Q3A.A; } }
    public c_Q3A c_Q3A { get { return owner; } }
    public bool c_RP2 { get; set; }
    public bool c_NDY { get; set; }
    public bool c_PF3 { get; set; }
    public float c_MK2 { get; set; }
}

/// <summary>The layout information of a paragraph's lines: list numbering, alignment, direction and extra widths.</summary>
internal class c_Q2A : c_N2A
{
    internal string c_CF4;
    internal bool c_GK2;
    internal bool c_JK2;
    internal bool c_KK2;
    internal int c_LK2;
    internal bool c_MD5 = true;
    internal double c_X3N;
    internal int c_ZAY = -1;
    internal float c_ZJ2;

    internal c_Q2A(c_Q3A owner, bool rightToLeft) : base(owner)
    {
        c_GK2 = rightToLeft;
    }

    /// <summary>Takes the pending extra spacing as done.</summary>
    internal void c_ND5()
    {
        c_X3N = 0;
    }
}

/// <summary>The layout information of a tab: where it stops.</summary>
internal class c_R2A : c_N2A
{
    /// <summary>The tab stops met on the current line.</summary>
    internal class c_S2A : List<float>
    {
    }

    internal float c_AFS;

    internal c_R2A() : base(c_Q3A.A)
    {
    }
}

/// <summary>The layout information of a table: column widths, which are fixed, and its size.</summary>
internal class c_A2A : c_N2A
{
    internal bool c_XL2;
    internal float[] c_UL2 = new float[0];
    internal bool[] c_WL2 = new bool[0];
    internal float c_VQH;
    internal float c_PYL;
    internal double c_YL2;
    internal double c_AN2;

    internal c_A2A() : base(c_Q3A.A)
    {
    }
}

/// <summary>The bounds a widget is laid out in, with the layout information of its owner.</summary>
internal class c_G2A
{
    private RectangleF bounds;
    internal c_P2A c_N2A;

    internal c_G2A(RectangleF bounds)
    {
        this.bounds = bounds;
    }

    internal c_G2A(RectangleF bounds, c_P2A info) : this(bounds)
    {
        c_N2A = info;
    }

    internal float X { get { return bounds.X; } set { bounds.X = value; } }
    internal float Width { get { return bounds.Width; } set { bounds.Width = value; } }
    internal float Height { get { return bounds.Height; } set { bounds.Height = value; } }
    internal float Right { get { return bounds.Right; } }
    internal float Bottom { get { return bounds.Bottom; } }
    internal float c_PYL { get { return bounds.Height; } }
    internal RectangleF c_KA5 { get { return bounds; } }

    public static implicit operator RectangleF(c_G2A value) { return value.bounds; }
}

/// <summary>The part of a split container that goes on: the container and the widgets from an index on.</summary>
internal class c_C3A : List<c_C2A>, c_D2A
{
    private readonly c_D2A source;

    internal c_C3A(c_D2A container) : this(container, null, 0)
    {
    }

    internal c_C3A(c_D2A container, c_C2A splitWidget, int index)
    {
        source = container;
        if (splitWidget != null) Add(splitWidget);
        for (int i = index + 1; container != null && i < container.Count; i++) Add(container[i]);
    }

    /// <summary>The container split.</summary>
    internal c_D2A c_DC4 { get { return source; } }

    public c_P2A c_N2A { get { return source == null ? null : source.c_N2A; } }

    public void c_PQL(c_J0A renderer, c_H2A layout)
    {
        if (source != null) source.c_PQL(renderer, layout);
    }
}

/// <summary>Where a table goes on after a page break: the table, the row and the cells split.</summary>
internal class c_B3A
{
    internal c_B2A c_EK5;
    internal int c_FK5;
    internal c_C3A[] c_GL5;

    internal c_B3A(c_B2A table, int row) : this(table, row, null)
    {
    }

    internal c_B3A(c_B2A table, int row, c_C3A[] splitCells)
    {
        c_EK5 = table;
        c_FK5 = row;
        c_GL5 = splitCells;
    }
}

/// <summary>A laid-out page: the readable RenderedPage under the names the page layouter uses.</summary>
internal class c_L0A : RenderedPage
{
    internal c_L0A(Section section, int number) : base(section, number)
    {
    }

    /// <summary>The page's index.</summary>
    internal int c_AFS { get { return PageNumber; } }

    internal PageSetup c_BB4 { get { return Setup; } }

    /// <summary>The laid-out widgets on the page.</summary>
    internal c_J2A c_PB4 { get { return Lines; } }

    internal void c_XA4(int pageCount) { UpdatePageCountFields(pageCount); }

    internal void c_EC4(WordField field) { AddField(field); }

    internal RectangleF c_NC4(int columnIndex, ref float offset) { return GetBodyBounds(columnIndex, ref offset); }

    internal RectangleF c_OC4(int columnIndex, ref float offset, bool lastPage) { return GetSectionBodyBounds(columnIndex, ref offset, lastPage); }

    internal RectangleF c_ND4() { return GetHeaderBounds(); }

    internal RectangleF c_QD4() { return GetFooterBounds(); }
}

/// <summary>The laid-out pages of a document.</summary>
internal class c_N0A : List<c_L0A>
{
}

/// <summary>The pages drawn so far, kept for later calls.</summary>
internal class c_O0A
{
    internal readonly List<c_P0A> c_FLL = new List<c_P0A>();
}

/// <summary>A drawn page: its image, and the bookmarks and hyperlinks placed on it.</summary>
internal class c_P0A
{
    internal readonly Image Image;
    internal readonly object Hyperlinks;
    internal readonly List<Dictionary<string, c_M0A>> Bookmarks;

    internal c_P0A(Image image, object hyperlinks, List<Dictionary<string, c_M0A>> bookmarks)
    {
        Image = image;
        Hyperlinks = hyperlinks;
        Bookmarks = bookmarks;
    }
}

/// <summary>A bookmark on a drawn page: its name, where it is and the page.</summary>
internal class c_M0A
{
    internal string c_UJ4;
    internal RectangleF c_VJ4;
    internal int c_WJ4;
}
