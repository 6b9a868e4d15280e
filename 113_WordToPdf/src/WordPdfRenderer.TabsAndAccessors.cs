/*
 * Adjusts where tab-aligned runs of widgets sit inside a layout block when a Word document is
 * rendered. It also finds the table-of-contents level a bookmark hyperlink points to, and exposes
 * the renderer's stored state through get_/set_ accessor methods. ApplyTabAlignment makes two
 * passes over a block's child widgets, first for right-justified tab runs and then for centred
 * ones. In each pass it widens the widget before a run and slides the run so its span ends at, or
 * is centred on, the previous paragraph's current tab stop, then hands the block to the
 * justified-width and cell tab-stop steps. Several accessors build their object on the first call
 * and return that same instance afterwards, and two boolean settings share one flags byte. A
 * nested row format copies border values, a comparer orders borders from brightest to darkest
 * colour, and a holder class declares two static string-to-int indexes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Word;
using Field = ComponentPro.Word.WordField;

/// <summary>
/// Doc lib widget layout helper
/// </summary>
internal partial class WordPdfRenderer : RendererBase
{
    #region Private methods

    /// <summary>
    /// Align the table widget's TAB in block widget
    /// </summary>
    internal void ApplyTabAlignment(LayoutWidget block, System.Drawing.RectangleF rect)
    {
        // A null block is left untouched, and the two layout calls at the end of the method are
        // skipped as well.
        if (block != null)
        {
            // Holds the shift for the run that is currently open; it is set at the run's first
            // widget and applied to every member of the run when the run closes.
            float difWidth = 0;//The difference between relative width and actual measured width

            int tabStartIndex = 0;//Record the start position for TAB

            // True while no run is open; the first widget of a run sets it to false, so later
            // members of the same run skip the start-of-run measuring.
            bool isTabAlgined = true;//For TAB align

            // First pass: a run is a stretch of consecutive widgets whose preceding tab is
            // right-justified and that are not paragraph widgets; it closes at the next widget
            // that fails that test, or at the end of the block.
            for (int i = 0; i < block.ChildWidgets.Count; i++)
            {
                #region Tab align left with the indent of preceeding paragraph
                // A widget whose layout info is a ParagraphLayoutInfo2 counts as a paragraph and
                // is never a member of a tab run.
                ParagraphLayoutInfo2 cellInfo = block.ChildWidgets[i].Widget.LayoutInfo as ParagraphLayoutInfo2;

                // NOTE: Once it's the tab character and and next paragraph is indented( i.e. LEFT indent), 
                // then this tab should be indent the same postion with this preceding paragraph's indentation.
                if (block.ChildWidgets[i].PrevTabJustification == TabJustification.Right && cellInfo == null)
                {
                    // A run is measured only at its first widget; later widgets of the same open
                    // run fall through with no work.
                    if (isTabAlgined)
                    {
                        tabStartIndex = i;
                        isTabAlgined = false;
                        difWidth = 0;

                        // Only a run with a widget before it is measured, since i != 0 makes i - 1
                        // a valid index; that widget, at tabStartIndex - 1, is the one whose width
                        // takes up the shift.
                        if (block.ChildWidgets.Count > i - 1 && i != 0)
                        {
                            ParagraphLayoutInfo2 prevParaCellInfo = block.ChildWidgets[i - 1].Widget.LayoutInfo as ParagraphLayoutInfo2;

                            //The position of next TAB
                            int nextTabIndex = FindIndexBeforeLayout(block, tabStartIndex);

                            if (prevParaCellInfo != null)
                            {
                                float prevParaRsl = (float)prevParaCellInfo.PageMarginLeft;
                                // Current span of the run, from its first widget's left edge to
                                // the right edge of the widget that FindIndexBeforeLayout returns.
                                float tabWidth = block.ChildWidgets[nextTabIndex].Bounds.Right - block.ChildWidgets[tabStartIndex].Bounds.X;

                                ComponentPro.Word.Paragraph curParagraph2 = FindWidgetParagraph(block);

                                //If the TAB position less than the left indent, then reset the width of tab widget                                                                         
                                float tabToPrevParaIndent = ((curParagraph2 != null && curParagraph2.Document.Settings.CompatibilityMode == ComponentPro.Word.CompatibilityMode.Word2007 &&
                                            prevParaCellInfo.m_currTab.Position + prevParaRsl > prevParaCellInfo.PageMarginRight) ? (float)prevParaCellInfo.PageMarginRight :
                                            prevParaCellInfo.m_currTab.Position + prevParaRsl)
                                            - block.ChildWidgets[tabStartIndex].Bounds.X;

                                // The target is the previous paragraph's tab position plus its
                                // left margin, measured from the run start; in Word 2007
                                // compatibility mode a target past the right margin is clamped to
                                // that margin. Example: run start X 100 and next widget Right 150
                                // give tabWidth 50, and tab position 200 with left margin 72 gives
                                // a target of 172, so difWidth is 122 and the run ends at 272.
                                if (tabWidth < tabToPrevParaIndent)
                                {
                                    // The gap replaces, rather than adds to, the width of the
                                    // widget before the run, and the block grows by the same
                                    // amount so the shifted run stays within the block's bounds.
                                    difWidth = tabToPrevParaIndent - tabWidth;

                                    //Move current pointer of prevParaCellInfo for the next re-alignment
                                    block.ChildWidgets[tabStartIndex - 1].Bounds = new System.Drawing.RectangleF(block.ChildWidgets[tabStartIndex - 1].Bounds.X, block.ChildWidgets[tabStartIndex - 1].Bounds.Y, difWidth, block.ChildWidgets[tabStartIndex - 1].Bounds.Height);

                                    block.Bounds = new System.Drawing.RectangleF(block.Bounds.X, block.Bounds.Y, block.Bounds.Width + difWidth, block.Bounds.Height);
                                }
                                else
                                {
                                    // A run that is already as wide as the target, or wider, is
                                    // neither moved nor shrunk.
                                    difWidth = 0;
                                }
                            }
                        }
                    }
                }
                else
                {
                    //Align the TAB in block widget
                    while (tabStartIndex <= i)
                    {
                        // Closing a run moves each widget from the run start up to i that still
                        // qualifies as a right-tab member right by difWidth; widget i itself
                        // failed that test, so only the run's members move.
                        if (block.ChildWidgets[tabStartIndex].PrevTabJustification == TabJustification.Right &&
                            !(block.ChildWidgets[tabStartIndex].Widget.LayoutInfo is ParagraphLayoutInfo2))
                        {
                            block.ChildWidgets[tabStartIndex].Bounds = new System.Drawing.RectangleF(block.ChildWidgets[tabStartIndex].Bounds.X + difWidth,
                                block.ChildWidgets[tabStartIndex].Bounds.Y, block.ChildWidgets[tabStartIndex].Bounds.Width,
                                block.ChildWidgets[tabStartIndex].Bounds.Height);
                        }

                        // Each step reopens run detection and advances tabStartIndex, which ends
                        // at i + 1, so the next run starts measuring afresh.
                        isTabAlgined = true;
                        tabStartIndex += 1;
                    }
                }
                #endregion

                // At the last widget, a run that is still open is closed the same way, because no
                // later widget would close it; if the else branch already ran, tabStartIndex is
                // past i and this loop does nothing.
                if (i == block.ChildWidgets.Count - 1)
                {
                    while (tabStartIndex <= i)
                    {
                        if (block.ChildWidgets[tabStartIndex].PrevTabJustification == TabJustification.Right &&
                            !(block.ChildWidgets[tabStartIndex].Widget.LayoutInfo is ParagraphLayoutInfo2))
                        {
                            block.ChildWidgets[tabStartIndex].Bounds = new System.Drawing.RectangleF(block.ChildWidgets[tabStartIndex].Bounds.X + difWidth,
                                block.ChildWidgets[tabStartIndex].Bounds.Y, block.ChildWidgets[tabStartIndex].Bounds.Width,
                                block.ChildWidgets[tabStartIndex].Bounds.Height);
                        }

                        isTabAlgined = true;
                        tabStartIndex += 1;
                    }

                    ParagraphLayoutInfo2 lastCellInfo = block.ChildWidgets[i].Widget.LayoutInfo as ParagraphLayoutInfo2;
                    // When the block ends with a paragraph widget whose current tab is
                    // right-justified, its width is stretched so its right edge lands on that
                    // tab's position plus the left margin.
                    if (lastCellInfo != null && lastCellInfo.m_currTab.Justification == TabJustification.Right)
                    {
                        block.ChildWidgets[i].Bounds = new System.Drawing.RectangleF(block.ChildWidgets[i].Bounds.X, block.ChildWidgets[i].Bounds.Y,
                            lastCellInfo.m_currTab.Position + (float)lastCellInfo.PageMarginLeft - block.ChildWidgets[i].Bounds.X,
                            block.ChildWidgets[i].Bounds.Height);
                    }
                }
            }

            // The second pass starts from fresh run state; difWidth is reset where each centred run
            // starts, before any run reads it, so the right-tab pass leaves no shift behind.
            isTabAlgined = true;
            tabStartIndex = 0;

            // Second pass: the same run logic for widgets whose preceding tab is centred, but the
            // run is shifted so its midpoint lands on the previous paragraph's tab stop, and the
            // block width is left unchanged.
            for (int i = 0; i < block.ChildWidgets.Count; i++)
            {
                #region Tab align right with the right indent(if exist) of the preceeding paragraph
                ParagraphLayoutInfo2 cellInfo = block.ChildWidgets[i].Widget.LayoutInfo as ParagraphLayoutInfo2;

                // NOTE: Once it's the TAB character and and next paragraph has right indent(i.e., the paragraph content 
                // is not filled full in the whole block width), then this TAB should be set at the same position
                // with previous paragraph's content ending.
                if (block.ChildWidgets[i].PrevTabJustification == TabJustification.Centered && cellInfo == null)
                {
                    if (isTabAlgined)
                    {
                        tabStartIndex = i;

                        isTabAlgined = false;
                        difWidth = 0;

                        if (block.ChildWidgets.Count > i - 1 && i != 0)
                        {
                            ParagraphLayoutInfo2 prevParaCellInfo = block.ChildWidgets[i - 1].Widget.LayoutInfo as ParagraphLayoutInfo2;

                            //Get next TAB
                            int nextTabIdx = FindIndexBeforeLayout(block, tabStartIndex);

                            // Half of this span, measured from the run start, gives the distance
                            // from the run's left edge to its current midpoint.
                            System.Drawing.RectangleF nextTabWidgetWidth = block.ChildWidgets[nextTabIdx].Bounds;

                            //Get the middle position between the current TAB and the next.
                            float startToNextWidgetCenter = (nextTabWidgetWidth.Right -
                                block.ChildWidgets[tabStartIndex].Bounds.X) / 2;

                            if (prevParaCellInfo != null)
                            {
                                //The preceeding indent position
                                float prevParaToCurTabIndent = prevParaCellInfo.m_currTab.Position +
                                (float)prevParaCellInfo.PageMarginLeft - block.ChildWidgets[tabStartIndex].Bounds.X;

                                ComponentPro.Word.Paragraph curParagraph3 = FindWidgetParagraph(block);
                                // In Word 2007 compatibility mode a tab stop past the right margin
                                // is clamped to that margin, and the half span is doubled to the
                                // full span, so the end of the run, rather than its middle, is
                                // aligned there.
                                if (curParagraph3 != null && curParagraph3.Document.Settings.CompatibilityMode == ComponentPro.Word.CompatibilityMode.Word2007
                                       && prevParaCellInfo.m_currTab.Position + prevParaCellInfo.PageMarginLeft > prevParaCellInfo.PageMarginRight)
                                {
                                    prevParaToCurTabIndent = (float)prevParaCellInfo.PageMarginRight - block.ChildWidgets[tabStartIndex].Bounds.X;
                                    startToNextWidgetCenter *= 2;
                                }

                                ComponentPro.Word.Paragraph curParagraph;
                                curParagraph = FindWidgetParagraph(block);


                                // Example: run start X 100 and next widget Right 160 give a half
                                // span of 30; tab position 200 with left margin 72 gives a target
                                // of 172, so difWidth is 142 and the midpoint moves from 130 to
                                // 272. A run whose midpoint is already at or past the target stays
                                // in place.
                                if (startToNextWidgetCenter < prevParaToCurTabIndent)
                                {
                                    bool exceedsRightMargin = false;
                                    // For a right-aligned paragraph the shift is allowed only if
                                    // the shifted right edge of the next tab widget would stay
                                    // strictly left of the previous paragraph's right margin.
                                    if (curParagraph != null && curParagraph.ParagraphFormat.HorizontalAlignment == ComponentPro.Word.HorizontalAlignment.Right)
                                    {
                                        System.Drawing.RectangleF nextTabWidgetWidth1 = block.ChildWidgets[nextTabIdx].Bounds;
                                        exceedsRightMargin = !(nextTabWidgetWidth1.Right + prevParaToCurTabIndent - startToNextWidgetCenter <
                                                 (float)prevParaCellInfo.PageMarginRight);
                                    }

                                    // When the shift is skipped, difWidth stays 0, so the run
                                    // below is not moved.
                                    if (!exceedsRightMargin)
                                    {
                                        difWidth = prevParaToCurTabIndent - startToNextWidgetCenter;

                                        //Re-align the previous widget's width for the next re-alignment.
                                        block.ChildWidgets[tabStartIndex - 1].Bounds = new System.Drawing.RectangleF(block.ChildWidgets[tabStartIndex - 1].Bounds.X, block.ChildWidgets[tabStartIndex - 1].Bounds.Y, difWidth, block.ChildWidgets[tabStartIndex - 1].Bounds.Height);
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Adjust the location for the no indent line ever since last new line alignment
                else
                {
                    // Closing a centred run moves each member right by difWidth; unlike the first
                    // pass, isTabAlgined is reset once after the loop instead of once per widget.
                    while (tabStartIndex <= i)
                    {
                        if (block.ChildWidgets[tabStartIndex].PrevTabJustification == TabJustification.Centered &&
                            !(block.ChildWidgets[tabStartIndex].Widget.LayoutInfo is ParagraphLayoutInfo2))
                        {
                            block.ChildWidgets[tabStartIndex].Bounds = new System.Drawing.RectangleF(block.ChildWidgets[tabStartIndex].Bounds.X + difWidth,
                                block.ChildWidgets[tabStartIndex].Bounds.Y, block.ChildWidgets[tabStartIndex].Bounds.Width,
                                block.ChildWidgets[tabStartIndex].Bounds.Height);
                        }

                        tabStartIndex += 1;
                    }

                    isTabAlgined = true;
                }
                #endregion

                // Final flush for a centred run still open at the last widget, followed by the
                // same tab-stop stretch for a trailing paragraph widget whose current tab is
                // centred.
                if (i == block.ChildWidgets.Count - 1)
                {
                    while (tabStartIndex <= i)
                    {
                        if (block.ChildWidgets[tabStartIndex].PrevTabJustification == TabJustification.Centered &&
                            !(block.ChildWidgets[tabStartIndex].Widget.LayoutInfo is ParagraphLayoutInfo2))
                        {
                            block.ChildWidgets[tabStartIndex].Bounds = new System.Drawing.RectangleF(block.ChildWidgets[tabStartIndex].Bounds.X + difWidth,
                                block.ChildWidgets[tabStartIndex].Bounds.Y, block.ChildWidgets[tabStartIndex].Bounds.Width,
                                block.ChildWidgets[tabStartIndex].Bounds.Height);
                        }

                        tabStartIndex += 1;
                    }

                    isTabAlgined = true;

                    ParagraphLayoutInfo2 lastCellInfo = block.ChildWidgets[i].Widget.LayoutInfo as ParagraphLayoutInfo2;
                    if (lastCellInfo != null && lastCellInfo.m_currTab.Justification == TabJustification.Centered)
                    {
                        block.ChildWidgets[i].Bounds = new System.Drawing.RectangleF(block.ChildWidgets[i].Bounds.X, block.ChildWidgets[i].Bounds.Y,
                            lastCellInfo.m_currTab.Position + (float)lastCellInfo.PageMarginLeft - block.ChildWidgets[i].Bounds.X,
                            block.ChildWidgets[i].Bounds.Height);
                    }
                }
            }

            // Called only after both passes, so these steps receive the block with both kinds of
            // shift already applied.
            LayoutTabJustifiedWidths(block, rect);

            LayoutCellTabStops(block, rect);
        }
    }

    /// <summary>
    /// Check one paragraph level structure tags, store the information in the class BookmarkTarget
    /// </summary>
    /// <param name="para">Target paragraph</param>
    /// <param name="attribute">store the structure information</param>
    private void ResolveTocLevel(ComponentPro.Word.Paragraph para, RendererBase.BookmarkTarget attribute)
    {
        // Only hyperlinks whose value starts with "_Toc" are handled; any other value, including
        // null, leaves attribute unchanged.
        if (attribute.HyperlinkValue != null && attribute.HyperlinkValue.StartsWith("_Toc")) // if it targets to bookmark
        {
            string targetStyleName = para.StyleName;
            // Style names are compared lower-cased with every space removed, so "Heading 1"
            // matches "heading1"; a paragraph with no style name is matched as "normal".
            targetStyleName = targetStyleName != null ? targetStyleName.ToLower().Replace(" ", "") : "normal";

            foreach (TableOfContent tmpToc in para.Document.TOC.Values)
            {
                // ReadSwitches runs on every table of contents in the document before its
                // TOCLevels are read.
                tmpToc.ReadSwitches();

                // The level is the 1-based position of the entry while TOCLevels is enumerated,
                // counted separately for each table of contents, not the entry's integer key.
                int tocLevel = 1;

                foreach (KeyValuePair<int, List<string>> kp in tmpToc.TOCLevels)
                {
                    foreach (string styleName in kp.Value)
                    {
                        if (targetStyleName == styleName.ToLower().Replace(" ", ""))
                        {
                            attribute.TOCLevel = tocLevel;
                            attribute.TOCText = para.Text;
                            // The break leaves only the style-name loop; the search continues
                            // through later levels and later tables, so the last matching entry
                            // decides TOCLevel and TOCText.
                            break;
                        }
                    }

                    tocLevel += 1;
                }
            }
        }
    }

    #endregion // Private Methods

    #region accesors

    #region static

    /// <summary>
    /// Returns the shared static list itself, so callers read and change the same instance.
    /// </summary>
    internal static List<Dictionary<string, RendererBase.BookmarkTarget>> get_BookmarkHyperlinksList()
    {
        return RendererBase.BookmarkHyperlinks;
    }

    internal static List<Bookmark> get_Bookmarks()
    {
        // The static list is created on first use and then shared by every renderer instance.
        if (bookmarks == null)
        {
            bookmarks = new List<Bookmark>();
        }

        return bookmarks;
    }
    #endregion // static

    #region Instance

    internal string get_CurrentBookmarkName()
    {
        return this.currentBookmarkName;
    }

    internal void set_CurrentBookmarkName(string value)
    {
        this.currentBookmarkName = value;
    }

    internal Field get_CurrentRefField()
    {
        return this.activeField;
    }

    internal void set_CurrentRefField(Field value)
    {
        this.activeField = value;
    }

    internal bool get_EmbedFonts()
    {
        // EmbedFonts is stored in bit 3 (mask 8) of the flags byte.
        return ((this.flags & 8) >> 3) != 0;
    }

    internal void set_EmbedFonts(bool value)
    {
        // -9 is ~8, which clears bit 3 before the new value is ORed in; for example, flags 9 set
        // to false becomes 1, keeping the list-character bit.
        this.flags = (byte)((int)this.flags & -9 | (int)((value ? 1 : 0) << 3));
    }

    internal DocumentContext get_FontMetric()
    {
        // Created on the first call and reused by this renderer after that.
        if (this.documentContext == null)
        {
            this.documentContext = new DocumentContext();
        }

        return this.documentContext;
    }

    internal System.Drawing.Graphics get_Graphics()
    {
        return this.graphics;
    }

    internal void set_Graphics(System.Drawing.Graphics value)
    {
        // Replaces the stored reference only when a different Graphics is passed; the old one is
        // not disposed here.
        if (this.graphics != value)
        {
            this.graphics = value;
        }
    }

    internal System.Drawing.Graphics get_GraphicsBmp()
    {
        // On the first call a 1x1 bitmap backs a new Graphics with a resolution of 120 dpi and
        // PageUnit set to points; the result is cached and returned on every later call.
        if (this.graphicsBmp == null)
        {
            Bitmap bmp = new Bitmap(1, 1);
            this.graphicsBmp = System.Drawing.Graphics.FromImage(bmp);
            bmp.SetResolution(120F, 120F);
            this.graphicsBmp.PageUnit = System.Drawing.GraphicsUnit.Point;
        }

        return this.graphicsBmp;
    }

    public List<Dictionary<string, System.Drawing.RectangleF>> get_Hyperlinks()
    {
        // Returns the renderer's list itself, not a copy.
        return this.hyperlinks;
    }

    internal int get_ImageQuality()
    {
        return this.imageQuality;
    }

    internal void set_ImageQuality(int value)
    {
        this.imageQuality = value;
    }

    private bool get_IsListCharacter()
    {
        // IsListCharacter is bit 0 of the same flags byte that holds EmbedFonts.
        return ((uint)this.flags & 1u) > 0U;
    }

    private void set_IsListCharacter(bool value)
    {
        // -2 is ~1, which clears bit 0 and leaves bit 3 as it is.
        this.flags = (byte)((int)this.flags & -2 | (value ? 1 : 0));
    }

    internal Dictionary<int, LayoutWidget> get_OverLappedShapeWidgets()
    {
        // Created empty on the first call and reused by this renderer after that.
        if (this.overLappedShapeWidgets == null)
        {
            this.overLappedShapeWidgets = new Dictionary<int, LayoutWidget>();
        }

        return this.overLappedShapeWidgets;
    }

    internal ComponentPro.Pdf.Graphics.PdfGraphics get_PDFGraphics()
    {
        return this.pdfGraphics;
    }

    internal void set_PDFGraphics(ComponentPro.Pdf.Graphics.PdfGraphics value)
    {
        if (this.pdfGraphics != value)
        {
            this.pdfGraphics = value;
        }
    }

    internal StringFormat get_StringFormt()
    {
        if (this.stringFormat == null)
        {
            // Built once and cached: a copy of GenericTypographic with LineLimit cleared so partly
            // fitting lines are still laid out, trailing spaces counted in measured widths,
            // clipping turned off and trimming at word boundaries.
            this.stringFormat = new StringFormat(StringFormat.GenericTypographic);
            this.stringFormat.FormatFlags &= ~StringFormatFlags.LineLimit;
            this.stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            this.stringFormat.FormatFlags |= StringFormatFlags.NoClip;
            this.stringFormat.Trimming = StringTrimming.Word;
        }

        return this.stringFormat;
    }

    #endregion //  Instance
    #endregion //  accesors

    #region Class BorderedRowFormat
    /// <summary>
    /// A row format that receives another format's horizontal and vertical border settings by
    /// copying them value by value into its own Borders.
    /// </summary>
    internal class BorderedRowFormat : ComponentPro.Word.RowFormat
    {
        #region ctor
        /// <summary>        
        /// Copy operator instead reference
        /// </summary>
        /// <param name="format"></param>
        public BorderedRowFormat(ComponentPro.Word.RowFormat format)
        {
            // Only the horizontal and vertical borders are copied; nothing else is read from the
            // source format here.
            CopyBorder(base.Borders.Horizontal, format.Borders.Horizontal);
            CopyBorder(base.Borders.Vertical, format.Borders.Vertical);
        }

        /// <summary>        
        /// Copy border property instaed reference
        /// </summary>
        private void CopyBorder(ComponentPro.Word.Border target, ComponentPro.Word.Border source)
        {
            // Six properties are copied: line style, colour, width, shadow, spacing and the
            // explicit-none marker.
            target.BorderLineStyle = source.BorderLineStyle;
            target.Color = source.Color;
            target.LineWidth = source.LineWidth;
            target.Shadow = source.Shadow;
            target.Space = source.Space;
            target.HasExplicitNone = source.HasExplicitNone;
        }
        #endregion //ctor

        /// <summary>
        /// Returns the base format's horizontal border, which holds the values copied in the
        /// constructor.
        /// </summary>
        public new Border get_Horizontal()
        {
            return base.Borders.Horizontal;
        }

        public new Border get_Vertical()
        {
            return base.Borders.Vertical;
        }
    }

    #endregion //Class BorderedRowFormat
}

/// <summary>
/// Orders borders by a weighted brightness of their colour, brightest first.
/// </summary>
internal class BorderColorComparer : System.Collections.Generic.IComparer<Border>
{
    public int Compare(Border a, Border b)
    {
        Color colorX = a.Color;
        Color colorY = b.Color;

        // The weighted sum R + B + 2G ranges from 0 to 1020; white gives 1020, pure green 510,
        // pure red 255 and black 0.
        int intensityX = colorX.R + colorX.B + 2 * colorX.G;
        int intensityY = colorY.R + colorY.B + 2 * colorY.G;

        // A darker a returns 1 and a brighter a returns -1, so a sort puts higher intensity first;
        // equal sums, such as pure red and pure blue, compare as 0.
        if (intensityX < intensityY)
        {
            return 1;
        }

        if (intensityX > intensityY)
        {
            return -1;
        }

        return 0;
    }
}

/// <summary>
/// Holds two static string-to-int dictionaries; neither has an initialiser, so both are null until
/// something assigns them.
/// </summary>
internal class LookupTables
{
    internal static System.Collections.Generic.Dictionary<string, int> KeyIndex;
    internal static System.Collections.Generic.Dictionary<string, int> AltKeyIndex;
}
