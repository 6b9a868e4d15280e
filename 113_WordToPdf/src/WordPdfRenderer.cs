/*
 * Renders laid-out Word pages into PDF graphics by walking each page's layout widgets and sending
 * every layout element to a Draw overload chosen by its type. Draw(LayoutContext) picks the page
 * margin and paints the background and watermark. It then draws each header, footer and body
 * widget, putting footnotes and endnotes ahead of body widgets and flushing overlapped shapes
 * after each widget. While drawing, it records hyperlink rectangles in an instance list, and
 * bookmark positions and bookmark-link targets through the Bookmarks and BookmarkHyperlinksList
 * accessors, so links can later be matched to their destinations. The three-argument constructor
 * connects the PDF and GDI+ graphics, and ReleaseResources drops them and clears the collected
 * state.
 */
using System;
using System.Collections.Generic;

using CPPDFGraphics = ComponentPro.Pdf.Graphics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using ComponentPro.Word;
using Field = ComponentPro.Word.WordField;
using CheckBox = ComponentPro.Word.CheckBoxFormField;
using DropDown = ComponentPro.Word.DropDownFormField;
using WordOleObject = ComponentPro.Word.OleObject;


internal partial class WordPdfRenderer : RendererBase
{
    #region Constants
    /// <summary>
    /// A fraction of the way toward white, in the form ShadeColor takes for a positive ratio: at
    /// 0.2 a channel of 100 becomes (255 - 100) * 0.2 + 100 = 131.
    /// </summary>
    private const float LightenRatio = 0.2f;
    private const float DefaultIndent = 12.0f;
    private const float DefaultPadding = 4.0f;
    private const float DefaultSpacing = 10.0f;
    private const float BorderInset = 1.5f;

    /// <summary>
    /// Character 30 is the ASCII record separator and 173 (U+00AD) is the soft hyphen.
    /// </summary>
    private const char RecordSeparatorChar = (char)30;
    private const char SoftHyphenChar = (char)173;
    private const char SpaceChar = ' ';
    #endregion

    #region Fields
    /// <summary>
    /// Draw(LayoutContext) stores the page's left margin here, or the right margin on even-numbered
    /// pages when the document flag it checks is set.
    /// </summary>
    internal float Scale;

    private byte flags;

    /// <summary>
    /// RegisterHyperlink uses this as the source rectangle for bookmark links whose bookmark name
    /// starts with "_toc" in any letter case, instead of the bounds passed in.
    /// </summary>
    internal System.Drawing.RectangleF TocSourceBounds;

    internal Hyperlink CurrentHyperlink;

    /// <summary>
    /// [ThreadStatic] gives each thread its own list, and a static initializer would run on only
    /// one thread, so this field starts null on every thread.
    /// </summary>
    [ThreadStatic()]
    private static List<Dictionary<string, RendererBase.BookmarkTarget>> bookmarkHyperlinkScopes;

    /// <summary>
    /// The constructors do not create this stack; ReleaseResources clears it and sets it to null.
    /// </summary>
    internal Stack<System.Drawing.RectangleF> BoundsStack;

    /// <summary>
    /// Per-thread list of bookmark positions, filled by Draw(BookmarkStart) and searched by name in
    /// RecordBookmarkHyperlink.
    /// </summary>
    [ThreadStatic()]
    private static List<Bookmark> bookmarks;

    private String currentBookmarkName;

    private Field activeField;

    internal int PageCounter;

    private DocumentContext documentContext;

    internal Paragraph CurrentParagraph;

    private System.Drawing.Graphics graphics;

    internal int SectionCount;

    private System.Drawing.Graphics graphicsBmp;

    /// <summary>
    /// Each entry is a one-entry dictionary from link target to rectangle, so one target may appear
    /// many times without Dictionary.Add rejecting a duplicate key. ReleaseResources sets this to
    /// null, so links must be registered before that call.
    /// </summary>
    private List<Dictionary<string, System.Drawing.RectangleF>> hyperlinks;

    private int imageQuality;

    internal int NestingDepth;

    /// <summary>
    /// ReleaseResources clears this map and sets it to null.
    /// </summary>
    private Dictionary<int, LayoutWidget> overLappedShapeWidgets;

    private CPPDFGraphics.PdfGraphics pdfGraphics;

    #region (CRSProtection)
    internal TextRange CurrentTextRange;

    private System.Drawing.StringFormat stringFormat;

    private System.Drawing.RectangleF lastBounds;

    private float[] WaveOffsets;
    #endregion
    #endregion

    #region Methods
    /// <summary>
    /// Page counter, section count and nesting depth all start at 1, and the hyperlink list is
    /// created here. Both graphics fields stay null, so drawing relies on the three-argument
    /// constructor below.
    /// </summary>
    internal WordPdfRenderer()
    {
        this.TocSourceBounds = new System.Drawing.RectangleF();
        this.PageCounter = 1;
        this.SectionCount = 1;
        hyperlinks = new List<Dictionary<string, System.Drawing.RectangleF>>();
        NestingDepth = 1;
        this.WaveOffsets = new float[] { -0.75f, -0.75f, 1f, -0.75f, -0.75f };
    }

    internal WordPdfRenderer(CPPDFGraphics.PdfGraphics pdf, System.Drawing.Graphics drawingGraphics, GraphicsUnit pageUnit)
        : this()
    {
        // A null PDF target is rejected with an ArgumentException carrying the text "Graphics".
        if (pdf == null)
        {
            throw new System.ArgumentException("Graphics");
        }
        pdfGraphics = pdf;
        // Both surfaces get the same page unit, so coordinates measured on the GDI+ graphics line
        // up with those drawn on the PDF graphics.
        pdfGraphics.PageUnit = pageUnit;

        graphics = drawingGraphics;
        graphics.PageUnit = pageUnit;
    }
    #endregion

    #region (CRSProtection)
    /// <summary>
    /// Builds a link from the current bookmark name, the given rectangle and the current page. It
    /// then scans the recorded bookmarks and copies the target bounds and page from the first one
    /// with the same name. If the bookmark has not been drawn yet, the target fields keep their
    /// default values. The link is stored as a one-entry dictionary keyed by the name.
    /// </summary>
    private void RecordBookmarkHyperlink(System.Drawing.RectangleF sourceBounds)
    {
        Dictionary<string, RendererBase.BookmarkTarget> link = new Dictionary<string, RendererBase.BookmarkTarget>();
        RendererBase.BookmarkTarget target = new RendererBase.BookmarkTarget();
        target.HyperlinkValue = this.get_CurrentBookmarkName();
        target.SourceBounds = sourceBounds;
        target.SourcePageNumber = RendererBase.PageNumber;
        foreach (Bookmark bookmark in get_Bookmarks())
        {
            if (bookmark.get_BookmarkName() == this.get_CurrentBookmarkName())
            {
                target.TargetBounds = bookmark.get_Bounds();
                target.TargetPageNumber = bookmark.get_PageNumber();
                break;
            }
        }
        link.Add(target.HyperlinkValue, target);
        get_BookmarkHyperlinksList().Add(link);
    }

    /// <summary>
    /// Points 1 to 3 form the arrow-head triangle, so the array needs at least four points. The
    /// triangle is added to the path as a closed figure and also filled at once on the GDI+
    /// graphics in the pen's colour, made fully opaque.
    /// </summary>
    private void FillArrowHead(System.Drawing.PointF[] points, ref CPPDFGraphics.PdfPath path, CPPDFGraphics.PdfPen pen)
    {
        System.Drawing.PointF[] head;
        head = new System.Drawing.PointF[] { points[1], points[2], points[3] };
        path.AddPolygon(head);
        path.CloseFigure();
        this.get_Graphics().FillPolygon(new SolidBrush(Color.FromArgb(pen.Color.R, pen.Color.G, pen.Color.B)), head);
    }

    /// <summary>
    /// Builds the link target from the hyperlink type. A file link gets its path and a web link its
    /// URI, each with a "#bookmark" fragment added when the link is local and names a non-empty
    /// bookmark. An email link gets its URI only. Bookmark links go to the bookmark-link list and
    /// return early. Any other type is stored with an empty-string target. For example, a local web
    /// link with URI "a.htm" and bookmark "x" is stored under "a.htm#x".
    /// </summary>
    private void RegisterHyperlink(Hyperlink hyperlink, System.Drawing.RectangleF bounds)
    {
        string target = "";
        string fragment = string.Empty;
        if (hyperlink.c_NKL.IsLocal && hyperlink.c_NKL.HyperlinkBookmark != null && hyperlink.c_NKL.HyperlinkBookmark != string.Empty)
        {
            fragment = "#" + hyperlink.c_NKL.HyperlinkBookmark;
        }
        Dictionary<string, RendererBase.BookmarkTarget> bookmarkLink;
        RendererBase.BookmarkTarget bookmarkTarget;
        switch (hyperlink.Type)
        {
            case HyperlinkType.File:
                target = hyperlink.FilePath + fragment;
                break;
            case HyperlinkType.WebLink:
                target = hyperlink.Uri + fragment;
                break;
            case HyperlinkType.Email:
                target = hyperlink.Uri;
                break;
            case HyperlinkType.Bookmark:
                bookmarkLink = new Dictionary<string, RendererBase.BookmarkTarget>();
                bookmarkTarget = new RendererBase.BookmarkTarget();
                // Quotation marks are stripped from the field value, and the result becomes both
                // the link value and its dictionary key.
                bookmarkTarget.HyperlinkValue = hyperlink.c_NKL.FieldValue.Replace("\"", string.Empty);

                if (hyperlink.BookmarkName.ToLower().StartsWith("_toc"))
                {
                    bookmarkTarget.SourceBounds = TocSourceBounds;
                }
                else
                {
                    bookmarkTarget.SourceBounds = bounds;
                }
                bookmarkTarget.SourcePageNumber = RendererBase.PageNumber;
                bookmarkLink.Add(bookmarkTarget.HyperlinkValue, bookmarkTarget);
                get_BookmarkHyperlinksList().Add(bookmarkLink);
                return;
        }

        // A fresh one-entry dictionary per link keeps equal targets from colliding in a single
        // dictionary.
        Dictionary<string, System.Drawing.RectangleF> link = new Dictionary<string, System.Drawing.RectangleF>();
        link.Add(target, bounds);
        hyperlinks.Add(link);
        return;
    }

    /// <summary>
    /// Climbs the owner chain until the widget sits directly in a section, or is a container whose
    /// real container is a section; the chain is expected to reach one. The loop then walks the
    /// following siblings and stretches the height so the bottom matches each sibling's bottom. It
    /// stops after the first sibling that is not a hidden paragraph, and that sibling's extent is
    /// still included. Example: with a bottom of 100, a hidden paragraph ending at 120 adds 20,
    /// then a visible one ending at 140 adds 20 more and ends the loop.
    /// </summary>
    private void ExtendBoundsOverHiddenParagraphs(LayoutWidget widget, ref System.Drawing.RectangleF bounds)
    {
        while (!(widget.Owner.Widget is Section)
            && !(widget.Widget is ContainerWidget && (widget.Widget as ContainerWidget).RealWidgetContainer is Section))
        {
            widget = widget.Owner;
        }

        int index = (widget.Owner.ChildWidgets).IndexOf(widget);
        for (int i = index + 1; i < widget.Owner.ChildWidgets.Count; i++)
        {
            bounds.Height += (widget.Owner.ChildWidgets[i].Bounds.Bottom - bounds.Bottom);
            if (!(widget.Owner.ChildWidgets[i].Widget is Paragraph))
            {
                return;
            }
            if (!(widget.Owner.ChildWidgets[i].Widget as Paragraph).BreakCharacterFormat.Hidden)
            {
                return;
            }
        }
    }

    /// <summary>
    /// Adds the segments from point 1 to point 2 and from point 2 to point 3, leaving the segment
    /// from point 0 to point 1 out of the path.
    /// </summary>
    private void AddBottomBorderLines(System.Drawing.PointF[] points, ref CPPDFGraphics.PdfPath path)
    {
        path.AddLine(points[1], points[2]);
        path.AddLine(points[2], points[3]);
    }

    /// <summary>
    /// Moves the line by the gap between the requested top and what GetMinTop returns; a zero gap
    /// leaves the layout untouched.
    /// </summary>
    private void AdjustLineBaseline(LayoutElement2 line, float x, float top)
    {
        float offset = top - this.GetMinTop(line, top);
        if (offset != 0f)
        {
            this.OffsetLayout(line, x, offset);
        }
    }

    /// <summary>
    /// Only the first four points count. Each edge is the minimum or maximum of their coordinates.
    /// Example: (0,0), (10,2), (12,8) and (1,6) give left 0, top 0, width 12 and height 8.
    /// </summary>
    private System.Drawing.RectangleF GetBoundingRectangle(System.Drawing.PointF[] points)
    {
        float left = points[0].X;
        for (int i = 0; i < 4; i++)
        {
            if (points[i].X < left)
            {
                left = points[i].X;
            }
        }
        float right = points[3].X;
        for (int i = 0; i < 4; i++)
        {
            if (points[i].X > right)
            {
                right = points[i].X;
            }
        }
        float top = points[0].Y;
        for (int i = 0; i < 4; i++)
        {
            if (points[i].Y < top)
            {
                top = points[i].Y;
            }
        }
        float bottom = points[3].Y;
        for (int i = 0; i < 4; i++)
        {
            if (points[i].Y > bottom)
            {
                bottom = points[i].Y;
            }
        }
        return new System.Drawing.RectangleF(left, top, right - left, bottom - top);
    }

    /// <summary>
    /// A negative ratio darkens each channel by the factor 1 + ratio: -0.25 turns 200 into 150. A
    /// positive ratio moves each channel that fraction of the way to 255: 0.5 turns 100 into 177.5,
    /// which truncates to 177. Alpha is kept. A ratio outside -1 to 1 pushes a channel outside 0 to
    /// 255, and Color.FromArgb then throws.
    /// </summary>
    private Color ShadeColor(Color color, float ratio)
    {
        float red = color.R;
        float green = color.G;
        float blue = color.B;
        if (ratio < 0f)
        {
            ratio = 1f + ratio;
            red *= ratio;
            green *= ratio;
            blue *= ratio;
        }
        else
        {
            red = (255f - red) * ratio + red;
            green = (255f - green) * ratio + green;
            blue = (255f - blue) * ratio + blue;
        }
        return Color.FromArgb(color.A, (int)red, (int)green, (int)blue);
    }
    #endregion

    #region (CPS)
    /// <summary>
    /// Each field is checked for null before it is released, so a second call does nothing. Only
    /// the bitmap graphics are disposed; the collections are cleared and then dropped.
    /// </summary>
    internal void ReleaseResources()
    {
        if (graphics != null)
        {
            // The page's PDF graphics need no finishing: the PDF document draws what they recorded when it is saved.
            graphics = null;
        }

        // This graphics object is owned here, so it is disposed and not just dropped.
        if (graphicsBmp != null)
        {
            graphicsBmp.Dispose();
            graphicsBmp = null;
        }
        if (hyperlinks != null)
        {
            hyperlinks.Clear();
            hyperlinks = null;
        }
        if (overLappedShapeWidgets != null)
        {
            overLappedShapeWidgets.Clear();
            overLappedShapeWidgets = null;
        }
        if (BoundsStack != null)
        {
            BoundsStack.Clear();
            BoundsStack = null;
        }
    }

    /// <summary>
    /// The end is always the tip. The start is point 1 when useSecondPoint is true and point 0
    /// otherwise, so the array needs two points in the first case.
    /// </summary>
    private void GetLineEndPoints(bool useSecondPoint, System.Drawing.PointF tip, System.Drawing.PointF[] points, ref System.Drawing.PointF start, ref System.Drawing.PointF end)
    {
        if (useSecondPoint)
        {
            start = new System.Drawing.PointF(points[1].X, points[1].Y);
            end = tip;
            return;
        }
        start = new System.Drawing.PointF(points[0].X, points[0].Y);
        end = tip;
    }

    /// <summary>
    /// While a bookmark name is current, every node passed here records a link for its widget's
    /// bounds. The span ends when the next sibling is the end mark of the current reference field,
    /// which clears both the name and the field.
    /// </summary>
    internal void FinishBookmarkNode(Node node, LayoutWidget widget)
    {
        if (this.get_CurrentBookmarkName() != null && this.get_CurrentBookmarkName() != null)
        {
            this.RecordBookmarkHyperlink(widget.Bounds);
            if (node.NextSibling is FieldMark && (node.NextSibling as FieldMark).Type == FieldMarkType.FieldEnd
                && (node.NextSibling as FieldMark) == this.get_CurrentRefField().FieldEnd)
            {
                this.set_CurrentBookmarkName(null);
                this.set_CurrentRefField(null);
            }
        }
    }

    /// <summary>
    /// Tries the requested style first. If the Font constructor throws, the catch adds every style
    /// the family reports as available and tries again. For example, a family that only offers Bold
    /// turns a Regular request into Bold. If the family name itself is unknown, the FontFamily
    /// constructor throws inside the catch and the exception reaches the caller.
    /// </summary>
    private System.Drawing.Font CreateFontSafe(string familyName, float size, FontStyle style)
    {
        FontFamily family;

        try
        {
            return new System.Drawing.Font(familyName, size, style);
        }
        catch
        {
            family = new FontFamily(familyName);
            if (family.IsStyleAvailable(FontStyle.Bold))
            {
                style |= FontStyle.Bold;
            }
            if (family.IsStyleAvailable(FontStyle.Italic))
            {
                style |= FontStyle.Italic;
            }
            if (family.IsStyleAvailable(FontStyle.Underline))
            {
                style |= FontStyle.Underline;
            }
            if (family.IsStyleAvailable(FontStyle.Strikeout))
            {
                style |= FontStyle.Strikeout;
            }
            return new System.Drawing.Font(familyName, size, style);
        }
    }

    /// <summary>
    /// The compound-line step may return a different pen, so its result replaces the original pen.
    /// The line join and cap come from property values read from the shape and are normalised
    /// before use.
    /// </summary>
    private CPPDFGraphics.PdfPen CreateShapePen(ComponentPro.Word.InlineShapeObject shape)
    {
        System.Drawing.Color color = this.GetShapeLineColor(shape);
        CPPDFGraphics.PdfPen pen = new CPPDFGraphics.PdfPen(new CPPDFGraphics.PdfColor(color));
        pen = this.ApplyCompoundStyle(shape, pen);
        pen.LineJoin = this.NormalizeLineJoin((CPPDFGraphics.PdfLineJoin)(int)shape.c_J0W.GetPropertyValue(470));
        pen.LineCap = this.NormalizeLineCap((CPPDFGraphics.PdfLineCap)(int)shape.c_J0W.GetPropertyValue(471));
        return pen;
    }

    /// <summary>
    /// Offsets are percentages of the size, and only negative ones change anything here; positive
    /// ones are left to ComputeFillBounds as a crop. When both offsets on an axis are negative, the
    /// size shrinks to W * W / visible and moves by each side's share of the shrinkage. Example:
    /// width 100 with left -10 and right -10 gives a visible width of 120 and a new width of 83.33,
    /// moved right by 0.5 * 16.67 = 8.33. A single negative left offset of -10 moves X by 10 and
    /// cuts the width to 90.
    /// </summary>
    private void ApplyFillRectangleOffsets(Picture picture, ref System.Drawing.RectangleF bounds, ref System.Drawing.SizeF size)
    {
        FillOffsets offsets = picture.FillRectangle;
        float visibleHeight = size.Height - size.Height * (offsets.TopOffset + offsets.BottomOffset) / 100f;
        float visibleWidth = size.Width - size.Width * (offsets.LeftOffset + offsets.RightOffset) / 100f;
        float heightScale = size.Height * 100f / visibleHeight;
        float widthScale = size.Width * 100f / visibleWidth;
        float scaledWidth = widthScale * size.Width / 100f;
        float scaledHeight = heightScale * size.Height / 100f;
        if (offsets.LeftOffset < 0f && offsets.RightOffset < 0f)
        {
            bounds.X += offsets.LeftOffset / (offsets.LeftOffset + offsets.RightOffset) * (size.Width - scaledWidth);
            size.Width = scaledWidth;
        }
        else if (offsets.LeftOffset < 0f)
        {
            bounds.X -= offsets.LeftOffset * size.Width / 100f;
            size.Width += offsets.LeftOffset * size.Width / 100f;
        }
        else if (offsets.RightOffset < 0f)
        {
            size.Width += offsets.RightOffset * size.Width / 100f;
        }
        if (offsets.TopOffset < 0f && offsets.BottomOffset < 0f)
        {
            bounds.Y += offsets.TopOffset / (offsets.TopOffset + offsets.BottomOffset) * (size.Height - scaledHeight);
            size.Height = scaledHeight;
            // The vertical branches return early, which is harmless because the horizontal
            // adjustment is already finished.
            return;
        }
        if (offsets.TopOffset < 0f)
        {
            bounds.Y -= offsets.TopOffset * size.Height / 100f;
            size.Height += offsets.TopOffset * size.Height / 100f;
            return;
        }
        if (offsets.BottomOffset < 0f)
        {
            size.Height += offsets.BottomOffset * size.Height / 100f;
        }
    }

    /// <summary>
    /// Turns positive fill offsets into a crop rectangle in image pixels; negative or zero offsets
    /// leave that side uncropped. Example: an image 200 wide with left 10 and right 20 gives X =
    /// 20, a right crop of 40 and a width of 140.
    /// </summary>
    private System.Drawing.RectangleF ComputeFillBounds(Picture picture)
    {
        System.Drawing.RectangleF crop;
        crop = new System.Drawing.RectangleF();
        float right = 0f;
        float bottom = 0f;
        FillOffsets offsets = picture.FillRectangle;
        if (offsets.LeftOffset > 0f)
        {
            crop.X = offsets.LeftOffset * picture.Image.Width / 100f;
        }
        if (offsets.TopOffset > 0f)
        {
            crop.Y = offsets.TopOffset * picture.Image.Height / 100f;
        }
        if (offsets.RightOffset > 0f)
        {
            right = offsets.RightOffset * picture.Image.Width / 100f;
        }
        if (offsets.BottomOffset > 0f)
        {
            bottom = offsets.BottomOffset * picture.Image.Height / 100f;
        }
        crop.Width = picture.Image.Width - (crop.X + right);
        crop.Height = picture.Image.Height - (crop.Y + bottom);
        return crop;
    }

    /// <summary>
    /// Multiplies by an approximation of pi / 180, so 90 degrees gives about 1.5708.
    /// </summary>
    private double DegreesToRadians(double degrees)
    {
        return degrees * 0.017453292519;
    }

    /// <summary>
    /// The page rectangle is truncated to whole units. Background and watermark are painted only
    /// when the page has widgets, and the first widget is read as the header/footer. The watermark
    /// rectangle starts at widget 2's position, spans the client width and ends at widget 1's top.
    /// It is deferred until widget 1 has been drawn when its order index is not int.MaxValue and
    /// the header holds a wrapping object.
    /// </summary>
    internal void Draw(LayoutContext page)
    {
        this.Scale = page.Setup.Margins.Left;
        if (page.DocSection.Document.c_Q5W.c_YJY && page.Number % 2 == 0)
        {
            this.Scale = page.Setup.Margins.Right;
        }
        this.get_PDFGraphics().WordPageBounds = new System.Drawing.RectangleF(0f, 0f, (int)page.Setup.PageSize.Width, (int)page.Setup.PageSize.Height);
        bool watermarkDeferred = false;
        if (page.PageWidgets.Count != 0)
        {
            if (page.DocSection.Document.Background.Type == BackgroundType.PicType && page.BackgroundImage != null)
            {
                this.DrawPageImage(page.BackgroundImage, page.Setup);
            }
            if (page.DocSection.Document.Background.Type == BackgroundType.ColorType)
            {
                this.FillRectangle(page.BackgroundColor, (int)page.Setup.PageSize.Width, (int)page.Setup.PageSize.Height);
            }
            if (((page.PageWidgets)[0].Widget as HeaderFooter).WriteWatermark && !this.IsBlankWatermark(page.DocSection.Document.Watermark))
            {
                if (page.DocSection.Document.Watermark != null && page.DocSection.Document.Watermark.OrderIndex != 2147483647)
                {
                    watermarkDeferred = this.HeaderHasWrappingObject(page);
                }
                if (!watermarkDeferred)
                {
                    this.DrawWatermark(page.DocSection.Document.Watermark, page.Setup, new System.Drawing.RectangleF(page.PageWidgets[2].Bounds.X, page.PageWidgets[2].Bounds.Y, page.Setup.ClientWidth, page.PageWidgets[1].Bounds.Y - page.PageWidgets[2].Bounds.Y));
                }
            }
        }
        bool firstWidget = true;
        for (int i = 0; i < page.PageWidgets.Count; i++)
        {
            LayoutWidget pageWidget = page.PageWidgets[i];
            bool isBody = !(pageWidget.Widget is HeaderFooter);
            // Only the first widget resolves the combined count of header and footer
            // behind-widgets; later body widgets resolve all behind-widgets.
            if ((page.NumberOfBehindWidgetsInHeader > 0 || page.NumberOfBehindWidgetsInFooter > 0) && firstWidget)
            {
                firstWidget = false;
                int behindCount = page.NumberOfBehindWidgetsInHeader + page.NumberOfBehindWidgetsInFooter;
                this.ResolveOverlaps(page.BehindWidgets, pageWidget.Widget, behindCount, isBody);
            }
            else if (!(pageWidget.Widget is HeaderFooter) && page.BehindWidgets.Count > 0)
            {
                this.ResolveOverlaps(page.BehindWidgets, pageWidget.Widget, page.BehindWidgets.Count, true);
            }
            if (!(pageWidget.Widget is HeaderFooter))
            {
                // Footnotes and endnotes are drawn before each body widget, and overlapped shapes
                // are flushed after every widget.
                for (int j = 0; j < page.FootnoteWidgets.Count; j++)
                {
                    this.Draw(page.FootnoteWidgets[j], true);
                }
                for (int k = 0; k < page.EndnoteWidgets.Count; k++)
                {
                    this.Draw(page.EndnoteWidgets[k], true);
                }
            }
            this.Draw(pageWidget, isBody);
            this.FlushOverlappedShapes(isBody);
            if (i == 1)
            {
                if (watermarkDeferred)
                {
                    this.DrawWatermark(page.DocSection.Document.Watermark, page.Setup, new System.Drawing.RectangleF(page.PageWidgets[2].Bounds.X, page.PageWidgets[2].Bounds.Y, page.Setup.ClientWidth, page.PageWidgets[1].Bounds.Y - page.PageWidgets[2].Bounds.Y));
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the last line of the first child paragraph before drawing, unless that line uses
    /// distributed alignment or does not end in text. Every item is marked as a last-line item. The
    /// first item, or the second when the paragraph starts with a floating item, loses Spaces *
    /// WordSpace of width. Each inline item is then packed against the previous one, shedding its
    /// word spacing only when SubWidth is non-zero. Non-inline text boxes, pictures, charts and
    /// shapes keep their place. Example: an item at X 10, width 50, with 2 spaces of 3 becomes
    /// width 44, and the next item starts at 54.
    /// </summary>
    internal void Draw(ContainerWidget container, LayoutWidget widget)
    {
        if (widget.ChildWidgets.Count > 0)
        {
            LayoutWidget firstChild = widget.ChildWidgets[0];
            if (firstChild.Widget is ContainerWidget && (firstChild.ChildWidgets).Count > 0)
            {
                Paragraph paragraph = ((firstChild.Widget as ContainerWidget).RealWidgetContainer as Paragraph);
                LayoutWidget lastLine = firstChild.ChildWidgets[firstChild.ChildWidgets.Count - 1];
                int count = lastLine.ChildWidgets.Count;
                if (count > 0 && lastLine.ChildWidgets[0].HorizontalAlign != HorizontalAlignment2.Distribute)
                {
                    if (lastLine.ChildWidgets[count - 1].Widget is SplitTextWidget || lastLine.ChildWidgets[count - 1].Widget is TextRange)
                    {
                        for (int i = 0; i < lastLine.ChildWidgets.Count; i++)
                        {
                            lastLine.ChildWidgets[i].IsLastLine = true;
                        }
                        int first = 0;
                        // The first item is skipped when the paragraph reports StartsWithFloatingItem as true.
                        if (paragraph != null && paragraph.StartsWithFloatingItem() == true)
                            first = 1;
                        lastLine.ChildWidgets[first].Bounds = new System.Drawing.RectangleF(lastLine.ChildWidgets[first].Bounds.X, lastLine.ChildWidgets[first].Bounds.Y, lastLine.ChildWidgets[first].Bounds.Width - Convert.ToSingle(lastLine.ChildWidgets[first].Spaces * lastLine.ChildWidgets[first].WordSpace), lastLine.ChildWidgets[first].Bounds.Height);
                        for (int j = first + 1; j < lastLine.ChildWidgets.Count; j++)
                        {
                            LayoutWidget previous = lastLine.ChildWidgets[j - 1];
                            LayoutWidget current = lastLine.ChildWidgets[j];
                            if (!(previous.Widget is TextBox) && !(previous.Widget is Picture) && !(previous.Widget is Chart) && !(previous.Widget is ComponentPro.Word.Shape) || (previous.Widget as ParagraphItem).GetTextWrappingStyle() == TextWrappingStyle.Inline)
                            {
                                if (!(current.Widget is TextBox) && !(current.Widget is Picture) && !(current.Widget is Chart) && !(current.Widget is ComponentPro.Word.Shape) || (current.Widget as ParagraphItem).GetTextWrappingStyle() == TextWrappingStyle.Inline)
                                {
                                    System.Drawing.RectangleF bounds = current.Bounds;
                                    float width = bounds.Width - ((current.SubWidth != 0f) ? Convert.ToSingle(current.Spaces * current.WordSpace) : 0f);
                                    current.Bounds = new System.Drawing.RectangleF(previous.Bounds.X + previous.Bounds.Width, current.Bounds.Y, width, current.Bounds.Height);
                                }
                            }
                        }
                    }
                }
            }
        }
        this.Draw(container.RealWidgetContainer, widget);
        return;
    }

    /// <summary>
    /// Sends render containers straight to Render.
    /// </summary>
    internal void Draw(RenderContainer container, LayoutWidget widget)
    {
        this.Render(container, widget);
    }

    /// <summary>
    /// Word nodes are dispatched on their node type; footnotes go to Render, and unmatched types
    /// fall back to Render(widget). Other elements are tested as ContainerWidget, SplitTextWidget,
    /// PageLayoutItem and FloatingWidget in that order, so the first match wins, and anything else
    /// is rendered generically.
    /// </summary>
    internal void Draw(LayoutElement element, LayoutWidget widget)
    {
        if (element is ComponentPro.Word.Node)
        {
            NodeType nodeType = (element as ComponentPro.Word.Node).NodeType;
            switch (nodeType)
            {
                case ComponentPro.Word.NodeType.Paragraph:
                    this.Draw(element as Paragraph, widget);
                    return;
                case ComponentPro.Word.NodeType.BlockContentControl:
                    this.Draw(element as BlockContentControl, widget);
                    return;
                case ComponentPro.Word.NodeType.InlineContentControl:
                    this.Draw(element as InlineContentControl, widget);
                    return;
                default:
                    switch (nodeType)
                    {
                        case ComponentPro.Word.NodeType.Table:
                            this.Draw(element as Table, widget);
                            return;
                        case ComponentPro.Word.NodeType.TableRow:
                            this.Draw(element as TableRow, widget);
                            return;
                        case ComponentPro.Word.NodeType.TableCell:
                            this.Draw(element as TableCell, widget);
                            return;
                        case ComponentPro.Word.NodeType.TextRange:
                            this.Draw(element as TextRange, widget);
                            return;
                        case ComponentPro.Word.NodeType.Picture:
                            this.Draw(element as Picture, widget);
                            return;
                        case ComponentPro.Word.NodeType.Field:
                            this.Draw(element as Field, widget);
                            return;
                        case ComponentPro.Word.NodeType.DropDown:
                            this.Draw(element as DropDown, widget);
                            return;
                        case ComponentPro.Word.NodeType.CheckBox:
                            this.Draw(element as CheckBox, widget);
                            return;
                        case ComponentPro.Word.NodeType.Bookmark:
                            this.Draw(element as BookmarkStart, widget);
                            return;
                        case ComponentPro.Word.NodeType.Ole:
                            this.Draw(element as WordOleObject, widget);
                            return;
                        case ComponentPro.Word.NodeType.Shape:
                            this.Draw(element as ComponentPro.Word.Shape, widget);
                            return;
                        case ComponentPro.Word.NodeType.GroupShape:
                            this.Draw(element as FormattedTextWidget, widget);
                            return;
                        case ComponentPro.Word.NodeType.TextBox:
                            this.Draw(element as TextBox, widget);
                            return;
                        case ComponentPro.Word.NodeType.Footnote:
                            this.Render(element as Footnote, widget);
                            return;
                        case ComponentPro.Word.NodeType.Symbol:
                            this.Draw(element as Symbol, widget);
                            return;
                        case ComponentPro.Word.NodeType.Chart:
                            this.Draw(element as Chart, widget);
                            return;
                    }
                    this.Render(widget);
                    return;
            }
        }
        else
        {
            if (element is ContainerWidget)
            {
                this.Draw(element as ContainerWidget, widget);
                return;
            }
            if (element is SplitTextWidget)
            {
                this.Draw(element as SplitTextWidget, widget);
                return;
            }
            if (element is PageLayoutItem)
            {
                this.Draw(element as PageLayoutItem, widget);
                return;
            }
            if (element is FloatingWidget)
            {
                this.Draw(element as FloatingWidget, widget);
                return;
            }
        }
        this.Render(widget);
        return;
    }

    /// <summary>
    /// Bookmarks whose names start with "_" are not recorded, so RecordBookmarkHyperlink finds no
    /// target for them. Others are stored with the current page number and the widget's bounds.
    /// </summary>
    internal void Draw(BookmarkStart bookmark, LayoutWidget widget)
    {
        if (!bookmark.Name.StartsWith("_"))
        {
            get_Bookmarks().Add(new Bookmark(bookmark.Name, RendererBase.PageNumber, widget.Bounds));
        }
    }
    #endregion

}
