// Stand-in for the layout model that 113's renderer draws from and no part holds (LayoutWidget, RendererBase,
// LayoutContext, the widgets of text, splits and containers, the layout informations of paragraphs, cells and
// equations): written from the renderer's calls, with the members it reads. What the full layouter would fill in
// (line justification, tabs, lists, floating shapes, merged cells, cell alignment) stays at its empty value; the
// pages come from the plain layout in LayoutContext.LayoutDocument (text and inline pictures, lines broken at
// spaces, a new page when full; tables as rows stacked, each cell's paragraphs and nested tables laid out in the
// cell's width, a row as high as its tallest cell, the cells' borders their own or the table's).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ComponentPro.Word;
using ComponentPro.Word.Layout;

/// <summary>What the renderer's pass keeps for all pages: the page drawn, the bookmark links found.</summary>
internal abstract class RendererBase
{
    /// <summary>The equation fields (EQ) of the document with their layouts, which the renderer draws in their fields' place.</summary>
    internal List<EquationFieldLayout> EquationFields = new List<EquationFieldLayout>();

    /// <summary>An equation field and its laid-out parts.</summary>
    internal class EquationFieldLayout
    {
        internal WordField EQFieldEntity;
        internal LayoutElement2 LayouttedEQField;
    }

    /// <summary>The number of the page being drawn (1 for the first).</summary>
    [ThreadStatic]
    internal static int PageNumber;

    [ThreadStatic]
    private static List<Dictionary<string, BookmarkTarget>> bookmarkHyperlinks;

    /// <summary>For each page, the bookmark hyperlinks drawn on it, by bookmark name.</summary>
    internal static List<Dictionary<string, BookmarkTarget>> BookmarkHyperlinks
    {
        get { return bookmarkHyperlinks ?? (bookmarkHyperlinks = new List<Dictionary<string, BookmarkTarget>>()); }
        set { bookmarkHyperlinks = value; }
    }

    /// <summary>Where a bookmark was drawn: its name, page and bounds (the renderer keeps these to link to it).</summary>
    internal class Bookmark
    {
        private readonly string name;
        private readonly int pageNumber;
        private readonly RectangleF bounds;

        internal Bookmark(string name, int pageNumber, RectangleF bounds)
        {
            this.name = name;
            this.pageNumber = pageNumber;
            this.bounds = bounds;
        }

        internal string get_BookmarkName()
        {
            return name;
        }

        internal int get_PageNumber()
        {
            return pageNumber;
        }

        internal RectangleF get_Bounds()
        {
            return bounds;
        }
    }

    /// <summary>A link from a hyperlink or table of contents entry to a bookmark: where each stands.</summary>
    internal class BookmarkTarget
    {
        internal string HyperlinkValue;
        internal RectangleF SourceBounds;
        internal int SourcePageNumber;
        internal RectangleF TargetBounds;
        internal int TargetPageNumber;
        internal string TOCText;
        internal int TOCLevel;
    }
}

/// <summary>An element the layout places: a node of the document or a widget of the layout's own.</summary>
internal interface LayoutElement
{
    WidgetLayoutInfo LayoutInfo { get; }
}

/// <summary>A piece of text the renderer draws (a text range or a part of one).</summary>
internal interface TextSegmentWidget : LayoutElement
{
}

/// <summary>A text that measures its pieces.</summary>
internal interface StringWidget : TextSegmentWidget
{
    /// <summary>The size of a piece of the text in the element's font.</summary>
    SizeF MeasureText(string text);
}

/// <summary>A font as the layout keeps it; the renderer asks it for the System.Drawing font.</summary>
internal class LayoutFont
{
    private readonly Font font;

    internal LayoutFont(Font font)
    {
        this.font = font;
    }

    internal Font ToFont()
    {
        return font;
    }
}

/// <summary>Left, top, right and bottom distances.</summary>
internal class PaddingMargins
{
    internal float Left;
    internal float Top;
    internal float Right;
    internal float Bottom;

    internal PaddingMargins()
    {
    }

    internal PaddingMargins(float left, float top, float right, float bottom)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }
}

/// <summary>How a line's items are spread.</summary>
internal enum HorizontalAlignment2
{
    Left,
    Center,
    Right,
    Justify,
    Justified,
    Distribute
}

/// <summary>The alignment of a formatted text widget's text.</summary>
internal enum TextAlignment
{
    Left,
    Center,
    Right,
    Justify
}

/// <summary>What fills the space before a tab stop.</summary>
internal enum TabLeaderKind
{
    Spaces,
    Dotted,
    Hyphenated,
    Underlined,
    Single
}

/// <summary>A tab stop as the layout uses it: its position, justification and leader.</summary>
internal class LayoutTab
{
    internal float Position;
    internal TabJustification Justification;
    internal TabLeaderKind TabLeader;
}

/// <summary>What the layout keeps of an element between measuring and drawing.</summary>
internal class WidgetLayoutInfo
{
    internal bool IsVerticalText;
    internal bool IsSkip;
    internal bool IsFirstItemInPage;
    internal SizeF Size;
    internal LayoutFont Font;
}

/// <summary>The layout of an element with margins and paddings (a paragraph, a cell, a row).</summary>
internal class LayoutInfoWithMargins : WidgetLayoutInfo
{
    internal PaddingMargins Margins = new PaddingMargins();
    internal PaddingMargins Paddings = new PaddingMargins();
}

/// <summary>A paragraph's layout: its margins and paddings, the borders left out at a page break, its list label.</summary>
internal class ParagraphLayoutInfo : LayoutInfoWithMargins
{
    internal float FirstLineIndent;
    internal float BottomMargin;
    internal bool IsFirstLine = true;
    internal bool IsSectionEndMark;
    internal bool SkipTopBorder;
    internal bool SkipBottomBorder;
    internal bool SkipLeftBorder;
    internal bool SkipRightBorder;
    internal bool SkipHorizonatalBorder;
    internal CharacterFormat CharacterFormat;
    internal ListType CurrentListType;
    internal string ListValue = string.Empty;
    internal LayoutFont ListFont;
    internal ListNumberAlignment ListAlignment;
    internal float ListTab;
    internal LayoutTab ListTabStop;
}

/// <summary>A tab's layout: the tab stop it reached and the page margins it was measured against.</summary>
internal class ParagraphLayoutInfo2 : WidgetLayoutInfo
{
    internal LayoutTab m_currTab = new LayoutTab();
    internal double PageMarginLeft;
    internal double PageMarginRight;
    internal TabLeaderKind CurrTabLeader;
    internal bool IsTabWidthUpdatedBasedOnIndent;
}

/// <summary>A table row's layout: whether its height is exact (its cells' content clipped to it), its paddings.</summary>
internal class RowLayoutInfo : LayoutInfoWithMargins
{
    internal bool IsExactlyRowHeight;
}

/// <summary>A footnote reference's layout: the text range drawn and the footnote's number.</summary>
internal class FootnoteLayoutInfo : WidgetLayoutInfo
{
    internal TextRange TextRange;
    internal string FootnoteID;
}

/// <summary>A table cell's layout: the borders drawn on each side (after the conflicts with its neighbours are
/// settled), its margins and paddings, and whether it continues a merge.</summary>
internal class CellLayoutInfo : LayoutInfoWithMargins
{
    /// <summary>One border of a cell as drawn: style, width and colour, and the borders of the cells beside it.</summary>
    internal class BorderDescriptor
    {
        internal BorderStyle BorderLineStyle;
        internal float BorderLineWidth;
        internal Color BorderColor;
        internal Color BorderThemeColor;
        internal BorderDescriptor AdjCellLeftBorder;
        internal BorderDescriptor AdjCellRightBorder;

        internal BorderDescriptor(BorderStyle style, Color color, Color themeColor, float lineWidth)
        {
            BorderLineStyle = style;
            BorderColor = color.IsEmpty ? themeColor : color;
            BorderThemeColor = themeColor;
            BorderLineWidth = lineWidth;
        }

        /// <summary>The width the border takes on the page: none for no border, at least a hairline.</summary>
        internal float RenderingLineWidth
        {
            get
            {
                if (BorderLineStyle == BorderStyle.None)
                    return 0f;
                return BorderLineWidth > 0f ? BorderLineWidth : 0.5f;
            }
        }
    }

    internal BorderDescriptor LeftBorder;
    internal BorderDescriptor TopBorder;
    internal BorderDescriptor RightBorder;
    internal BorderDescriptor BottomBorder;
    internal BorderDescriptor PrevCellTopBorder;
    internal BorderDescriptor PrevCellBottomBorder;
    internal BorderDescriptor NextCellTopBorder;
    internal BorderDescriptor NextCellBottomBorder;
    /// <summary>The top border in segments (where the cells above differ), each with its width.</summary>
    internal Dictionary<BorderDescriptor, float> UpdatedTopBorders = new Dictionary<BorderDescriptor, float>();
    /// <summary>The segments for the row's part after a page break under a repeated header row.</summary>
    internal Dictionary<BorderDescriptor, float> UpdatedSplittedTopBorders;
    /// <summary>Where the cell's content is laid out (inside its margins and paddings).</summary>
    internal RectangleF CellContentLayoutingBounds;
    internal float TopPadding;
    internal float BottomPadding;
    internal float UpdatedTopPadding;
    internal bool SkipLeftBorder;
    internal bool SkipTopBorder;
    internal bool SkipRightBorder;
    internal bool SkipBottomBorder;
    internal bool IsRowMergeStart;
    internal bool IsRowMergeContinue;
    internal bool IsColumnMergeContinue;
}

/// <summary>A laid-out equation field (EQ) and its switches' parts.</summary>
internal class LayoutElement2
{
    internal enum SwitchKind
    {
        None,
        Radical,
        Array
    }

    internal SwitchKind SwitchType;
    internal RectangleF Bounds;
    internal StringAlignment Alignment;
    internal List<LayoutElement2> ChildEQFileds = new List<LayoutElement2>();
}

/// <summary>A text of an equation (a box of its layout), in its font.</summary>
internal class BoxElement : LayoutElement2
{
    internal string Text;
    internal Font Font;
}

/// <summary>A line of an equation (a fraction bar, a radical's stroke) between two points.</summary>
internal class EquationLine : LayoutElement2
{
    internal PointF Point1;
    internal PointF Point2;
}

/// <summary>A layout widget of its own (not a node of the document), with its layout information.</summary>
internal abstract class LayoutWidgetBase : LayoutElement
{
    internal WidgetLayoutInfo m_layoutInfo;

    public WidgetLayoutInfo LayoutInfo
    {
        get { return m_layoutInfo ?? (m_layoutInfo = new WidgetLayoutInfo()); }
    }
}

/// <summary>Part of a node's children placed as one (a paragraph's line, a cell's part on a page).</summary>
internal class ContainerWidget : LayoutWidgetBase
{
    /// <summary>The node whose children these are (a paragraph, a cell, a section).</summary>
    internal LayoutElement RealWidgetContainer;
    /// <summary>How many of the container's children it holds.</summary>
    internal int Count;

    internal ContainerWidget(LayoutElement realWidgetContainer, int count)
    {
        RealWidgetContainer = realWidgetContainer;
        Count = count;
    }
}

/// <summary>The part of a text placed on one line: the text element and the piece of its text.</summary>
internal class SplitTextWidget : LayoutWidgetBase
{
    internal StringWidget RealStringWidget;
    internal string SplittedText;

    internal SplitTextWidget(StringWidget realStringWidget, string splittedText)
    {
        RealStringWidget = realStringWidget;
        SplittedText = splittedText;
    }
}

/// <summary>A text the layout makes (a tab's leader): its format, paragraph and alignment.</summary>
internal class FormattedTextWidget : LayoutWidgetBase
{
    internal CharacterFormat CharacterFormat;
    internal TextAlignment Alignment;
    private readonly Paragraph paragraph;

    internal FormattedTextWidget(Paragraph paragraph, CharacterFormat format)
    {
        this.paragraph = paragraph;
        CharacterFormat = format;
    }

    internal WordDocument Document
    {
        get { return paragraph == null ? null : paragraph.Document; }
    }

    /// <summary>The paragraph the text stands in.</summary>
    internal Paragraph GetOwnerParagraph()
    {
        return paragraph;
    }
}

/// <summary>An item the layout adds to a page of its own (it draws nothing of itself; its children are drawn).</summary>
internal class PageLayoutItem : LayoutWidgetBase
{
}

/// <summary>A floating item's place holder in the text flow (it draws nothing there).</summary>
internal class FloatingWidget : LayoutWidgetBase
{
}

/// <summary>A widget whose children the renderer draws in a container of their own.</summary>
internal class RenderContainer : LayoutWidgetBase
{
}

/// <summary>Widgets kept aside for a later pass (shapes behind the text).</summary>
internal class WidgetList : List<LayoutWidget>
{
}

/// <summary>Font metrics in points, measured on a point-unit graphics.</summary>
internal class DocumentContext
{
    /// <summary>The font's line spacing.</summary>
    internal double GetLineSpacing(Font font)
    {
        return font.GetHeight(72f);
    }

    /// <summary>The font's cell height (ascent and descent).</summary>
    internal double GetCellHeight(Font font)
    {
        FontFamily family = font.FontFamily;
        int cell = family.GetCellAscent(font.Style) + family.GetCellDescent(font.Style);
        return font.SizeInPoints * cell / family.GetEmHeight(font.Style);
    }
}

/// <summary>The pages of a document, in order.</summary>
internal class SectionList : List<LayoutContext>
{
}

/// <summary>A transformation built step by step.</summary>
internal class MatrixBuilder
{
    internal Matrix Matrix = new Matrix();

    /// <summary>Scales by x and y after what the matrix does.</summary>
    internal void Scale(float x, float y)
    {
        Matrix.Scale(x, y, MatrixOrder.Append);
    }

    /// <summary>Applies the other matrix after what this one does.</summary>
    internal void Multiply(MatrixBuilder other)
    {
        Matrix.Multiply(other.Matrix, MatrixOrder.Append);
    }
}

/// <summary>An element placed on a page: its bounds, the element, the widgets inside it.</summary>
internal class LayoutWidget
{
    internal LayoutElement Widget;
    internal RectangleF Bounds;
    internal LayoutWidget Owner;
    private readonly List<LayoutWidget> childWidgets = new List<LayoutWidget>();

    /// <summary>The text drawn in place of the element's own (a page number).</summary>
    internal string TextTag;
    /// <summary>Width added to the line by justification, spread over its spaces.</summary>
    internal float SubWidth;
    internal int Spaces;
    internal float WordSpace;
    internal bool IsLastLine;
    internal bool IsLastItemInPage;
    internal bool IsContainsSpaceCharAtEnd;
    internal HorizontalAlignment2 HorizontalAlign;
    internal TabJustification PrevTabJustification;
    /// <summary>Where floating items cut into the widget.</summary>
    internal List<RectangleF> IntersectingBounds = new List<RectangleF>();
    private bool drawn;

    internal LayoutWidget(LayoutElement widget)
    {
        Widget = widget;
    }

    internal LayoutWidget(LayoutElement widget, RectangleF bounds) : this(widget)
    {
        Bounds = bounds;
    }

    internal List<LayoutWidget> ChildWidgets
    {
        get { return childWidgets; }
    }

    internal void Add(LayoutWidget child)
    {
        child.Owner = this;
        childWidgets.Add(child);
    }

    internal void RemoveAll()
    {
        childWidgets.Clear();
    }

    /// <summary>True when the element was drawn already on an earlier page (a widget repeated by the layout).</summary>
    internal bool IsAlreadyRendered(LayoutElement element)
    {
        return drawn && element == Widget;
    }

    internal void MarkRendered()
    {
        drawn = true;
    }

    internal void ResetDrawState()
    {
        drawn = false;
        for (int i = 0; i < childWidgets.Count; i++)
            childWidgets[i].ResetDrawState();
    }

    /// <summary>The bounds of a framed paragraph: the frame's size (its width and height where set, the
    /// paragraph's own otherwise) at the widget's place, inside the paragraph's margins.</summary>
    internal RectangleF CalculateFrameBounds(RectangleF bounds, ParagraphFormat format, ParagraphLayoutInfo info)
    {
        float width = format.FrameWidth != 0f ? format.FrameWidth : bounds.Width;
        float height = format.FrameHeight != 0f ? format.FrameHeight : bounds.Height;
        return new RectangleF(bounds.X - info.Margins.Left, bounds.Y - info.Margins.Top,
            width + info.Margins.Left + info.Margins.Right, height + info.Margins.Top + info.Margins.Bottom);
    }
}

/// <summary>
/// One laid-out page: its section and page setup, and its widgets in the order the renderer draws them (the
/// header, the body, the footer), with the page's notes and the shapes behind its text.
/// </summary>
internal class LayoutContext
{
    internal Section DocSection;
    internal PageSetup Setup;
    internal int Number;
    internal List<LayoutWidget> PageWidgets = new List<LayoutWidget>();
    internal List<LayoutWidget> FootnoteWidgets = new List<LayoutWidget>();
    internal List<LayoutWidget> EndnoteWidgets = new List<LayoutWidget>();
    internal WidgetList BehindWidgets = new WidgetList();
    internal int NumberOfBehindWidgetsInHeader;
    internal int NumberOfBehindWidgetsInFooter;
    internal Image BackgroundImage;
    internal Color BackgroundColor;

    internal LayoutContext(Section section, int number)
    {
        DocSection = section;
        Setup = section.PageSetup;
        Number = number;
    }

    /// <summary>
    /// The document's pages from a plain layout: each section starts a page of its page setup; its paragraphs
    /// go one under another in the area inside the margins (spacing before and after, left and first-line
    /// indents), their text ranges broken into lines at spaces, each line a widget of the paragraph under the
    /// paragraph's widget holding its pieces of a range as split text widgets (the sides with no border marked
    /// left out of the paragraph's border box); a new page begins where a line does not fit. The header and
    /// footer of each page are the section's odd (default) ones, their paragraphs laid out from the header and
    /// footer distances; a centred or right-aligned line is moved by the room at its end; an inline picture is
    /// a piece of its line; a page or column break goes on on a new page, a line break on a new line; a PAGE
    /// field is its page's number (its stored result passed over). A table goes row by row (see LayoutTable).
    /// Floating pictures, shapes, tabs, lists, justification and notes are not laid out (a justified line would
    /// be drawn word by word from the renderer's own measures, which Mono's GDI+ gives in pixels, not points).
    /// </summary>
    internal static SectionList LayoutDocument(WordDocument document)
    {
        SectionList pages = new SectionList();
        for (int s = 0; s < document.Sections.Count; s++)
        {
            Section section = document.Sections[s];
            LayoutContext page = NewPage(pages, section);
            RectangleF area = page.PageWidgets[1].Bounds;
            float y = area.Top;
            NodeCollection items = section.Body.ChildNodes;
            for (int p = 0; p < items.Count; p++)
            {
                if (items[p] is Paragraph)
                    y = LayoutParagraph((Paragraph)items[p], pages, ref page, 1, area.Left, area.Right, y, area.Bottom, null);
                else if (items[p] is Table)
                    y = LayoutTable((Table)items[p], pages, ref page, 1, area.Left, area.Right, y, area.Bottom, null);
            }
        }
        return pages;
    }

    // Lays the table out from y under the container (the page widget in the slot when null); returns the y under
    // it. Its rows go one under another, a row that does not fit on a new page (under a widget of the table of its
    // own); each cell's width is its own (an equal share where none is set), all scaled down to the room between
    // left and right if they need more; a cell's paragraphs and tables are laid out inside the table's left and
    // right paddings (on no new page); the row is as high as its tallest cell. A cell's borders are its own where
    // defined, else the table's.
    private static float LayoutTable(Table table, SectionList pages, ref LayoutContext page, int slot,
        float areaLeft, float areaRight, float y, float bottom, LayoutWidget container)
    {
        RowFormat tableFormat = table.TableFormat;
        float left = areaLeft + tableFormat.LeftIndent;
        LayoutWidget tableWidget = new LayoutWidget(table, new RectangleF(left, y, areaRight - left, 0f));
        (container ?? page.PageWidgets[slot]).Add(tableWidget);
        float top = y;
        for (int r = 0; r < table.Rows.Count; r++)
        {
            TableRow row = table.Rows[r];
            row.m_layoutInfo = new RowLayoutInfo();
            float[] widths = new float[row.Cells.Count];
            float total = 0f;
            for (int c = 0; c < row.Cells.Count; c++)
            {
                widths[c] = row.Cells[c].Width > 0f ? row.Cells[c].Width : (areaRight - left) / row.Cells.Count;
                total += widths[c];
            }
            float scale = total > areaRight - left && total > 0f ? (areaRight - left) / total : 1f;
            LayoutWidget rowWidget = new LayoutWidget(row, new RectangleF(left, y, total * scale, 0f));
            tableWidget.Add(rowWidget);
            float x = left;
            float height = 0f;
            for (int c = 0; c < row.Cells.Count; c++)
            {
                TableCell cell = row.Cells[c];
                float width = widths[c] * scale;
                LayoutWidget cellWidget = new LayoutWidget(cell, new RectangleF(x, y, width, 0f));
                rowWidget.Add(cellWidget);
                CellLayoutInfo info = new CellLayoutInfo();
                info.LeftBorder = CellBorder(cell.CellFormat.Borders.Left, tableFormat.Borders.Left);
                info.TopBorder = CellBorder(cell.CellFormat.Borders.Top, tableFormat.Borders.Top);
                info.RightBorder = CellBorder(cell.CellFormat.Borders.Right, tableFormat.Borders.Right);
                info.BottomBorder = CellBorder(cell.CellFormat.Borders.Bottom, tableFormat.Borders.Bottom);
                if (info.TopBorder != null)
                    info.UpdatedTopBorders.Add(info.TopBorder, width);
                float contentLeft = x + tableFormat.Paddings.Left;
                float contentRight = x + width - tableFormat.Paddings.Right;
                info.CellContentLayoutingBounds = new RectangleF(contentLeft, y, Math.Max(0f, contentRight - contentLeft), 0f);
                cell.m_layoutInfo = info;
                float cellY = y + tableFormat.Paddings.Top;
                SectionList none = new SectionList();
                for (int i = 0; i < cell.ChildNodes.Count; i++)
                {
                    if (cell.ChildNodes[i] is Paragraph)
                        cellY = LayoutParagraph((Paragraph)cell.ChildNodes[i], none, ref page, slot, contentLeft, contentRight, cellY, float.MaxValue, cellWidget);
                    else if (cell.ChildNodes[i] is Table)
                        cellY = LayoutTable((Table)cell.ChildNodes[i], none, ref page, slot, contentLeft, contentRight, cellY, float.MaxValue, cellWidget);
                }
                height = Math.Max(height, cellY + tableFormat.Paddings.Bottom - y);
                x += width;
            }
            if (y + height > bottom && y > page.PageWidgets[slot].Bounds.Top && pages.Count > 0)
            {
                // The row goes on a new page, under a widget of the table there.
                tableWidget.ChildWidgets.Remove(rowWidget);
                tableWidget.Bounds = new RectangleF(tableWidget.Bounds.X, top, tableWidget.Bounds.Width, y - top);
                page = NewPage(pages, page.DocSection);
                float newY = page.PageWidgets[slot].Bounds.Top;
                tableWidget = new LayoutWidget(table, new RectangleF(left, newY, areaRight - left, 0f));
                page.PageWidgets[slot].Add(tableWidget);
                tableWidget.Add(rowWidget);
                Offset(rowWidget, 0f, newY - y, false);
                top = y = newY;
            }
            rowWidget.Bounds = new RectangleF(rowWidget.Bounds.X, y, rowWidget.Bounds.Width, height);
            foreach (LayoutWidget cellWidget in rowWidget.ChildWidgets)
                cellWidget.Bounds = new RectangleF(cellWidget.Bounds.X, y, cellWidget.Bounds.Width, height);
            y += height;
        }
        tableWidget.Bounds = new RectangleF(tableWidget.Bounds.X, top, tableWidget.Bounds.Width, y - top);
        return y;
    }

    // A cell's border as drawn: the cell's own where defined, else the table's; none for no line.
    private static CellLayoutInfo.BorderDescriptor CellBorder(Border cellBorder, Border tableBorder)
    {
        Border border = cellBorder.IsBorderDefined ? cellBorder : tableBorder;
        if (border.BorderLineStyle == BorderStyle.None || (int)border.BorderLineStyle == 255)
            return null;
        return new CellLayoutInfo.BorderDescriptor(border.BorderLineStyle, border.Color, border.GetBorderThemeColor(), border.LineWidth);
    }

    private static LayoutContext NewPage(SectionList pages, Section section)
    {
        LayoutContext page = new LayoutContext(section, pages.Count + 1);
        SizeF size = page.Setup.PageSize;
        MarginsF margins = page.Setup.Margins;
        RectangleF body = new RectangleF(margins.Left, margins.Top, size.Width - margins.Left - margins.Right,
            size.Height - margins.Top - margins.Bottom);
        HeaderFooter header = section.HeadersFooters[HeaderFooterType.OddHeader];
        HeaderFooter footer = section.HeadersFooters[HeaderFooterType.OddFooter];
        page.PageWidgets.Add(new LayoutWidget(header, new RectangleF(body.Left, page.Setup.HeaderDistance, body.Width,
            Math.Max(0f, margins.Top - page.Setup.HeaderDistance))));
        page.PageWidgets.Add(new LayoutWidget(section, body));
        page.PageWidgets.Add(new LayoutWidget(footer, new RectangleF(body.Left, body.Bottom, body.Width,
            Math.Max(0f, size.Height - page.Setup.FooterDistance - body.Bottom))));
        pages.Add(page);
        LayoutHeaderFooter(header, page, 0, true);
        LayoutHeaderFooter(footer, page, 2, false);
        return page;
    }

    // A header's paragraphs go down from its top; a footer's end at its bottom (they never start a new page).
    private static void LayoutHeaderFooter(HeaderFooter headerFooter, LayoutContext page, int slot, bool fromTop)
    {
        if (headerFooter == null || headerFooter.Paragraphs.Count == 0)
            return;
        SectionList none = new SectionList();
        LayoutContext target = page;
        RectangleF area = page.PageWidgets[slot].Bounds;
        float y = area.Top;
        for (int p = 0; p < headerFooter.Paragraphs.Count; p++)
            y = LayoutParagraph(headerFooter.Paragraphs[p], none, ref target, slot, area.Left, area.Right, y, float.MaxValue, null);
        if (!fromTop)
        {
            // Moved up so the last line ends at the footer distance from the page's bottom.
            float shift = y - area.Bottom;
            if (shift > 0f)
                Offset(page.PageWidgets[slot], 0f, -shift, true);
        }
    }

    private static void Offset(LayoutWidget widget, float dx, float dy, bool childrenOnly)
    {
        if (!childrenOnly)
            widget.Bounds = new RectangleF(widget.Bounds.X + dx, widget.Bounds.Y + dy, widget.Bounds.Width, widget.Bounds.Height);
        for (int i = 0; i < widget.ChildWidgets.Count; i++)
            Offset(widget.ChildWidgets[i], dx, dy, false);
    }

    // Lays the paragraph out from y under the container (the page widget in the slot when null); returns the y under it.
    private static float LayoutParagraph(Paragraph paragraph, SectionList pages, ref LayoutContext page, int slot,
        float areaLeft, float areaRight, float y, float bottom, LayoutWidget container)
    {
        ParagraphFormat format = paragraph.ParagraphFormat;
        y += format.BeforeSpacing;
        float left = areaLeft + format.LeftIndent;
        float firstLeft = left + format.FirstLineIndent;
        float right = areaRight - format.RightIndent;
        LayoutWidget paragraphWidget = new LayoutWidget(paragraph, new RectangleF(left, y, right - left, 0f));
        ParagraphLayoutInfo info = new ParagraphLayoutInfo();
        info.Margins = new PaddingMargins(format.LeftIndent, format.BeforeSpacing, format.RightIndent, format.AfterSpacing);
        info.FirstLineIndent = format.FirstLineIndent;
        info.CharacterFormat = paragraph.BreakCharacterFormat;
        // The sides with no border are left out of the paragraph's border box.
        BorderCollection borders = format.Borders;
        info.SkipLeftBorder = borders.Left.BorderLineStyle == BorderStyle.None;
        info.SkipRightBorder = borders.Right.BorderLineStyle == BorderStyle.None;
        info.SkipTopBorder = borders.Top.BorderLineStyle == BorderStyle.None;
        info.SkipBottomBorder = borders.Bottom.BorderLineStyle == BorderStyle.None;
        info.SkipHorizonatalBorder = borders.Horizontal.BorderLineStyle == BorderStyle.None;
        paragraph.m_layoutInfo = info;
        (container ?? page.PageWidgets[slot]).Add(paragraphWidget);

        List<LayoutWidget> line = new List<LayoutWidget>();
        float x = firstLeft;
        float lineHeight = 0f;
        using (ParagraphLayouter layouter = new ParagraphLayouter())
        {
            FieldMark skipTo = null;
            foreach (ParagraphItem item in paragraph.Items)
            {
                // A PAGE field's stored result is passed over: the field shows the number of its page.
                if (skipTo != null)
                {
                    if (item == skipTo)
                        skipTo = null;
                    continue;
                }
                WordField field = item as WordField;
                if (field != null && field.FieldType == FieldType.FieldPage)
                {
                    string number = page.Number.ToString();
                    SizeF measured = layouter.MeasureText(field.GetFirstResultRange(), number);
                    LayoutWidget numberWidget = new LayoutWidget(field, new RectangleF(x, 0f, measured.Width, measured.Height));
                    numberWidget.TextTag = number;
                    line.Add(numberWidget);
                    x += measured.Width;
                    lineHeight = Math.Max(lineHeight, measured.Height);
                    skipTo = field.FieldEnd;
                    continue;
                }
                Picture picture = item as Picture;
                SizeF size = picture == null ? SizeF.Empty
                    : new SizeF(picture.ImageSize.Width * picture.WidthScale / 100f, picture.ImageSize.Height * picture.HeightScale / 100f);
                // An inline picture is a piece of the line, of its scaled size (as the renderer scales it); one whose
                // size is not known (not positive) is left out.
                if (picture != null && picture.TextWrappingStyle == TextWrappingStyle.Inline && picture.Image != null
                    && size.Width > 0f && size.Height > 0f && !float.IsInfinity(size.Width) && !float.IsInfinity(size.Height))
                {
                    if (x + size.Width > right && line.Count > 0)
                    {
                        y = PlaceLine(pages, ref page, slot, ref paragraphWidget, line, y, lineHeight, bottom);
                        line.Clear();
                        lineHeight = 0f;
                        x = left;
                    }
                    line.Add(new LayoutWidget(picture, new RectangleF(x, 0f, size.Width, size.Height)));
                    x += size.Width;
                    lineHeight = Math.Max(lineHeight, size.Height);
                    continue;
                }
                Break lineBreak = item as Break;
                if (lineBreak != null)
                {
                    // A page (or column) break ends the line and goes on at the top of a new page; a line break
                    // ends the line.
                    if (line.Count > 0 || lineBreak.BreakType == BreakType.LineBreak || lineBreak.BreakType == BreakType.TextWrapping)
                    {
                        // An empty line is one line of the paragraph mark's font.
                        if (lineHeight == 0f)
                            using (Font font = ParagraphLayouter.GetFont(paragraph.BreakCharacterFormat))
                                lineHeight = font.GetHeight(layouter.Graphics);
                        y = PlaceLine(pages, ref page, slot, ref paragraphWidget, line, y, lineHeight, bottom);
                    }
                    line.Clear();
                    lineHeight = 0f;
                    x = left;
                    if ((lineBreak.BreakType == BreakType.PageBreak || lineBreak.BreakType == BreakType.ColumnBreak) && pages.Count > 0)
                        y = ContinueOnNewPage(pages, ref page, slot, ref paragraphWidget);
                    continue;
                }
                TextRange range = item as TextRange;
                if (range == null || string.IsNullOrEmpty(range.Text))
                    continue;
                foreach (string word in Words(range.Text))
                {
                    SizeF measured = layouter.MeasureText(range, word);
                    if (x + measured.Width > right && line.Count > 0)
                    {
                        y = PlaceLine(pages, ref page, slot, ref paragraphWidget, line, y, lineHeight, bottom);
                        line.Clear();
                        lineHeight = 0f;
                        x = left;
                    }
                    // A word of the same range as the line's last piece joins that piece.
                    LayoutWidget last = line.Count > 0 ? line[line.Count - 1] : null;
                    SplitTextWidget piece = last == null ? null : last.Widget as SplitTextWidget;
                    if (piece != null && piece.RealStringWidget == range)
                    {
                        piece.SplittedText += word;
                        last.Bounds = new RectangleF(last.Bounds.X, 0f, last.Bounds.Width + measured.Width, measured.Height);
                    }
                    else
                        line.Add(new LayoutWidget(new SplitTextWidget(range, word), new RectangleF(x, 0f, measured.Width, measured.Height)));
                    x += measured.Width;
                    lineHeight = Math.Max(lineHeight, measured.Height);
                }
            }
            // An empty paragraph is one line of its mark's font.
            if (lineHeight == 0f)
                using (Font font = ParagraphLayouter.GetFont(paragraph.BreakCharacterFormat))
                    lineHeight = font.GetHeight(layouter.Graphics);
        }
        y = PlaceLine(pages, ref page, slot, ref paragraphWidget, line, y, lineHeight, bottom);
        y += format.AfterSpacing;
        return y;
    }

    // Places the line's pieces at y (on a new page when it does not fit above the bottom); returns the y under it.
    private static float PlaceLine(SectionList pages, ref LayoutContext page, int slot, ref LayoutWidget paragraphWidget,
        List<LayoutWidget> line, float y, float height, float bottom)
    {
        RectangleF area = page.PageWidgets[slot].Bounds;
        if (y + height > bottom && y > area.Top && pages.Count > 0)
        {
            y = ContinueOnNewPage(pages, ref page, slot, ref paragraphWidget);
            // A PAGE field on the line shows the new page's number.
            foreach (LayoutWidget piece in line)
                if (piece.Widget is WordField && ((WordField)piece.Widget).FieldType == FieldType.FieldPage)
                    piece.TextTag = page.Number.ToString();
        }
        // A line is a widget of the paragraph holding its pieces (the renderer draws a paragraph's borders and
        // shading from its first line).
        LayoutWidget lineWidget = new LayoutWidget(paragraphWidget.Widget,
            new RectangleF(paragraphWidget.Bounds.X, y, paragraphWidget.Bounds.Width, height));
        foreach (LayoutWidget piece in line)
        {
            // Each piece keeps its own height and stands on the line's bottom (a picture, a larger font).
            float pieceHeight = piece.Bounds.Height > 0f ? piece.Bounds.Height : height;
            piece.Bounds = new RectangleF(piece.Bounds.X, y + height - pieceHeight, piece.Bounds.Width, pieceHeight);
            lineWidget.Add(piece);
        }
        paragraphWidget.Add(lineWidget);
        // A centred or right-aligned line is moved by (half) the room left at its end.
        Paragraph paragraph = paragraphWidget.Widget as Paragraph;
        HorizontalAlignment alignment = paragraph == null ? HorizontalAlignment.Left : paragraph.ParagraphFormat.HorizontalAlignment;
        if (line.Count > 0 && (alignment == HorizontalAlignment.Center || alignment == HorizontalAlignment.Right))
        {
            float room = paragraphWidget.Bounds.Right - line[line.Count - 1].Bounds.Right;
            if (room > 0f)
                Offset(lineWidget, alignment == HorizontalAlignment.Center ? room / 2f : room, 0f, true);
        }
        RectangleF bounds = paragraphWidget.Bounds;
        paragraphWidget.Bounds = new RectangleF(bounds.X, bounds.Y, bounds.Width, y + height - bounds.Y);
        return y + height;
    }

    // Starts a page of the section; the paragraph goes on in a widget of its own at its top, the y returned.
    private static float ContinueOnNewPage(SectionList pages, ref LayoutContext page, int slot, ref LayoutWidget paragraphWidget)
    {
        page = NewPage(pages, page.DocSection);
        float y = page.PageWidgets[slot].Bounds.Top;
        LayoutWidget rest = new LayoutWidget(paragraphWidget.Widget,
            new RectangleF(paragraphWidget.Bounds.X, y, paragraphWidget.Bounds.Width, 0f));
        page.PageWidgets[slot].Add(rest);
        paragraphWidget = rest;
        return y;
    }

    // Words with the spaces after them, so a line breaks after a space.
    private static IEnumerable<string> Words(string text)
    {
        int start = 0;
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == ' ' || i == text.Length - 1)
            {
                yield return text.Substring(start, i - start + 1);
                start = i + 1;
            }
        }
    }
}
