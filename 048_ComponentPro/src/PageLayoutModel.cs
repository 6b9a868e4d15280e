// Written from their callers (the page layouter DocumentLayouter, the widget layouters ParagraphFlowLayouter, ElementLayouter, FlowItemsLayouter, LineLayouter, LeafLayouter, TableLayouter and the model's widgets): the layout contracts and layout information of the page-by-page layout.
using System;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Word;

namespace ComponentPro.Word
{
    /// <summary>A run of text the renderer measures piece by piece when it splits the text to a width.</summary>
    internal interface IMeasurableText
    {
        SizeF Measure(DocumentRenderer renderer, string text);
    }

    /// <summary>A widget: an element the layouter places, with its layout information, that draws itself.</summary>
    internal interface ILayoutWidget
    {
        IWidgetLayoutInfo WidgetLayoutInfo { get; }
        void Draw(DocumentRenderer renderer, LaidOutWidget layout);
    }
}

/// <summary>A widget holding other widgets (a body, a cell).</summary>
internal interface ILayoutWidgetContainer : IElementList
{
}

/// <summary>A table widget: its rows and cells and its layout information.</summary>
internal interface ITableWidget : ILayoutWidget
{
    TableGridLayoutInfo GridLayoutInfo { get; }
    int c_XM2 { get; }
    int c_YM2 { get; }
    int c_ZM2 { get; }
    ILayoutWidgetContainer c_HL2(int row, int column);
    ILayoutWidget c_JL2(int row);
}

/// <summary>What a widget layouter reports to: the renderer and the place for each laid-out widget.</summary>
internal interface IWidgetLayoutReceiver
{
    DocumentRenderer Renderer { get; }
    void c_PC5(LaidOutWidget widget);
}

/// <summary>The page layouter as the paragraph layouter sees it: the next free area, and the laid-out widgets it takes.</summary>
internal interface IPageLayouter
{
    bool GetNextArea(out RectangleF bounds, ref bool splitColumns);
    void AddRoot(LaidOutWidget newRoot);
    bool AcceptSplit(SplitContainerRest splitContainer, LayoutState splitInfo, LaidOutWidget node, ref bool columnBreak);
    void RecordHeights(LaidOutWidget newRoot);
}

/// <summary>Spacing on four sides (margins, paddings) in points.</summary>
internal class Spacings
{
    internal double Left;
    internal double Right;
    internal double Top;
    internal double Bottom;

    /// <summary>Whether no side is set.</summary>
    internal bool c_LVX
    {
        get { return Left == 0 && Right == 0 && Top == 0 && Bottom == 0; }
    }
}

/// <summary>The layout information of a widget: its margins and paddings and how it sits among pages.</summary>
internal class BoxLayoutInfo : LayoutInfo, IWidgetLayoutInfo
{
    private readonly c_Q3A owner;
    private readonly Spacings margins = new Spacings();
    private readonly Spacings paddings = new Spacings();

    internal BoxLayoutInfo() : this(c_Q3A.A)
    {
    }

    internal BoxLayoutInfo(c_Q3A owner)
    {
        this.owner = owner;
    }

    internal BoxLayoutInfo(LayoutState split) : this(c_Q3A.A)
    {
    }

    public Spacings Paddings { get { return paddings; } }
    public Spacings Margins { get { return margins; } }
    public bool c_UJ2 { get; set; }
    public bool c_VK3 { get; set; }
    public bool c_KF3 { get; set; }
    public bool IsLineLayout { get { return owner != c_Q3A.A; } }
    public c_Q3A c_Q3A { get { return owner; } }
    public bool c_RP2 { get; set; }
    public bool c_NDY { get; set; }
    public bool c_PF3 { get; set; }
    public float c_MK2 { get; set; }
}

/// <summary>The layout information of a paragraph's lines: list numbering, alignment, direction and extra widths.</summary>
internal class LineLayoutInfo : BoxLayoutInfo
{
    internal int ListValue;
    internal bool RightToLeft;
    internal bool c_JK2;
    internal bool c_KK2;
    internal int Alignment;
    internal bool c_MD5 = true;
    internal float PendingOffset;
    internal int c_ZAY = -1;
    internal float c_ZJ2;

    internal LineLayoutInfo() : base(c_Q3A.A)
    {
    }

    internal LineLayoutInfo(c_Q3A owner) : base(owner)
    {
    }

    internal LineLayoutInfo(c_Q3A owner, bool rightToLeft) : base(owner)
    {
        RightToLeft = rightToLeft;
    }

    /// <summary>Takes the pending extra spacing as done.</summary>
    internal void ClearPendingOffset()
    {
        PendingOffset = 0;
    }
}

/// <summary>
/// The layout information of a table row or cell under the names the table layouter uses; the readable
/// TableLayoutInfo derives from it and holds the values.
/// </summary>
internal abstract class TableLayoutInfoBase : LineLayoutInfo
{
    protected TableLayoutInfoBase()
    {
    }

    protected TableLayoutInfoBase(c_Q3A owner) : base(owner)
    {
    }

    private TableLayoutInfo Info { get { return (TableLayoutInfo)this; } }

    /// <summary>Whether the row has exactly its height.</summary>
    internal bool HasExactHeight { get { return Info.IsExactHeight; } set { Info.IsExactHeight = value; } }

    /// <summary>The cell's vertical alignment.</summary>
    internal byte c_QZW { get { return Info.CellVerticalAlignment; } set { Info.CellVerticalAlignment = value; } }

    /// <summary>Whether the cell goes on a vertical merge.</summary>
    internal bool ContinuesVerticalMerge { get { return Info.IsVerticalMergeContinue; } set { Info.IsVerticalMergeContinue = value; } }

    /// <summary>Whether the cell starts a horizontal merge.</summary>
    internal bool StartsHorizontalMerge { get { return Info.IsHorizontalMergeStart; } set { Info.IsHorizontalMergeStart = value; } }

    /// <summary>Whether the cell is hidden, merged into the one before it.</summary>
    internal bool c_EO2 { get { return Info.IsHorizontalMergeContinue; } set { Info.IsHorizontalMergeContinue = value; } }

    /// <summary>Whether the cell starts a vertical merge.</summary>
    internal bool StartsVerticalMerge { get { return Info.IsVerticalMergeStart; } set { Info.IsVerticalMergeStart = value; } }

    /// <summary>The row's height (negative for an exact height as the file gives it).</summary>
    internal double c_BSH { get { return Info.RowHeight; } set { Info.RowHeight = value; } }

    /// <summary>Whether the cell was split over a page break.</summary>
    internal bool IsSplit { get { return Info.SecondaryFlag; } set { Info.SecondaryFlag = value; } }

    /// <summary>Whether the cell's bottom border is drawn even where borders are suppressed.</summary>
    internal bool DrawsBottomBorder { get { return Info.AuxFlag; } set { Info.AuxFlag = value; } }

    /// <summary>The cell's left edge.</summary>
    internal float CellLeft { get { return Info.AuxValue; } set { Info.AuxValue = value; } }
}

/// <summary>The layout information of a tab: the tab stops of its paragraph and the one it stops at.</summary>
internal class TabStopLayoutInfo : BoxLayoutInfo
{
    /// <summary>A tab stop: its position, alignment and leader.</summary>
    internal class LayoutTabStop
    {
        internal float Position;
        internal TabStopAlignment Alignment;
        internal c_P3A Leader;
    }

    internal readonly List<LayoutTabStop> Stops = new List<LayoutTabStop>();
    internal float DefaultTabWidth = 36f;

    /// <summary>The offset the stops are measured from.</summary>
    internal float StopsOffset;

    private LayoutTabStop current = new LayoutTabStop();

    internal TabStopLayoutInfo() : base(c_Q3A.A)
    {
    }

    /// <summary>The stop the tab went to.</summary>
    internal LayoutTabStop CurrentStop { get { return current; } }
    internal TabStopAlignment CurrentAlignment { get { return current.Alignment; } }
    internal c_P3A CurrentLeader { get { return current.Leader; } }

    /// <summary>The width from x to the next stop (a default stop where none is set right of x).</summary>
    internal double GetWidthToNextStop(double x)
    {
        foreach (LayoutTabStop stop in Stops)
            if (stop.Position + StopsOffset > x) { current = stop; return stop.Position + StopsOffset - x; }
        float step = DefaultTabWidth > 0 ? DefaultTabWidth : 36f;
        current = new LayoutTabStop { Position = (float)((Math.Floor((x - StopsOffset) / step) + 1) * step) };
        return current.Position + StopsOffset - x;
    }
}

/// <summary>The layout information of a table: column widths, which are fixed, and its size.</summary>
internal class TableGridLayoutInfo : BoxLayoutInfo
{
    internal bool WrapTextAround;
    internal float[] ColumnWidths = new float[0];
    internal bool[] FixedColumns = new bool[0];
    internal float c_VQH;
    internal float c_PYL;
    internal double LeftPadding;
    internal double RightPadding;

    internal TableGridLayoutInfo() : base(c_Q3A.A)
    {
    }
}

/// <summary>The area a widget is laid out in: the readable LayoutArea under the names the layouters use.</summary>
internal class WidgetLayoutArea : LayoutArea
{
    internal WidgetLayoutArea(RectangleF bounds) : base(bounds)
    {
    }

    internal WidgetLayoutArea(RectangleF bounds, IWidgetLayoutInfo owner) : base(bounds, owner)
    {
    }

    /// <summary>The area left free.</summary>
    internal RectangleF FreeArea { get { return AvailableBounds; } }

    /// <summary>The area inside the margins and paddings.</summary>
    internal RectangleF ContentArea { get { return ClientBounds; } }

    internal double c_VQH { get { return Width; } }
    internal double c_PYL { get { return Height; } }

    internal void c_LA5(double x) { MoveLeftEdge(x); }
    internal void c_NA5(double y) { MoveTopEdge(y); }
    internal void c_NA5() { MoveTopEdge(); }
    internal bool c_OA5(SizeF size) { return CanFit(size); }
}

/// <summary>The part of a split container that goes on: the container and the widgets from an index on.</summary>
internal class SplitContainerRest : List<ILayoutWidget>, ILayoutWidgetContainer
{
    private readonly ILayoutWidgetContainer source;

    internal SplitContainerRest(ILayoutWidgetContainer container) : this(container, null, 0)
    {
    }

    internal SplitContainerRest(ILayoutWidgetContainer container, ILayoutWidget splitWidget, int index)
    {
        source = container;
        if (splitWidget != null) Add(splitWidget);
        for (int i = index + 1; container != null && i < container.Count; i++) Add(container[i]);
    }

    /// <summary>The container split.</summary>
    internal ILayoutWidgetContainer Container { get { return source; } }

    public IWidgetLayoutInfo WidgetLayoutInfo { get { return source == null ? null : source.WidgetLayoutInfo; } }

    public void Draw(DocumentRenderer renderer, LaidOutWidget layout)
    {
        if (source != null) source.Draw(renderer, layout);
    }
}

/// <summary>Where a table goes on after a page break: the table, the row and the cells split.</summary>
internal class SplitTableRest : ILayoutWidget
{
    public IWidgetLayoutInfo WidgetLayoutInfo { get { return TableWidget == null ? null : TableWidget.WidgetLayoutInfo; } }

    public void Draw(DocumentRenderer renderer, LaidOutWidget layout)
    {
        if (TableWidget != null) TableWidget.Draw(renderer, layout);
    }

    internal ITableWidget TableWidget;
    internal int RowIndex;
    internal SplitContainerRest[] SplitCells;

    internal SplitTableRest(ITableWidget table, int row) : this(table, row, null)
    {
    }

    internal SplitTableRest(ITableWidget table, int row, SplitContainerRest[] splitCells)
    {
        TableWidget = table;
        RowIndex = row;
        SplitCells = splitCells;
    }
}

/// <summary>A laid-out page: the readable RenderedPage under the names the page layouter uses.</summary>
internal class LaidOutPage : RenderedPage
{
    internal LaidOutPage(Section section, int number) : base(section, number)
    {
    }

    /// <summary>The page's index.</summary>
    internal int PageIndex { get { return PageNumber; } }

    internal PageSetup c_BB4 { get { return Setup; } }

    /// <summary>The laid-out widgets on the page.</summary>
    internal LaidOutWidgetList Widgets { get { return Lines; } }

    internal void c_XA4(int pageCount) { UpdatePageCountFields(pageCount); }

    internal void c_EC4(WordField field) { AddField(field); }

    internal RectangleF c_NC4(int columnIndex, ref float offset) { return GetBodyBounds(columnIndex, ref offset); }

    internal RectangleF c_OC4(int columnIndex, ref float offset, bool lastPage) { return GetSectionBodyBounds(columnIndex, ref offset, lastPage); }

    internal RectangleF c_ND4() { return GetHeaderBounds(); }

    internal RectangleF c_QD4() { return GetFooterBounds(); }

    /// <summary>Draws the page.</summary>
    internal void Draw(DocumentRenderer renderer) { Render(renderer); }
}

/// <summary>The laid-out pages of a document.</summary>
internal class LaidOutPages : List<LaidOutPage>
{
}

/// <summary>The pages drawn so far, kept for later calls.</summary>
internal class DrawnPageCache
{
    internal readonly List<DrawnPage> c_FLL = new List<DrawnPage>();
}

/// <summary>A drawn page: its image, and the bookmarks and hyperlinks placed on it.</summary>
internal class DrawnPage
{
    internal readonly Image Image;
    internal readonly object Hyperlinks;
    internal readonly List<Dictionary<string, PageBookmark>> Bookmarks;

    internal DrawnPage(Image image, object hyperlinks, List<Dictionary<string, PageBookmark>> bookmarks)
    {
        Image = image;
        Hyperlinks = hyperlinks;
        Bookmarks = bookmarks;
    }
}

/// <summary>A bookmark on a drawn page: its name, where it is and the page.</summary>
internal class PageBookmark
{
    internal string Name;
    internal RectangleF Bounds;
    internal int PageNumber;

    internal RectangleF c_HF4 { get { return Bounds; } set { Bounds = value; } }
    internal int c_JF4 { get { return PageNumber; } set { PageNumber = value; } }
}
