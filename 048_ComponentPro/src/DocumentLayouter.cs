/*
 * Lays out a WordDocument into LaidOutPage objects and renders those pages to images. Layout calls
 * LayoutPass, which starts the first page and lays out its header and footer through two nested
 * HeaderFooterLayouter instances. It then runs a ParagraphFlowLayouter over the body with this
 * object as its IPageLayouter, and the flow layouter calls back GetNextArea, AcceptSplit, AddRoot
 * and RecordHeights to get column areas, change sections and report heights. OnLeafLayoutAfter
 * sees each laid-out leaf: it fills PAGE fields, records page numbers, and marks the pass for a
 * rerun when it meets a field. Column, section and page state sits in instance fields that these
 * callbacks read and change in a fixed order, while IsFirstPass and CurrentPageNumber are static
 * and so shared by all instances.
 */
using System;
using System.Drawing;
using ComponentPro.Word;
using System.Collections.Generic;

/// <summary>
/// Layout engine is used for document layout.
/// </summary>
internal class DocumentLayouter : IPageLayouter
{
    /// <summary>
    /// Return page collection, which is layouted by LayoutEngine.
    /// </summary>
    public LaidOutPages c_FLL
    {
        // Pages produced by the last layout pass; Layout clears and refills this same collection
        // rather than replacing it.
        get { return this.pages; }
    }
    /// <summary>
    /// Current page.
    /// </summary>
    protected LaidOutPage CurrentPage
    {
        get
        {
            return this.currentPage;
        }
    }
    /// <summary>
    /// Current section.
    /// </summary>
    protected ComponentPro.Word.Section CurrentSection
    {
        get
        {
            return this.currentSection;
        }
    }
    /// <summary>
    /// Current column.
    /// </summary>
    protected ComponentPro.Word.Column CurrentColumn
    {
        get
        {
            // Returns null when the section defines no columns; otherwise columnIndex is used as
            // is, so it must be below Columns.Count. GetNextArea increments it after each area it
            // hands out.
            if (CurrentSection.Columns.Count != 0)
                return CurrentSection.Columns[columnIndex];
            return null;
        }
    }
    /// <summary>
    /// Check the current page whether is even page.
    /// </summary>
    protected bool IsEvenPage
    {
        get
        {
            // pageCounter counts pages added in this pass, and AddNewPage increments it after
            // adding. After the first page it is 1 and this is false; after the second it is 2 and
            // this is true.
            return pageCounter % 2 == 0;
        }
    }
    /// <summary>
    /// Caching layout information
    /// </summary>
    public DrawnPageCache DrawnPage
    {
        get
        {
            return this.layoutCache;
        }
    }
    /// <summary>
    /// Set true paginating sections whose PageBreak is Evenpage or Oddpage
    /// </summary>
    internal bool ForcePageBreak
    {
        set
        {
            // Writes the same flag that CheckPageBreak, RecordColumnBreak and
            // UpdateMaxColumnHeight set. LayoutPass clears it at the start of every pass, so a
            // value set before Layout is overwritten.
            forcePageBreak = value;
        }
    }
    /// <summary>
    /// PageNumber collection.
    /// </summary>
    internal System.Collections.Generic.Dictionary<int, string> c_RK3
    {
        get
        {
            if (pageNumberTexts == null)
            {
                // Created on first read, so the getter never returns null unless the setter stored
                // null.
                pageNumberTexts = new System.Collections.Generic.Dictionary<int, string>();
            }
            return pageNumberTexts;
        }
        set
        {
            pageNumberTexts = value;
        }
    }
    /// <summary>
    /// PageNumber collection.
    /// </summary>
    internal System.Collections.Generic.List<int> PageNumbers
    {
        get
        {
            if (pageNumbers == null)
            {
                // Created on first read; FindPageNumbers returns this list after a layout pass that fills
                // it.
                pageNumbers = new System.Collections.Generic.List<int>();
            }
            return pageNumbers;
        }
    }

    /// <summary>
    /// Read only in OnLeafLayoutAfter, and only while RecordsPages is set; then each TOC entry
    /// field adds its one-based page number to PageNumbers.
    /// </summary>
    internal bool IncludeTocEntries
    {
        get
        {
            return includeTocEntries;
        }
        set
        {
            includeTocEntries = value;
        }
    }

    // fields
    private LaidOutPage currentPage;
    /// <summary>
    /// The document being laid out. Layout and FindPageNumbers set it, and LayoutPass passes it to
    /// the body flow layout.
    /// </summary>
    private ILayoutWidgetContainer widgetContainer;
    private ComponentPro.Word.Section currentSection;
    /// <summary>
    /// Renderer over the measuring image made in LayoutPass. It is shared by the body layout and
    /// every header and footer layout in that pass.
    /// </summary>
    private DocumentRenderer layoutPainter;
    /// <summary>
    /// Both nested layouters call back into this instance, so header and footer roots land on
    /// CurrentPage.
    /// </summary>
    private HeaderFooterLayouter headerContainer;
    private HeaderFooterLayouter footerContainer;
    /// <summary>
    /// Index of the next column GetNextArea hands out. AddNewPage, ResetColumn and ResetForSection
    /// set it back to 0.
    /// </summary>
    private int columnIndex;
    /// <summary>
    /// Passed by ref to the page's column-bound methods c_NC4 and c_OC4, which can update it
    /// between columns.
    /// </summary>
    private float columnOffset;
    private int pageCounter;
    /// <summary>
    /// Set by OnLeafLayoutAfter whenever a field leaf is laid out. It makes LayoutPass return
    /// false, and Layout then runs a second pass.
    /// </summary>
    private bool needsRelayout;
    private DrawnPageCache layoutCache;
    /// <summary>
    /// Distance below bodyTop at which the current section starts. It is non-zero when a section
    /// continues on the same page as the previous one.
    /// </summary>
    private float sectionOffset;
    /// <summary>
    /// Body height of the page, taken from the first column area of a page in GetColumnBounds.
    /// </summary>
    private float bodyHeight;
    /// <summary>
    /// Sum of root heights reported through RecordHeights since the last reset.
    /// CalculateBalancedHeight divides it among the columns still to fill.
    /// </summary>
    private float accumulatedHeight;
    /// <summary>
    /// Tallest recorded column height. It becomes the column height when balancing and is added to
    /// sectionOffset when a section ends.
    /// </summary>
    private float maxColumnHeight;
    private float bodyTop;
    /// <summary>
    /// Set by ResetPageState on each new page, so that GetColumnBounds re-reads the body top and
    /// height for a NewColumn section.
    /// </summary>
    private bool isNewPage;
    private bool forcePageBreak;
    /// <summary>
    /// While true, GetNextArea caps each column at maxColumnHeight. RestoreColumnBreak switches it
    /// on when a Section follows a pending column break.
    /// </summary>
    private bool balanceColumns;
    private LaidOutPages pages = new LaidOutPages();
    // whether the current page is the first page
    private bool isFirstPage = true;
    // image resolution
    private int resolution = 100;
    // index of the last section laid out with continuous columns
    private int lastColumnSectionIndex = -1;
    // whether is beginning of document
    private bool isDocumentStart = true;
    // heights of the laid out lines
    private List<float> lineHeights = new List<float>();
    // heights of the columns
    private List<float> columnHeights = new List<float>();
    // whether a column ended with a break
    private List<bool> columnBreaks = new List<bool>();
    // column offsets
    private List<float> columnOffsets = new List<float>();
    /// <summary>
    /// Ctor
    /// </summary>
    public DocumentLayouter()
    {
        // GetPageImages and GetPageImageStream append one DrawnPage to this cache for every page
        // they render.
        layoutCache = new DrawnPageCache();
        // for painting header or footer
        headerContainer = new HeaderFooterLayouter(this, false);
        // The true flag makes this second instance the footer layouter; both instances place roots
        // on this owner's current page.
        footerContainer = new HeaderFooterLayouter(this, true);
    }

    /// <summary>
    /// ReLayout document
    /// </summary>
    public LaidOutPages Layout(ComponentPro.Word.WordDocument document)
    {
        // An empty document yields null rather than an empty page collection.
        if (document.Sections.Count < 1)
        {
            return null;
        }
        widgetContainer = document;
        if (widgetContainer == null)
        {
            throw new WordException("Document can't support IWidgetContainer interface");
        }
        // Every pass starts at the first section; AcceptSplit moves currentSection forward as the
        // flow reaches later sections.
        currentSection = document.Sections[0];
        IsFirstPass = true;
        // A pass returns false when any field was laid out. Then c_XA4 is called on each page with
        // the first pass's page count, and the document is laid out once more with IsFirstPass
        // false.
        if (!LayoutPass())
        {
            // LayoutPass does not reset isFirstPage, so it is restored here; the second pass then
            // picks the first-page header and footer again.
            isFirstPage = true;
            IsFirstPass = false;
            int length2 = this.pages.Count;
            for (int num = 0; num < length2; num++)
            {
                LaidOutPage page = this.pages[num];
                page.c_XA4(length2);
            }
            currentSection = document.Sections[0];
            // The result of the second pass is not checked, so Layout runs at most two passes.
            LayoutPass();
            IsFirstPass = true;
        }
        return this.pages;
    }

    /// <summary>
    /// Convert image collection from page collection, cache layout page informaion
    /// </summary>
    /// <param name="startPage">start page of images</param>
    /// <param name="count">convert page count</param>
    /// <param name="imageType">image type</param>
    /// <param name="output">output stream, cuted image file</param>
    /// <returns>image collection</returns>
    public System.Drawing.Image[] GetPageImages(int startPage, int count, ComponentPro.Word.ImageType imageType, System.IO.MemoryStream output)
    {
        // A startPage equal to the page count passes this check. The clamp below then sets count
        // to 0 and nothing is rendered.
        if ((this.pages.Count < startPage) || (startPage < 0))
        {
            return null;
        }
        // Clamps the range to the end of the document. Example: 5 pages, startPage 3 and count 10
        // give count 2, so pages 3 and 4 are rendered.
        if (this.pages.Count < (startPage + count))
        {
            count = this.pages.Count - startPage;
        }
        // A count of -1 renders every page from startPage on, because startPage - 1 never exceeds
        // the page count and the clamp above leaves it at -1.
        int num2 = (count == -1) ? this.pages.Count : (startPage + count);
        // The array has num2 slots and page i goes into slot i, so slots before startPage stay
        // null.
        System.Drawing.Image[] imageArray = new System.Drawing.Image[num2];
        for (int i = startPage; i < num2; i++)
        {
            // The page's c_BB4 page setup gives the image size.
            System.Drawing.Image image = CreatePageImage(this.pages[i].c_BB4, imageType, output, resolution);
            // Static and one-based; it is set before Draw, so code that reads it while drawing
            // sees the page being drawn.
            CurrentPageNumber = i + 1;
            using (Graphics graphics = Graphics.FromImage(image))
            {
                // Drawing uses points, which match the page size in points that CreatePageImage
                // converts to pixels.
                graphics.PageUnit = GraphicsUnit.Point;
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, (int)this.pages[i].c_BB4.PageSize.Width, (int)this.pages[i].c_BB4.PageSize.Height));
                DocumentRenderer painter = new DocumentRenderer(graphics, GraphicsUnit.Point);
                this.pages[i].Draw(painter);
                // The cache keeps each image with the link areas and c_DB4 gathered by its
                // painter, in render order.
                this.layoutCache.c_FLL.Add(new DrawnPage(image, painter.LinkAreas, painter.c_DB4));
                graphics.Dispose();
            }
            imageArray[i] = image;
        }
        return imageArray;
    }
    /// <summary>
    /// Convert image collection from page collection, cache layout page informaion
    /// </summary>
    /// <param name="startPage">start page of images</param>
    /// <param name="count">convert page count</param>
    /// <param name="imageType">image type</param>
    /// <param name="output">output stream, cuted image file</param>
    /// <returns></returns>
    public System.IO.Stream GetPageImageStream(int startPage, int count, ComponentPro.Word.ImageType imageType, System.IO.MemoryStream output)
    {
        if ((this.pages.Count < startPage) || (startPage < 0))
        {
            return null;
        }
        if (this.pages.Count < (startPage + count))
        {
            count = this.pages.Count - startPage;
        }
        // Same range rules as GetPageImages: -1 means all pages, and the end index is clamped to the page
        // count.
        int num2 = (count == -1) ? this.pages.Count : (startPage + count);
        System.Drawing.Image[] imageArray = new System.Drawing.Image[num2];
        for (int i = startPage; i < num2; i++)
        {
            // Each page gets a fresh MemoryStream, so a metafile page records into its own stream.
            // The stream returned is that of the last page rendered, or the argument when no page
            // is rendered.
            output = new System.IO.MemoryStream();
            System.Drawing.Image image = CreatePageImage(this.pages[i].c_BB4, imageType, output, resolution);
            CurrentPageNumber = i + 1;
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.PageUnit = GraphicsUnit.Point;
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, (int)this.pages[i].c_BB4.PageSize.Width, (int)this.pages[i].c_BB4.PageSize.Height));
                DocumentRenderer painter = new DocumentRenderer(graphics, GraphicsUnit.Point);
                this.pages[i].Draw(painter);
                this.layoutCache.c_FLL.Add(new DrawnPage(image, painter.LinkAreas, painter.c_DB4));
                graphics.Dispose();
            }
            imageArray[i] = image;
        }
        return output;
    }

    /// <summary>
    /// Layout on Dom
    /// </summary>
    private bool LayoutPass()
    {
        // Each per-pass flag, height and the page list are reset so the second pass in Layout
        // starts as the first did. isFirstPage and currentSection are left for the caller to set.
        needsRelayout = false;
        forcePageBreak = false;
        balanceColumns = false;
        sectionOffset = 0f;
        maxColumnHeight = 0f;
        accumulatedHeight = 0f;
        this.pages.Clear();
        pageCounter = 0;
        ParagraphFlowLayouter.ClearCaches();
        // The first page must exist before the measuring image is made, because its c_BB4 page
        // setup gives the image size.
        AddNewPage();
        // This metafile is only a surface for the renderer used during layout; it is neither
        // returned nor cached.
        System.Drawing.Image image = CreatePageImage(currentPage.c_BB4, ComponentPro.Word.ImageType.Metafile, null, resolution);
        using (Graphics graphics = Graphics.FromImage(image))
        {
            graphics.PageUnit = GraphicsUnit.Point;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, (int)currentPage.c_BB4.PageSize.Width, (int)currentPage.c_BB4.PageSize.Height));
            DocumentRenderer painter = new DocumentRenderer(graphics, GraphicsUnit.Point);
            layoutPainter = painter;
            // The header and footer of the first page are laid out before the body. GetHeaderArea and
            // GetFooterArea depend on this order, because they check how many roots the page already
            // holds.
            LayoutHeaderFooter();
            // Cleared after the first page's header and footer are chosen, so later pages do not
            // take first-page variants until ResetForSection sets it again.
            isFirstPage = false;
            ParagraphFlowLayouter wordLayout = new ParagraphFlowLayouter();
            // The handler is removed after the body layout. Removing with a new delegate works
            // because delegates with the same target and method compare equal.
            wordLayout.LeafLayoutAfter += new ParagraphFlowLayouter.LeafLayoutHandler(OnLeafLayoutAfter);
            wordLayout.Layout(widgetContainer, this, layoutPainter);
            wordLayout.LeafLayoutAfter -= new ParagraphFlowLayouter.LeafLayoutHandler(OnLeafLayoutAfter);
            graphics.Dispose();
        }
        return !needsRelayout;
    }

    private void AddNewPage()
    {
        // The page is built from the current section with pageCounter as it was before the
        // increment, so the first page of a pass gets 0.
        this.currentPage = new LaidOutPage(this.CurrentSection, this.pageCounter);
        // These picture collections are static and refer to the page being filled, so they are
        // emptied whenever a page starts.
        FlowItemsLayouter.PictureBounds.Clear();
        FlowItemsLayouter.PictureWrappingStyles.Clear();
        this.pages.Add(this.currentPage);
        this.pageCounter++;
        this.columnOffset = 0f;
        this.columnIndex = 0;
    }

    private void ResetColumn()
    {
        this.columnIndex = 0;
        this.columnOffset = 0f;
    }

    /// <summary>
    /// Check the layout whether read section's breakpage of layout success.
    /// if isn't,must remove current paragraph from Dom and add it to new page.
    /// </summary>
    /// <returns>true : Move </returns>
    private bool CheckSectionBreak()
    {
        // Works only while isFirstPage is set, that is, on the first area request after
        // AcceptSplit enters a section. Returns true when the next area needs a new page.
        bool result = false;
        if (this.isFirstPage)
        {
            // The new section starts below the tallest column of the section before it.
            this.sectionOffset += this.maxColumnHeight;
            SectionBreakType type = this.CurrentSection.BreakType;
            switch (type)
            {
                // NewPage, Oddpage and EvenPage all ask for a new page and clear maxColumnHeight;
                // NoBreak goes on below, and any other type returns false.
                case SectionBreakType.NewPage:
                    result = true;
                    this.maxColumnHeight = 0f;
                    return result;
                case SectionBreakType.Oddpage:
                    // IsEvenPage reflects the count of pages already added. When that count is
                    // odd, a page is added here, so the count is even before GetNextArea may add
                    // the next page.
                    if (!IsEvenPage)
                    {
                        AddNewPage();
                    }
                    result = true;
                    this.maxColumnHeight = 0f;
                    return result;
                case SectionBreakType.EvenPage:
                    if (IsEvenPage)
                    {
                        AddNewPage();
                    }
                    result = true;
                    this.maxColumnHeight = 0f;
                    return result;
                case SectionBreakType.NoBreak:
                    break;
                default:
                    return result;
            }
            // Looks up the section just before the current one in document order.
            Section prevSection = CurrentSection.Document.Sections[CurrentSection.Document.Sections.IndexOf(CurrentSection) - 1];
            // After a single-column section, the new section starts right under the last root on
            // the page. Example: bottom 300 and bodyTop 72 give sectionOffset and maxColumnHeight
            // 228.
            if (prevSection.Columns.Count == 1)
            {
                int i = CurrentPage.Widgets.Count;
                this.sectionOffset = this.CurrentPage.Widgets[i - 1].Bounds.Bottom - this.bodyTop;
                this.maxColumnHeight = this.sectionOffset;
            }
            // With no forced break, the section continues on this page from column 0, and
            // isFirstPage is cleared so this branch runs once per section.
            if (!forcePageBreak)//not is page of EvenPage or OddPage
            {
                ResetColumn();
                this.isFirstPage = false;
                forcePageBreak = false;
                result = false;
            }
            else
            {
                result = true;
            }
        }
        return result;
    }

    private void CheckPageBreak()
    {
        // Requires more than two roots on the page; the header and footer layouts add their roots
        // first.
        if (CurrentPage.Widgets.Count > 2)
        {
            int i = CurrentPage.Widgets.Count;
            LaidOutWidget node1 = CurrentPage.Widgets[i - 1];
            // Follows the last child at each level to reach the final leaf on the page; a page
            // break there forces the next area onto a new page.
            while (node1.Children.Count != 0)
            {
                node1 = node1.Children[node1.Children.Count - 1];
            }
            if (node1.Widget is ComponentPro.Word.Break
                && ((ComponentPro.Word.Break)node1.Widget).BreakType == BreakType.PageBreak)
            {
                this.forcePageBreak = true;
            }
        }
    }

    /// <summary>
    /// The header must be laid out before the footer; GetHeaderArea gives an area only to an empty page,
    /// and GetFooterArea only to a page holding exactly one root.
    /// </summary>
    private void LayoutHeaderFooter()
    {
        ComponentPro.Word.Body headerBody = this.GetHeaderBody();
        ComponentPro.Word.Body footerBody = this.GetFooterBody();
        
        ParagraphFlowLayouter wordLayout = new ParagraphFlowLayouter();
        wordLayout.LeafLayoutAfter += new ParagraphFlowLayouter.LeafLayoutHandler(this.OnLeafLayoutAfter);
        wordLayout.Layout(headerBody, headerContainer, layoutPainter);
        wordLayout.LeafLayoutAfter -= new ParagraphFlowLayouter.LeafLayoutHandler(this.OnLeafLayoutAfter);

        ParagraphFlowLayouter wordLayoutB = new ParagraphFlowLayouter();
        wordLayoutB.LeafLayoutAfter += new ParagraphFlowLayouter.LeafLayoutHandler(this.OnLeafLayoutAfter);
        wordLayoutB.Layout(footerBody, footerContainer, layoutPainter);
        wordLayoutB.LeafLayoutAfter -= new ParagraphFlowLayouter.LeafLayoutHandler(this.OnLeafLayoutAfter);

    }
    private ComponentPro.Word.Body GetHeaderBody()
    {
        // Starts from the current section's odd header. With LinkToPrevious set, it walks back
        // until a section that does not link to its predecessor. Example: sections 0 to 2, where
        // section 1 links and section 0 does not: the walk takes section 0's odd header and stops
        // with index 1. Even-page and then first-page variants of the section found are applied
        // last, so first-page wins.
        ComponentPro.Word.HeaderFooterManager manager = CurrentSection.HeadersFooters;
        ComponentPro.Word.Section section = null;
        ComponentPro.Word.Body headerBody = manager.OddHeader;
        if (manager.LinkToPrevious)//exist previous section
        {
            INode node = CurrentSection;
            if ((node != null) && (node.PreviousSibling is ComponentPro.Word.Section))
            {
                int index = CurrentSection.Document.Sections.IndexOf(CurrentSection);
                while (index > 0)
                {
                    section = CurrentSection.Document.Sections[index - 1];
                    headerBody = section.HeadersFooters.OddHeader;
                    if (!section.HeadersFooters.LinkToPrevious)
                    {
                        break;
                    }
                    index--;
                }
                // c_H41 receives the LinkToPrevious flag of the section at the index where the
                // walk stopped.
                manager.c_H41(CurrentSection.Document.Sections[index].HeadersFooters.LinkToPrevious);
            }
            if (section == null)
            {
                section = CurrentSection;
            }
            if (section.PageSetup.DifferentOddAndEvenPages && IsEvenPage)
            {
                headerBody = section.HeadersFooters.EvenHeader;
            }
            if (section.PageSetup.DifferentFirstPage && isFirstPage)
            {
                headerBody = section.HeadersFooters.FirstPageHeader;
            }
        }
        else
        {
            if (CurrentSection.PageSetup.DifferentOddAndEvenPages && IsEvenPage)
            {
                headerBody = manager.EvenHeader;
            }
            if (CurrentSection.PageSetup.DifferentFirstPage && isFirstPage)
            {
                headerBody = manager.FirstPageHeader;
            }
        }
        return headerBody;
    }
    private ComponentPro.Word.Body GetFooterBody()
    {
        // Same choice as GetHeaderBody applied to footers, without the c_H41 call.
        ComponentPro.Word.HeaderFooterManager manager = CurrentSection.HeadersFooters;
        ComponentPro.Word.Section section = null;
        ComponentPro.Word.Body footerBody = manager.OddFooter;
        if (manager.LinkToPrevious)//exist previous section
        {
            INode node = CurrentSection;
            if ((node != null) && (node.PreviousSibling is ComponentPro.Word.Section))
            {
                int index2 = CurrentSection.Document.Sections.IndexOf(CurrentSection);
                while (index2 > 0)
                {
                    section = CurrentSection.Document.Sections[index2 - 1];
                    footerBody = section.HeadersFooters.OddFooter;
                    if (!section.HeadersFooters.LinkToPrevious)
                    {
                        break;
                    }
                    index2--;
                }
            }
            if (section == null)
            {
                section = CurrentSection;
            }
            if (section.PageSetup.DifferentOddAndEvenPages && IsEvenPage)
            {
                footerBody = section.HeadersFooters.EvenFooter;
            }
            if (section.PageSetup.DifferentFirstPage && isFirstPage)
            {
                footerBody = section.HeadersFooters.FirstPageFooter;
            }
        }
        else
        {
            if (CurrentSection.PageSetup.DifferentOddAndEvenPages && IsEvenPage)
            {
                footerBody = manager.EvenFooter;
            }
            if (CurrentSection.PageSetup.DifferentFirstPage && isFirstPage)
            {
                footerBody = manager.FirstPageFooter;
            }
        }
        return footerBody;
    }

    private void ResetForSection()
    {
        // Called from AcceptSplit when the flow enters a different section. isFirstPage set to
        // true makes the next CheckSectionBreak apply that section's break type. The per-page
        // column lists are not cleared here.
        isFirstPage = true;
        isNewPage = false;
        balanceColumns = false;
        columnIndex = 0;
        columnOffset = 0f;
        accumulatedHeight = 0f;
    }

    /// <summary>
    /// Find all page number.
    /// </summary>
    /// <param name="document">Document</param>
    /// <returns>Page numbers</returns>
    internal System.Collections.Generic.List<int> FindPageNumbers(ComponentPro.Word.WordDocument document)
    {
        // Runs one pass only, without the rerun Layout may add. PageNumbers is not cleared, so
        // repeated calls append to the same list.
        widgetContainer = document;
        currentSection = document.Sections[0];
        // Turns on page recording in OnLeafLayoutAfter. TOC entries are recorded only when IncludeTocEntries
        // is also set.
        RecordsPages = true;
        LayoutPass();
        return PageNumbers;
    }

    /// <summary>
    /// Create new image clone.
    /// </summary>
    /// <param name="pageSetup"></param>
    /// <param name="imageType"></param>
    /// <param name="output"></param>
    /// <param name="dpi"></param>
    /// <returns></returns>
    private System.Drawing.Image CreatePageImage(PageSetup pageSetup, ImageType imageType, System.IO.MemoryStream output, int dpi)
    {
        // The page size in points is converted to pixels through UnitsConvertor; dpi only sets the
        // resolution stored with the image.
        int width = (int)UnitsConvertor.Instance.ConvertToPixels(pageSetup.PageSize.Width, PrintUnits.Point);
        int height = (int)UnitsConvertor.Instance.ConvertToPixels(pageSetup.PageSize.Height, PrintUnits.Point);
        System.Drawing.Image image;
        switch (imageType)
        {
            case ImageType.Bitmap:
                // Bitmaps use premultiplied 32-bit ARGB.
                image = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                ((System.Drawing.Bitmap)image).SetResolution((float)dpi, (float)dpi);
                break;
            case ImageType.Metafile:
                // With no stream given, the metafile records into a new MemoryStream held only by
                // the returned image.
                if (output == null)
                    output = new System.IO.MemoryStream();

                // The temporary bitmap only supplies a reference device context; it and its
                // Graphics are disposed once the metafile exists, and the metafile can still be
                // drawn into.
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height))
                {
                    bitmap.SetResolution((float)dpi, (float)dpi);
                    using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        IntPtr hdc = graphics.GetHdc();
                        System.Drawing.RectangleF frameRect = new System.Drawing.RectangleF(0, 0, width, height);
                        // The frame is in pixels, and EmfPlusDual records both EMF+ and plain EMF
                        // records.
                        image = new System.Drawing.Imaging.Metafile(output, hdc, frameRect, System.Drawing.Imaging.MetafileFrameUnit.Pixel, System.Drawing.Imaging.EmfType.EmfPlusDual);
                        graphics.ReleaseHdc(hdc);
                        graphics.Dispose();
                    }
                }
                break;
            default:
                // Any image type other than Bitmap or Metafile throws.
                throw new ArgumentOutOfRangeException("imageType");
        }
        return image;
    }

    /// <summary>
    /// Measure Text Count Of PageNumber
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    private bool HasText(ILayoutWidget node)
    {
        // A paragraph counts when its Text is non-empty. A SplitContainerRest counts when it wraps
        // such a paragraph, so a continued part of a split paragraph adds its page too.
        bool result = false;
        if (node is ComponentPro.Word.Paragraph && !string.IsNullOrEmpty(((ComponentPro.Word.Paragraph)node).Text))
        {
            result = true;
        }
        else if (node is SplitContainerRest && ((SplitContainerRest)node).Container is ComponentPro.Word.Paragraph)
        {
            ComponentPro.Word.Paragraph ref_para = ((SplitContainerRest)node).Container as ComponentPro.Word.Paragraph;
            if (!string.IsNullOrEmpty(ref_para.Text))
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Handling node object function
    /// </summary>
    /// <param name="sender">sender/empty</param>
    /// <param name="node">current tree node</param>
    private void OnLeafLayoutAfter(object sender, LaidOutWidget node)
    {
        // Receives every leaf from the body, header and footer layouts, because each of them
        // attaches this handler.
        if (node.Widget is ComponentPro.Word.WordField)
        {
            ComponentPro.Word.WordField field = node.Widget as ComponentPro.Word.WordField;
            if (field.FieldType == FieldType.FieldPage)
            {
                // A default renderer is used here only to measure the new page number text.
                DocumentRenderer painter = new DocumentRenderer();
                // The text is the one-based index of the page being filled; on the page with
                // PageIndex 2 the field shows "3", and the leaf is resized to the measured text.
                node.Text = (CurrentPage.PageIndex + 1).ToString();
                TextRange range = (TextRange)field;
                if (range != null)
                {
                    range.Text = node.Text;
                }
                SizeF textSize = painter.MeasureTextRange(range, range.Text);
                node.Bounds = new RectangleF(node.Bounds.Location, textSize);
            }
            else if (field.FieldType == FieldType.FieldNumPages)
            {
                // NUMPAGES fields are passed to the current page through c_EC4.
                CurrentPage.c_EC4(field);
            }
            else if (field.FieldType == FieldType.FieldTOCEntry)
            {
                // TOC entries are recorded only when both RecordsPages and IncludeTocEntries are
                // set.
                if (RecordsPages && IncludeTocEntries)
                {
                    PageNumbers.Add(CurrentPage.PageIndex + 1);
                }
            }
            // Any field, of any type, marks the pass for a rerun. Field leaves return here and
            // never reach the text recording below.
            needsRelayout = true;
            return;
        }
        else
        {
            // Adds the current page number once for each leaf whose widget has text, so one page
            // can appear many times in PageNumbers.
            if (RecordsPages)
            {
                if (this.HasText(node.Widget))
                {
                    this.PageNumbers.Add(this.CurrentPage.PageIndex + 1);
                }
            }
        }
    }
    /// <summary>
    /// Determine the bounds of the next column or page to lay out into, starting a new page when needed.
    /// </summary>
    /// <param name="bounds">bounds of the next layout area</param>
    /// <param name="splitColumns">whether the following section continues in the columns of this one</param>
    /// <returns>if a layout area was found,return true,otherwise return false</returns>
    bool IPageLayouter.GetNextArea(out System.Drawing.RectangleF bounds, ref bool splitColumns)
    {
        int colCount = CurrentSection.Columns.Count;
        // move is set when the page's columns are used up: columnIndex is past the last column, or
        // any area was already given when the section has no columns. Example: two columns and
        // columnIndex 2 set it.
        bool move = colCount == 0 && columnIndex > 0;
        move = move || (colCount > 0 && columnIndex > colCount - 1);
        // CheckSectionBreak runs before CheckPageBreak and may itself add a page for odd or even
        // breaks.
        bool newSplit = CheckSectionBreak();//is pagesplit ,layout success or fail
        move = move ? true : newSplit;//if layout falil,move
        CheckPageBreak();
        // A new page starts when a move is needed and either the section offset fills the body or
        // columns are not continuing, or when a page break is forced. LayoutHeaderFooter runs on
        // the still-empty page, as the header and footer area checks need, and before
        // ResetPageState clears isFirstPage.
        if ((move && (sectionOffset == this.bodyHeight || !splitColumns)) || forcePageBreak)//split page
        {
            AddNewPage();
            LayoutHeaderFooter();
            ResetPageState();
        }
        // The area is taken after any new page is added, so it belongs to the page now current.
        bounds = GetColumnBounds();
        // Updates the continuation flag from the next section, which can also clear balanceColumns
        // before the check below.
        splitColumns = CheckColumnContinuation(splitColumns);
        // While balancing, the height is computed at the first column and reused for the later
        // columns, and continuation is switched off.
        if (balanceColumns)
        {
            if (columnIndex == 0)
            {
                maxColumnHeight = this.CalculateBalancedHeight();
            }
            splitColumns = false;
            bounds.Height = maxColumnHeight;
        }
        // columnIndex advances after each area, so after this call it names the next column to
        // hand out.
        columnIndex++;
        // An empty rectangle from the page means no area is left, and the flow layouter gets
        // false.
        return !bounds.Equals(RectangleF.Empty);
    }

    private RectangleF GetColumnBounds()
    {
        RectangleF totalRect = RectangleF.Empty;
        // A NewColumn section after the document start shares the page: the column top moves down
        // by sectionOffset and the height shrinks by it. Example: bodyTop 72, bodyHeight 648 and
        // sectionOffset 200 give Y 272 and height 448.
        if ((CurrentSection.BreakType == SectionBreakType.NewColumn) && !isDocumentStart)
        {
            // On a new page, c_NC4 gives the area and its Y and height become the body metrics;
            // otherwise c_OC4 gives it, taking the balancing flag.
            if (isNewPage)
            {
                totalRect = CurrentPage.c_NC4(columnIndex, ref columnOffset);
                bodyTop = totalRect.Y;
                bodyHeight = totalRect.Height;

            }
            else
            {
                totalRect = CurrentPage.c_OC4(columnIndex, ref columnOffset, balanceColumns);
            }
            totalRect.Y = bodyTop + sectionOffset;
            totalRect.Height = bodyHeight - sectionOffset;
        }
        else
        {
            // All other cases use c_NC4, record the body metrics, and clear isNewPage and
            // isDocumentStart.
            totalRect = CurrentPage.c_NC4(columnIndex, ref columnOffset);
            bodyTop = totalRect.Y;
            isNewPage = false;
            isDocumentStart = false;
            bodyHeight = totalRect.Height;
        }
        return totalRect;
    }

    /// <summary>
    /// clear relevant variable
    /// </summary>
    private void ResetPageState()
    {
        // Runs for each new page started in GetNextArea. It clears the column lists and heights
        // and sets isNewPage for GetColumnBounds. Clearing isFirstPage means a section's break is
        // handled only on its first page.
        columnHeights.Clear();
        lineHeights.Clear();
        columnBreaks.Clear();
        columnOffsets.Clear();
        accumulatedHeight = 0f;
        sectionOffset = 0f;
        maxColumnHeight = 0f;
        isNewPage = true;
        forcePageBreak = false;
        balanceColumns = false;
        isFirstPage = false;
    }

    private float CalculateBalancedHeight()
    {
        // Sums line heights from the start of lineHeights toward an even share of
        // accumulatedHeight over the columns not yet filled.
        int colCount = CurrentSection.Columns.Count;
        float accHeight = 0f;
        float colWidth = CurrentSection.Columns[0].Width;
        bool isSameColWidth = true;
        foreach (Column col in CurrentSection.Columns)
        {
            // isSameColWidth stays true only when every column has the width of the column before
            // it.
            if (colWidth != col.Width)
            {
                isSameColWidth = false;
            }
            colWidth = col.Width;
        }
        if (CurrentSection.PageSetup.c_KJY || isSameColWidth)
        {
            foreach (float height in this.lineHeights)
            {
                accHeight += height;
                if (accHeight >= accumulatedHeight / (colCount - columnIndex))
                {
                    break;
                }
            }
        }
        else
        {
            foreach (float height in this.lineHeights)
            {
                if (accHeight + height >= accumulatedHeight / (colCount - columnIndex))
                {
                    break;
                }
                accHeight += height;
            }
        }
        return accHeight;
    }

    private bool CheckColumnContinuation(bool splitColumns)
    {
        // Continuation is reported only when a following section starts with a NewColumn break and
        // this section has more than one column. In every other case balancing is switched off.
        int currentSectionIndex = CurrentSection.Document.Sections.IndexOf(CurrentSection);
        if (CurrentSection.Document.Sections.Count - 1 > currentSectionIndex)//Not the last Section
        {
            Section nextSection = CurrentSection.Document.Sections[currentSectionIndex + 1];
            if (nextSection.BreakType == SectionBreakType.NewColumn && CurrentSection.Columns.Count > 1)
            {
                splitColumns = true;
                // On the first column of such a section, counted once per section index, a forced
                // break and balancing are cleared.
                if (columnIndex == 0 && lastColumnSectionIndex != currentSectionIndex)
                {
                    this.forcePageBreak = false;
                    this.balanceColumns = false;
                    this.lastColumnSectionIndex = currentSectionIndex;
                }
            }
            else
            {
                this.balanceColumns = false;
            }
        }
        else
        {
            splitColumns = false;//not next section,new page
            this.balanceColumns = false;
        }
        return splitColumns;
    }
    void IPageLayouter.AddRoot(LaidOutWidget newRoot)
    {
        // reset section, seperate former 2 column.
        MarkSectionTables(newRoot);
        CurrentPage.Widgets.Add(newRoot);
    }
    // seperate former 2 column
    private void MarkSectionTables(LaidOutWidget root)
    {
        // For each section child, or split rest of a section, whose last child is a table with
        // rows, the cells of that table's last row on this page get DrawsBottomBorder.
        for (int index = 0; index < root.Children.Count; index++)
        {
            LaidOutWidget child = root.Children[index];
            if (child != null)
            {
                Section section = child.Widget as ComponentPro.Word.Section;
                if ((section != null) || ((child.Widget is SplitContainerRest) && (((SplitContainerRest)child.Widget).Container is ComponentPro.Word.Section)))
                {
                    if (child.Children.Count > 0)
                    {
                        LaidOutWidget child2 = child.Children[child.Children.Count - 1];
                        if ((child2.Widget is ComponentPro.Word.Table) && (child2.Children.Count > 0))
                        {
                            LaidOutWidget child3 = child2.Children[child2.Children.Count - 1];
                            MarkTableCells(child3);
                        }
                    }
                }
            }
        }
    }

    private void MarkTableCells(LaidOutWidget row)
    {
        for (int i = 0; i < row.Children.Count; i++)
        {
            LaidOutWidget node = row.Children[i];
            if ((node != null) && (node.Widget is ComponentPro.Word.TableCell))
            {
                (row.Children[i].Widget.WidgetLayoutInfo as TableLayoutInfoBase).DrawsBottomBorder = true;
            }
        }
    }

    /// <summary>
    /// Split in the page
    /// </summary>
    /// <param name="splitContainer">WIDGET to split／Section</param>
    /// <param name="splitInfo"></param>
    /// <param name="node"></param>
    /// <param name="columnBreak">column break state, updated on return</param>
    /// <returns></returns>
    bool IPageLayouter.AcceptSplit(SplitContainerRest splitContainer, LayoutState splitInfo, LaidOutWidget node, ref bool columnBreak)
    {
        // The split container must be non-null and have at least one child; otherwise this throws.
        if (splitContainer == null)
        {
            throw new System.ArgumentNullException("stWidgetContainer");
        }
        if (splitContainer.Count < 1)
        {
            throw new WordException("Split widget container (document) must contains at last one child element!");
        }
        // The first child decides the section: it is either a Section itself or a
        // SplitContainerRest that wraps one.
        ILayoutWidget rowNode = splitContainer[0];//first row
        Section section1 = rowNode as Section;
        bool restored = RestoreColumnBreak(section1, node, columnBreak);
        // When that child is a Section, a column break is pending and RestoreColumnBreak restored
        // none, the split is refused.
        if (!restored && section1 != null)
        {
            if (columnBreak)
            {
                return false;
            }
        }
        if (section1 == null)
        {
            SplitContainerRest container = rowNode as SplitContainerRest;//SplitContainer
            if (container != null)
            {
                section1 = container.Container as Section;//currentsection
            }
        }
        // reset section, seperate former 2 column.
        columnBreak = RecordColumnBreak(node, columnBreak, restored);
        if (section1 == null)
        {
            throw new WordException("Child of SplitWidgetContainer object can't support ISecton interface!");
        }
        // Entering a different section resets section state; staying in the same section keeps it.
        if (this.currentSection != section1)
        {
            this.currentSection = section1;
            ResetForSection();//first page
        }
        return true;
    }

    private bool RestoreColumnBreak(Section section, LaidOutWidget node, bool columnBreak)
    {
        bool result = false;
        // When a Section follows a pending column break, balancing is switched on. The column
        // position is rewound to just after the last column recorded as ending in a break, with
        // that column's offset. Example: columnBreaks [false, true] sets columnIndex 2 and
        // columnOffset columnOffsets[1]. If none is true, columnIndex and columnOffset stay 0
        // while balancing stays on.
        if (section != null)
        {
            if (columnBreak)
            {
                columnBreak = false;
                balanceColumns = true;
                float tempHeight = columnOffset;
                columnIndex = 0;
                columnOffset = 0f;
                for (int i = 0; i < this.columnBreaks.Count; i++)
                {
                    if (columnBreaks[i])
                    {
                        columnIndex = i + 1;
                        columnOffset = this.columnOffsets[i];
                        columnBreak = true;
                        result = true;
                    }
                }
                if (result)
                {
                    // Appends the node's height and the offset from before the rewind as a plain
                    // entry, then recomputes the tallest column.
                    this.columnHeights.Insert(this.columnHeights.Count, node.Bounds.Height);
                    this.columnBreaks.Insert(this.columnBreaks.Count, false);
                    this.columnOffsets.Insert(this.columnOffsets.Count, tempHeight);
                    UpdateMaxColumnHeight();
                }
            }
        }
        return result;
    }

    private bool RecordColumnBreak(LaidOutWidget node, bool columnBreak, bool restored)
    {
        // Records an entry only with at least two roots on the page, a pending column break and
        // balancing off. Otherwise a pending break is cleared unless it was just restored.
        if (CurrentPage.Widgets.Count >= 2 && columnBreak != false && !balanceColumns)
        {
            columnBreak = false;
            LaidOutWidget node1 = node;
            while (node1.Children.Count != 0)
            {
                node1 = node1.Children[node1.Children.Count - 1];
            }
            // A final page or column break leaf records a breaking entry, and a page break also
            // forces a new page; any other final leaf records a plain entry and clears the pending
            // break.
            if (node1.Widget is ComponentPro.Word.Break)
            {
                if (((ComponentPro.Word.Break)node1.Widget).BreakType == BreakType.PageBreak
                    || ((ComponentPro.Word.Break)node1.Widget).BreakType == BreakType.ColumnBreak)
                {
                    columnBreak = true;
                    // Entries go at columnIndex - 1 because GetNextArea has already advanced the index
                    // past this column.
                    columnHeights.Insert(columnIndex - 1, node.Bounds.Height);
                    columnBreaks.Insert(columnIndex - 1, true);
                    columnOffsets.Insert(columnIndex - 1, columnOffset);
                    this.forcePageBreak = (((ComponentPro.Word.Break)node1.Widget).BreakType == BreakType.PageBreak);
                }
            }
            else
            {
                columnHeights.Insert(columnIndex - 1, node.Bounds.Height);
                columnBreaks.Insert(columnIndex - 1, false);
                columnOffsets.Insert(columnIndex - 1, columnOffset);
            }
        }
        else if (!restored)
        {
            columnBreak = false;
        }
        return columnBreak;
    }

    private void UpdateMaxColumnHeight()
    {
        // Each column height is capped at bodyHeight before the maximum is taken.
        maxColumnHeight = 0f;
        foreach (float height in columnHeights)
        {
            this.maxColumnHeight = System.Math.Max(maxColumnHeight, System.Math.Min(bodyHeight, height));
        }
        // Forces a page break when the section offset plus the tallest column comes within 10 of
        // the body height. Example: bodyHeight 648, sectionOffset 300 and max 340 give 650, which
        // is at least 648, so a break is forced.
        if (sectionOffset + maxColumnHeight + 10f >= bodyHeight)
        {
            forcePageBreak = true;
        }
    }
    void IPageLayouter.RecordHeights(LaidOutWidget newRoot)
    {
        // Adds each root's height to accumulatedHeight. CollectLineHeights then adds, in layout
        // order, the heights of the children of paragraph and table nodes two levels under the
        // root; CalculateBalancedHeight reads these.
        accumulatedHeight += newRoot.Bounds.Height;
        for (int index = 0; index < newRoot.Children.Count; index++)
        {
            this.CollectLineHeights(newRoot.Children[index]);
        }
    }

    private void CollectLineHeights(LaidOutWidget newRoot)
    {
        for (int index = 0; index < newRoot.Children.Count; index++)
        {
            if ((newRoot.Children[index].Widget is ComponentPro.Word.Paragraph) || (newRoot.Children[index].Widget is ComponentPro.Word.Table))
            {
                for (int index2 = 0; index2 < newRoot.Children[index].Children.Count; index2++)
                {
                    this.lineHeights.Insert(this.lineHeights.Count, newRoot.Children[index].Children[index2].Bounds.Height);
                }
            }
        }
    }
    #region inner class
    internal bool GetHeaderArea(out RectangleF bounds)
    {
        // Gives an area only on an empty page, so only one header root can be placed on each page.
        if (this.CurrentPage.Widgets.Count != 0)
        {
            bounds = RectangleF.Empty;
        }
        else
        {
            bounds = this.CurrentPage.c_ND4();
        }
        return !bounds.Equals(RectangleF.Empty);
    }

    internal void AddHeader(LaidOutWidget node)
    {
        CurrentPage.Widgets.Add(node);
    }

    internal bool GetFooterArea(out RectangleF bounds)
    {
        // Gives an area only when the page holds exactly one root, which is the header.
        if (this.CurrentPage.Widgets.Count != 1)
        {
            bounds = RectangleF.Empty;
        }
        else
        {
            bounds = this.CurrentPage.c_QD4();
        }
        return !bounds.Equals(RectangleF.Empty);
    }

    internal void AddFooter(LaidOutWidget newRoot)
    {
        // Wrapping is changed first. The root is then moved up by its own height, so a root laid
        // out at Y 770 with height 20 spans 750 to 770.
        RemoveTextWrapping(newRoot);
        newRoot.Offset(0.0, -newRoot.Bounds.Height);
        CurrentPage.Widgets.Add(newRoot);
    }
    internal void RemoveTextWrapping(LaidOutWidget root)
    {
        // Recurses through every node under the root and writes to the document's Table and
        // Picture objects. Text-box tables set to Behind or InFrontOfText, and every non-inline
        // picture, become Square, and tables lose WrapTextAround.
        for (int i = 0; i < root.Children.Count; i++)
        {
            LaidOutWidget node = root.Children[i];
            if (node != null)
            {
                if (node.Widget is ComponentPro.Word.Table)
                {
                    ComponentPro.Word.Table table = node.Widget as ComponentPro.Word.Table;
                    if (table.TableFormat.WrapTextAround)
                        table.TableFormat.WrapTextAround = false;
                    if (table.IsTextBoxTable)
                    {
                        if (table.SourceTextBoxFormat.TextWrappingStyle == TextWrappingStyle.Behind || table.SourceTextBoxFormat.TextWrappingStyle == TextWrappingStyle.InFrontOfText)
                        {
                            table.SourceTextBoxFormat.TextWrappingStyle = TextWrappingStyle.Square;
                        }
                    }
                }
                if (node.Widget is ComponentPro.Word.Picture)
                {
                    ComponentPro.Word.Picture pic = node.Widget as ComponentPro.Word.Picture;
                    if (pic.TextWrappingStyle != TextWrappingStyle.Inline)
                    {
                        pic.TextWrappingStyle = TextWrappingStyle.Square;
                    }
                }
                RemoveTextWrapping(node);
            }
        }
    }

    /// <summary>
    /// IPageLayouter for header and footer flows. Areas and roots go to the owner's header or
    /// footer methods, chosen by isFooter, and heights are not recorded.
    /// </summary>
    internal class HeaderFooterLayouter : IPageLayouter
    {
        private DocumentLayouter owner;
        private bool isFooter;
        public HeaderFooterLayouter(DocumentLayouter owner, bool isFooter)
        {
            this.owner = owner;
            this.isFooter = isFooter;
        }
        public bool GetNextArea(out System.Drawing.RectangleF bounds, ref bool splitColumns)
        {
            if (!this.isFooter)
            {
                return this.owner.GetHeaderArea(out bounds);
            }
            return this.owner.GetFooterArea(out bounds);
        }

        public void AddRoot(LaidOutWidget newRoot)
        {
            if (!this.isFooter)
            {
                this.owner.AddHeader(newRoot);
            }
            else
            {
                this.owner.AddFooter(newRoot);
            }
        }

        public bool AcceptSplit(SplitContainerRest splitContainer, LayoutState splitInfo, LaidOutWidget node, ref bool columnBreak)
        {
            // Always refuses, unlike the body's AcceptSplit.
            return false;
        }

        public void RecordHeights(LaidOutWidget newRoot)
        {
        }
    }
    #endregion inner class
    // Fields
    internal static bool IsFirstPass = true;
    // Page number accompolised information
    internal static int CurrentPageNumber = 0;
    internal static List<Dictionary<string, PageBookmark>> PageBookmarks = new List<Dictionary<string, PageBookmark>>();
    private System.Collections.Generic.Dictionary<int, string> pageNumberTexts;
    private System.Collections.Generic.List<int> pageNumbers;
    private bool includeTocEntries;
    /// <summary>
    /// Once set by FindPageNumbers it stays set on this instance, so later passes keep adding to
    /// PageNumbers.
    /// </summary>
    internal bool RecordsPages;

}
