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
    private const float LightenRatio = 0.2f;
    private const float DefaultIndent = 12.0f;
    private const float DefaultPadding = 4.0f;
    private const float DefaultSpacing = 10.0f;
    private const float BorderInset = 1.5f;

    private const char RecordSeparatorChar = (char)30;
    private const char SoftHyphenChar = (char)173;
    private const char SpaceChar = ' ';
    #endregion

    #region Fields
    internal float Scale;

    private byte flags;

    internal System.Drawing.RectangleF TocSourceBounds;

    internal Hyperlink CurrentHyperlink;

    [ThreadStatic()]
    private static List<Dictionary<string, RendererBase.BookmarkTarget>> bookmarkHyperlinkScopes;

    internal Stack<System.Drawing.RectangleF> BoundsStack;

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

    private List<Dictionary<string, System.Drawing.RectangleF>> hyperlinks;

    private int imageQuality;

    internal int NestingDepth;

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
    internal WordPdfRenderer()
    {
        this.TocSourceBounds = new System.Drawing.RectangleF();
        this.PageCounter = 1;
        this.SectionCount = 1;
        hyperlinks = new List<Dictionary<string, System.Drawing.RectangleF>>();
        NestingDepth = 1;
        // Vertical offsets for the wave pattern.
        this.WaveOffsets = new float[] { -0.75f, -0.75f, 1f, -0.75f, -0.75f };
    }

    /// <summary>
    /// A null PDF graphics throws an exception, and both surfaces are given the same page unit so
    /// that coordinates agree.
    /// </summary>
    internal WordPdfRenderer(CPPDFGraphics.PdfGraphics g, System.Drawing.Graphics @as, GraphicsUnit by)
        : this()
    {
        if (g == null)
        {
            throw new System.ArgumentException("Graphics");
        }
        pdfGraphics = g;
        pdfGraphics.PageUnit = by;

        graphics = @as;
        graphics.PageUnit = by;
    }
    #endregion

    #region (CRSProtection)
    /// <summary>
    /// Records a link from the current bookmark name to the first bookmark with the same name. If
    /// no bookmark matches, the target bounds and page number stay at their defaults.
    /// </summary>
    private void RecordBookmarkHyperlink(System.Drawing.RectangleF g)
    {
        Dictionary<string, RendererBase.BookmarkTarget> @as = new Dictionary<string, RendererBase.BookmarkTarget>();
        RendererBase.BookmarkTarget by = new RendererBase.BookmarkTarget();
        by.HyperlinkValue = this.get_CurrentBookmarkName();
        by.SourceBounds = g;
        by.SourcePageNumber = RendererBase.PageNumber;
        foreach (Bookmark ca in get_Bookmarks())
        {
            if (ca.get_BookmarkName() == this.get_CurrentBookmarkName())
            {
                by.TargetBounds = ca.get_Bounds();
                by.TargetPageNumber = ca.get_PageNumber();
                break;
            }
        }
        // A one-entry dictionary is used per link so that duplicate names can appear in separate
        // entries without Add throwing.
        @as.Add(by.HyperlinkValue, by);
        get_BookmarkHyperlinksList().Add(@as);
    }

    /// <summary>
    /// Points 1 to 3 form the arrowhead triangle. It is added to the path and also filled directly
    /// in the pen's colour.
    /// </summary>
    private void FillArrowHead(System.Drawing.PointF[] g, ref CPPDFGraphics.PdfPath @as, CPPDFGraphics.PdfPen by)
    {
        System.Drawing.PointF[] ca;
        ca = new System.Drawing.PointF[] { g[1], g[2], g[3] };
        @as.AddPolygon(ca);
        @as.CloseFigure();
        this.get_Graphics().FillPolygon(new SolidBrush(Color.FromArgb(by.Color.R, by.Color.G, by.Color.B)), ca);
    }

    /// <summary>
    /// Local references are appended as a fragment to file and URL links but not to email links.
    /// Bookmark links go to the bookmark list instead of the external hyperlink list.
    /// </summary>
    private void RegisterHyperlink(Hyperlink g, System.Drawing.RectangleF @as)
    {
        string by = "";
        string ca = string.Empty;
        if (g.c_NKL.IsLocal && g.c_NKL.c_S7W != null && g.c_NKL.c_S7W != string.Empty)
        {
            ca = "#" + g.c_NKL.c_S7W;
        }
        Dictionary<string, RendererBase.BookmarkTarget> cb;
        RendererBase.BookmarkTarget cc;
        switch (g.Type)
        {
            case HyperlinkType.File:
                by = g.FilePath + ca;
                break;
            case HyperlinkType.WebLink:
                by = g.Uri + ca;
                break;
            case HyperlinkType.Email:
                by = g.Uri;
                break;
            case HyperlinkType.Bookmark:
                cb = new Dictionary<string, RendererBase.BookmarkTarget>();
                cc = new RendererBase.BookmarkTarget();
                // Quotes are stripped so that the value matches the bookmark name.
                cc.HyperlinkValue = g.c_NKL.FieldValue.Replace("\"", string.Empty);

                // TOC bookmark links use the TOC entry's saved bounds instead of the run's bounds.
                // The check is case-insensitive.
                if (g.BookmarkName.ToLower().StartsWith("_toc"))
                {
                    cc.SourceBounds = TocSourceBounds;
                }
                else
                {
                    cc.SourceBounds = @as;
                }
                cc.SourcePageNumber = RendererBase.PageNumber;
                cb.Add(cc.HyperlinkValue, cc);
                get_BookmarkHyperlinksList().Add(cb);
                return;
        }

        Dictionary<string, System.Drawing.RectangleF> cd = new Dictionary<string, System.Drawing.RectangleF>();
        cd.Add(by, @as);
        hyperlinks.Add(cd);
        return;
    }

    /// <summary>
    /// Walks up to the widget whose owner is the section, then grows the bounds downward over the
    /// following siblings. It stops after the first sibling that is not a paragraph or whose break
    /// mark is visible, and that sibling's bottom is still included.
    /// </summary>
    private void ExtendBoundsOverHiddenParagraphs(LayoutWidget g, ref System.Drawing.RectangleF @as)
    {
        while (!(g.Owner.Widget is Section)
            && !(g.Widget is ContainerWidget && (g.Widget as ContainerWidget).RealWidgetContainer is Section))
        {
            g = g.Owner;
        }

        int by = (g.Owner.ChildWidgets).IndexOf(g);
        for (int ca = by + 1; ca < ((List<LayoutWidget>)g.Owner.ChildWidgets).Count; ca++)
        {
            // The height is extended before the checks, so the stopping sibling's bottom is
            // included in the bounds.
            @as.Height += (((List<LayoutWidget>)g.Owner.ChildWidgets)[ca].Bounds.Bottom - @as.Bottom);
            if (!(((List<LayoutWidget>)g.Owner.ChildWidgets)[ca].Widget is Paragraph))
            {
                return;
            }
            if (!(((List<LayoutWidget>)g.Owner.ChildWidgets)[ca].Widget as Paragraph).BreakCharacterFormat.Hidden)
            {
                return;
            }
        }
    }

    private void AddBottomBorderLines(System.Drawing.PointF[] g, ref CPPDFGraphics.PdfPath @as)
    {
        @as.AddLine(g[1], g[2]);
        @as.AddLine(g[2], g[3]);
    }

    /// <summary>
    /// Shifts the line by the gap between the given position and the minimum top so that its
    /// content starts at that position. A zero gap is skipped.
    /// </summary>
    private void AdjustLineBaseline(LayoutElement2 g, float @as, float by)
    {
        float ca = by - this.GetMinTop(g, by);
        if (ca != 0f)
        {
            this.OffsetLayout(g, @as, ca);
        }
    }

    /// <summary>
    /// Axis-aligned bounds of the first four points. Example: (0,5), (10,0), (12,8), (2,13) gives X
    /// 0, Y 0, width 12 and height 13.
    /// </summary>
    private System.Drawing.RectangleF GetBoundingRectangle(System.Drawing.PointF[] g)
    {
        float @as = g[0].X;
        for (int by = 0; by < 4; by++)
        {
            if (g[by].X < @as)
            {
                @as = g[by].X;
            }
        }
        float ca = g[3].X;
        for (int cb = 0; cb < 4; cb++)
        {
            if (g[cb].X > ca)
            {
                ca = g[cb].X;
            }
        }
        float cc = g[0].Y;
        for (int cd = 0; cd < 4; cd++)
        {
            if (g[cd].Y < cc)
            {
                cc = g[cd].Y;
            }
        }
        float ce = g[3].Y;
        for (int cf = 0; cf < 4; cf++)
        {
            if (g[cf].Y > ce)
            {
                ce = g[cf].Y;
            }
        }
        return new System.Drawing.RectangleF(@as, cc, ca - @as, ce - cc);
    }

    /// <summary>
    /// Lightens the colour toward white for a positive ratio and darkens it toward black for a
    /// negative one, keeping alpha. Example: R = 100 with ratio 0.2 gives (155*0.2)+100 = 131, and
    /// with ratio -0.2 gives 100*0.8 = 80.
    /// </summary>
    private Color ShadeColor(Color g, float @as)
    {
        float by = (float)g.R;
        float ca = (float)g.G;
        float cb = (float)g.B;
        if (@as < 0f)
        {
            @as = 1f + @as;
            by *= @as;
            ca *= @as;
            cb *= @as;
        }
        else
        {
            by = (255f - by) * @as + by;
            ca = (255f - ca) * @as + ca;
            cb = (255f - cb) * @as + cb;
        }
        return Color.FromArgb((int)g.A, (int)by, (int)ca, (int)cb);
    }
    #endregion

    #region (CPS)
    /// <summary>
    /// Graphics is nulled only after PDF graphics are finalised, which relies on both having been
    /// set together by the constructor.
    /// </summary>
    internal void ReleaseResources()
    {
        if (graphics != null)
        {
            // The page's PDF graphics need no finishing: the PDF document draws what they recorded when it is saved.
            graphics = null;
        }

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
    /// Picks point 1 as the start when the flag is set, and point 0 otherwise. The end is always
    /// the given point.
    /// </summary>
    private void GetLineEndPoints(bool g, System.Drawing.PointF @as, System.Drawing.PointF[] by, ref System.Drawing.PointF ca, ref System.Drawing.PointF cb)
    {
        if (g)
        {
            ca = new System.Drawing.PointF(by[1].X, by[1].Y);
            cb = @as;
            return;
        }
        ca = new System.Drawing.PointF(by[0].X, by[0].Y);
        cb = @as;
    }

    /// <summary>
    /// After the current field end is reached, the bookmark name and the ref field are cleared so
    /// that later runs are no longer linked.
    /// </summary>
    internal void FinishBookmarkNode(Node g, LayoutWidget @as)
    {
        if (this.get_CurrentBookmarkName() != null && this.get_CurrentBookmarkName() != null)
        {
            this.RecordBookmarkHyperlink(@as.Bounds);
            if (g.NextSibling is FieldMark && (g.NextSibling as FieldMark).Type == FieldMarkType.FieldEnd
                && (g.NextSibling as FieldMark) == this.get_CurrentRefField().FieldEnd)
            {
                this.set_CurrentBookmarkName(null);
                this.set_CurrentRefField(null);
            }
        }
    }

    /// <summary>
    /// If creating the font with the requested style throws, the font is retried with every style
    /// the family reports as available added to that style.
    /// </summary>
    private System.Drawing.Font CreateFontSafe(string g, float @as, FontStyle by)
    {
        FontFamily cb;

        try
        {
            return new System.Drawing.Font(g, @as, by);
        }
        catch
        {
            cb = new FontFamily(g);
            if (cb.IsStyleAvailable(FontStyle.Bold))
            {
                by |= FontStyle.Bold;
            }
            if (cb.IsStyleAvailable(FontStyle.Italic))
            {
                by |= FontStyle.Italic;
            }
            if (cb.IsStyleAvailable(FontStyle.Underline))
            {
                by |= FontStyle.Underline;
            }
            if (cb.IsStyleAvailable(FontStyle.Strikeout))
            {
                by |= FontStyle.Strikeout;
            }
            return new System.Drawing.Font(g, @as, by);
        }
    }

    private CPPDFGraphics.PdfPen CreateShapePen(ComponentPro.Word.InlineShapeObject g)
    {
        System.Drawing.Color @as = this.GetShapeLineColor(g);
        CPPDFGraphics.PdfPen by = new CPPDFGraphics.PdfPen(new CPPDFGraphics.PdfColor(@as));
        by = this.ApplyCompoundStyle(g, by);
        by.LineJoin = this.NormalizeLineJoin((CPPDFGraphics.PdfLineJoin)(int)g.c_J0W.GetPropertyValue(470));
        by.LineCap = this.NormalizeLineCap((CPPDFGraphics.PdfLineCap)(int)g.c_J0W.GetPropertyValue(471));
        return by;
    }

    private void ApplyFillRectangleOffsets(Picture g, ref System.Drawing.RectangleF @as, ref System.Drawing.SizeF by)
    {
        FillOffsets ca = g.FillRectangle;
        // Visible fraction of the image height after the top and bottom offsets, which are
        // percentages. Example: height 200 with offsets -10 and -10 gives 200 - 200*(-20)/100 =
        // 240.
        float cb = by.Height - by.Height * (ca.TopOffset + ca.BottomOffset) / 100f;
        float cc = by.Width - by.Width * (ca.LeftOffset + ca.RightOffset) / 100f;
        // Scale factor in percent that turns the visible size back into the nominal size. With
        // height 200 and a visible height of 240 this is 200*100/240, about 83.3.
        float cd = by.Height * 100f / cb;
        float ce = by.Width * 100f / cc;
        float cf = ce * by.Width / 100f;
        float cg = cd * by.Height / 100f;
        // When both horizontal offsets are negative, the width shrinks to the scaled size and X
        // moves by the left offset's share of the freed space. Example: offsets -10 and -30 put a
        // quarter of the gap on the left.
        if (ca.LeftOffset < 0f && ca.RightOffset < 0f)
        {
            @as.X += ca.LeftOffset / (ca.LeftOffset + ca.RightOffset) * (by.Width - cf);
            by.Width = cf;
        }
        else if (ca.LeftOffset < 0f)
        {
            @as.X -= ca.LeftOffset * by.Width / 100f;
            by.Width += ca.LeftOffset * by.Width / 100f;
        }
        else if (ca.RightOffset < 0f)
        {
            by.Width += ca.RightOffset * by.Width / 100f;
        }
        // Vertical handling mirrors the horizontal case. It returns early because only one of the
        // three branches may apply.
        if (ca.TopOffset < 0f && ca.BottomOffset < 0f)
        {
            @as.Y += ca.TopOffset / (ca.TopOffset + ca.BottomOffset) * (by.Height - cg);
            by.Height = cg;
            return;
        }
        if (ca.TopOffset < 0f)
        {
            @as.Y -= ca.TopOffset * by.Height / 100f;
            by.Height += ca.TopOffset * by.Height / 100f;
            return;
        }
        if (ca.BottomOffset < 0f)
        {
            by.Height += ca.BottomOffset * by.Height / 100f;
        }
    }

    /// <summary>
    /// Converts the positive fill offsets, given as percentages of the source image, into a pixel
    /// crop rectangle inside the image. Negative offsets count as zero here because they are
    /// handled as a destination offset instead.
    /// </summary>
    private System.Drawing.RectangleF ComputeFillBounds(Picture g)
    {
        System.Drawing.RectangleF @as;
        @as = new System.Drawing.RectangleF();
        float by = 0f;
        float ca = 0f;
        FillOffsets cb = g.FillRectangle;
        if (cb.LeftOffset > 0f)
        {
            @as.X = cb.LeftOffset * (float)g.Image.Width / 100f;
        }
        if (cb.TopOffset > 0f)
        {
            @as.Y = cb.TopOffset * (float)g.Image.Height / 100f;
        }
        if (cb.RightOffset > 0f)
        {
            by = cb.RightOffset * (float)g.Image.Width / 100f;
        }
        if (cb.BottomOffset > 0f)
        {
            ca = cb.BottomOffset * (float)g.Image.Height / 100f;
        }
        // Example: a 400 px wide image with left offset 10 and right offset 25 gives X = 40 and
        // Width = 400 - (40 + 100) = 260.
        @as.Width = (float)g.Image.Width - (@as.X + by);
        @as.Height = (float)g.Image.Height - (@as.Y + ca);
        return @as;
    }

    private double DegreesToRadians(double g)
    {
        // Pi divided by 180.
        return g * 0.017453292519;
    }

    /// <summary>
    /// Renders one laid-out page. Order matters: the background, then a watermark drawn beneath the
    /// content unless the header has a wrapping object, then each page widget with its behind-text
    /// shapes, footnotes and endnotes, and its overlapped shapes.
    /// </summary>
    internal void Draw(LayoutContext g)
    {
        // The left margin is used normally. With mirror margins, even-numbered pages use the right
        // margin instead.
        this.Scale = g.Setup.Margins.Left;
        if (g.DocSection.Document.c_Q5W.c_YJY && g.Number % 2 == 0)
        {
            this.Scale = g.Setup.Margins.Right;
        }
        this.get_PDFGraphics().WordPageBounds = new System.Drawing.RectangleF(0f, 0f, (int)g.Setup.PageSize.Width, (float)((int)g.Setup.PageSize.Height));
        bool @as = false;
        if (g.PageWidgets.Count != 0)
        {
            if (g.DocSection.Document.Background.Type == BackgroundType.PicType && g.BackgroundImage != null)
            {
                this.DrawPageImage(g.BackgroundImage, g.Setup);
            }
            if (g.DocSection.Document.Background.Type == BackgroundType.ColorType)
            {
                this.FillRectangle(g.BackgroundColor, (int)g.Setup.PageSize.Width, (int)g.Setup.PageSize.Height);
            }
            // The first page widget is cast as a header or footer, so this assumes PageWidgets[0]
            // is one whenever the list is not empty.
            if (((g.PageWidgets)[0].Widget as HeaderFooter).WriteWatermark && !this.IsBlankWatermark(g.DocSection.Document.Watermark))
            {
                // An OrderIndex of int.MaxValue skips the wrap check, so the watermark is drawn
                // before the content.
                if (g.DocSection.Document.Watermark != null && g.DocSection.Document.Watermark.OrderIndex != 2147483647)
                {
                    @as = this.HeaderHasWrappingObject(g);
                }
                if (!@as)
                {
                    // The watermark rectangle spans from widget 2's top to widget 1's top across
                    // the client width. This relies on the fixed order of page widgets.
                    this.DrawWatermark(g.DocSection.Document.Watermark, g.Setup, new System.Drawing.RectangleF(g.PageWidgets[2].Bounds.X, g.PageWidgets[2].Bounds.Y, g.Setup.ClientWidth, g.PageWidgets[1].Bounds.Y - g.PageWidgets[2].Bounds.Y));
                }
            }
        }
        bool by = true;
        for (int ca = 0; ca < g.PageWidgets.Count; ca++)
        {
            LayoutWidget cb = g.PageWidgets[ca];
            bool cc = !(cb.Widget is HeaderFooter);
            // The behind-text shapes that belong to the header and footer are resolved once,
            // before the first page widget is drawn.
            if ((g.NumberOfBehindWidgetsInHeader > 0 || g.NumberOfBehindWidgetsInFooter > 0) && by)
            {
                by = false;
                int cd = g.NumberOfBehindWidgetsInHeader + g.NumberOfBehindWidgetsInFooter;
                this.ResolveOverlaps(g.BehindWidgets, cb.Widget, cd, cc);
            }
            else if (!(cb.Widget is HeaderFooter) && g.BehindWidgets.Count > 0)
            {
                this.ResolveOverlaps(g.BehindWidgets, cb.Widget, g.BehindWidgets.Count, true);
            }
            if (!(cb.Widget is HeaderFooter))
            {
                for (int ce = 0; ce < g.FootnoteWidgets.Count; ce++)
                {
                    this.Draw(g.FootnoteWidgets[ce], true);
                }
                for (int cf = 0; cf < g.EndnoteWidgets.Count; cf++)
                {
                    this.Draw(g.EndnoteWidgets[cf], true);
                }
            }
            this.Draw(cb, cc);
            this.FlushOverlappedShapes(cc);
            // A watermark deferred because of a wrapping header object is drawn after widget 1, so
            // it lands above that content.
            if (ca == 1)
            {
                if (@as)
                {
                    this.DrawWatermark(g.DocSection.Document.Watermark, g.Setup, new System.Drawing.RectangleF(g.PageWidgets[2].Bounds.X, g.PageWidgets[2].Bounds.Y, g.Setup.ClientWidth, g.PageWidgets[1].Bounds.Y - g.PageWidgets[2].Bounds.Y));
                }
            }
        }
    }

    /// <summary>
    /// Adjusts the last line of the first child block before drawing. Its text items are marked as
    /// the last line, the justification word spacing is removed, and each item is packed against
    /// the previous one. Distributed alignment is excluded.
    /// </summary>
    internal void Draw(ContainerWidget g, LayoutWidget @as)
    {
        if (@as.ChildWidgets.Count > 0)
        {
            LayoutWidget by = @as.ChildWidgets[0];
            if (by.Widget is ContainerWidget && (by.ChildWidgets).Count > 0)
            {
                Paragraph ca = ((by.Widget as ContainerWidget).RealWidgetContainer as Paragraph);
                LayoutWidget cb = by.ChildWidgets[by.ChildWidgets.Count - 1];
                int cc = cb.ChildWidgets.Count;
                if (cc > 0 && cb.ChildWidgets[0].HorizontalAlign != HorizontalAlignment2.Distribute)
                {
                    if (cb.ChildWidgets[cc - 1].Widget is SplitTextWidget || cb.ChildWidgets[cc - 1].Widget is TextRange)
                    {
                        for (int cd = 0; cd < cb.ChildWidgets.Count; cd++)
                        {
                            cb.ChildWidgets[cd].IsLastLine = true;
                        }
                        int ce = 0;
                        // The first item is skipped when the paragraph reports StartsWithFloatingItem as true.
                        if (ca != null && ca.StartsWithFloatingItem() == true)
                            ce = 1;
                        // Example: Width 120 with 4 spaces of 2.5 extra each becomes 120 - 10 =
                        // 110.
                        cb.ChildWidgets[ce].Bounds = new System.Drawing.RectangleF(cb.ChildWidgets[ce].Bounds.X, cb.ChildWidgets[ce].Bounds.Y, cb.ChildWidgets[ce].Bounds.Width - Convert.ToSingle(cb.ChildWidgets[ce].Spaces * cb.ChildWidgets[ce].WordSpace), cb.ChildWidgets[ce].Bounds.Height);
                        for (int cf = ce + 1; cf < cb.ChildWidgets.Count; cf++)
                        {
                            LayoutWidget cg = cb.ChildWidgets[cf - 1];
                            LayoutWidget ch = cb.ChildWidgets[cf];
                            // Only inline items, or items that are not floating-capable objects,
                            // are repositioned. Floating shapes keep their own X.
                            if (!(cg.Widget is TextBox) && !(cg.Widget is Picture) && !(cg.Widget is Chart) && !(cg.Widget is ComponentPro.Word.Shape) || (cg.Widget as ParagraphItem).GetTextWrappingStyle() == TextWrappingStyle.Inline)
                            {
                                if (!(ch.Widget is TextBox) && !(ch.Widget is Picture) && !(ch.Widget is Chart) && !(ch.Widget is ComponentPro.Word.Shape) || (ch.Widget as ParagraphItem).GetTextWrappingStyle() == TextWrappingStyle.Inline)
                                {
                                    System.Drawing.RectangleF cn = ch.Bounds;
                                    // The spacing is removed only when SubWidth is non-zero.
                                    float ci = cn.Width - ((ch.SubWidth != 0f) ? Convert.ToSingle(ch.Spaces * ch.WordSpace) : 0f);
                                    ch.Bounds = new System.Drawing.RectangleF(cg.Bounds.X + cg.Bounds.Width, ch.Bounds.Y, ci, ch.Bounds.Height);
                                }
                            }
                        }
                    }
                }
            }
        }
        this.Draw(g.RealWidgetContainer, @as);
        return;
    }

    internal void Draw(RenderContainer g, LayoutWidget @as)
    {
        this.Render(g, @as);
    }

    /// <summary>
    /// Dispatches to the typed Draw overload by node type. Unhandled nodes and other elements fall
    /// back to the generic Render.
    /// </summary>
    internal void Draw(LayoutElement g, LayoutWidget @as)
    {
        if (g is ComponentPro.Word.Node)
        {
            NodeType by = (g as ComponentPro.Word.Node).NodeType;
            switch (by)
            {
                case ComponentPro.Word.NodeType.Paragraph:
                    this.Draw(g as Paragraph, @as);
                    return;
                case ComponentPro.Word.NodeType.BlockContentControl:
                    this.Draw(g as BlockContentControl, @as);
                    return;
                case ComponentPro.Word.NodeType.InlineContentControl:
                    this.Draw(g as InlineContentControl, @as);
                    return;
                default:
                    switch (by)
                    {
                        case ComponentPro.Word.NodeType.Table:
                            this.Draw(g as Table, @as);
                            return;
                        case ComponentPro.Word.NodeType.TableRow:
                            this.Draw(g as TableRow, @as);
                            return;
                        case ComponentPro.Word.NodeType.TableCell:
                            this.Draw(g as TableCell, @as);
                            return;
                        case ComponentPro.Word.NodeType.TextRange:
                            this.Draw(g as TextRange, @as);
                            return;
                        case ComponentPro.Word.NodeType.Picture:
                            this.Draw(g as Picture, @as);
                            return;
                        case ComponentPro.Word.NodeType.Field:
                            this.Draw(g as Field, @as);
                            return;
                        case ComponentPro.Word.NodeType.DropDown:
                            this.Draw(g as DropDown, @as);
                            return;
                        case ComponentPro.Word.NodeType.CheckBox:
                            this.Draw(g as CheckBox, @as);
                            return;
                        case ComponentPro.Word.NodeType.Bookmark:
                            this.Draw(g as BookmarkStart, @as);
                            return;
                        case ComponentPro.Word.NodeType.Ole:
                            this.Draw(g as WordOleObject, @as);
                            return;
                        case ComponentPro.Word.NodeType.Shape:
                            this.Draw(g as ComponentPro.Word.Shape, @as);
                            return;
                        case ComponentPro.Word.NodeType.GroupShape:
                            this.Draw(g as FormattedTextWidget, @as);
                            return;
                        case ComponentPro.Word.NodeType.TextBox:
                            this.Draw(g as TextBox, @as);
                            return;
                        case ComponentPro.Word.NodeType.Footnote:
                            this.Render(g as Footnote, @as);
                            return;
                        case ComponentPro.Word.NodeType.Symbol:
                            this.Draw(g as Symbol, @as);
                            return;
                        case ComponentPro.Word.NodeType.Chart:
                            this.Draw(g as Chart, @as);
                            return;
                    }
                    this.Render(@as);
                    return;
            }
        }
        else
        {
            if (g is ContainerWidget)
            {
                this.Draw(g as ContainerWidget, @as);
                return;
            }
            if (g is SplitTextWidget)
            {
                this.Draw(g as SplitTextWidget, @as);
                return;
            }
            if (g is PageLayoutItem)
            {
                this.Draw(g as PageLayoutItem, @as);
                return;
            }
            if (g is FloatingWidget)
            {
                this.Draw(g as FloatingWidget, @as);
                return;
            }
        }
        this.Render(@as);
        return;
    }

    /// <summary>
    /// Names starting with an underscore, such as hidden and TOC bookmarks, are never recorded as
    /// link targets.
    /// </summary>
    internal void Draw(BookmarkStart g, LayoutWidget @as)
    {
        if (!g.Name.StartsWith("_"))
        {
            get_Bookmarks().Add(new Bookmark(g.Name, RendererBase.PageNumber, @as.Bounds));
        }
    }
    #endregion

}
