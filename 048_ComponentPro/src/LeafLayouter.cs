/*
 * Lays out one leaf item of a paragraph (a text run, text piece or picture) inside a given
 * rectangle and produces a LaidOutWidget with its bounds plus a layout state for the calling
 * paragraph layouter. Layout runs the steps in a fixed order. It splits the run at a tab, measures
 * it and shifts the rectangle around floating pictures. It then widens the rectangle for cell
 * padding, tries to keep a last word with the next run, and sizes and fills tabs. Last it decides
 * whether the item fits, must be split, or cannot be placed. The static LastTabStop and TabWidth
 * carry tab state from one call to the next and across all instances, and the floating-picture
 * lists on FlowItemsLayouter are read but not changed.
 */
using System;
using System.Drawing;
using ComponentPro.Word;

internal class LeafLayouter : ElementLayouter {
    /// <summary>
    /// Horizontal slack used when testing whether a float overlaps the line, and the smallest width
    /// left beside a float before text is moved below it instead.
    /// </summary>
    private const float WrapTolerance = 10f;

    /// <summary>
    /// Shared by every LeafLayouter: ApplyTabWidth reads the stop left by the previous tab before
    /// replacing it, and NeedsLineBreak and CreateFormattingResult read its Alignment.
    /// </summary>
    public static TabStopLayoutInfo.LayoutTabStop LastTabStop = new TabStopLayoutInfo.LayoutTabStop();

    /// <summary>
    /// Written by ApplyTabWidth and read right after by FillTabLeader within the same Layout call,
    /// so the two must stay in that order.
    /// </summary>
    public static float TabWidth;

    private bool tabAlignFlag;

    public LeafLayouter(IMeasurableWidget item, IWidgetLayoutReceiver context)
        : base(item, context) {
    }

    public IMeasurableWidget MeasurableWidget {
        get { return layoutElement as IMeasurableWidget; }
    }

    /// <summary>
    ///     Formats the specified _ source region and prepares a formatting result showing where
    ///     to split the block.
    /// </summary>
    public override LaidOutWidget Layout(RectangleF rect) {
        // The layout area is first built from the incoming rect; MoveAroundFloats and
        // ExtendForCellPadding rebuild it each time they change rect, so later checks see the
        // adjusted area.
        CreateLayoutArea(rect);
        // Runs before measuring, so a run holding a tab is cut at the tab first and only the part
        // kept in this run is measured below.
        SplitAtTab(MeasurableWidget);
        var item = MeasurableWidget;
        // Size is measured once; the following steps change rect rather than size, and only
        // ApplyTabWidth may later replace the width.
        var size = item.Measure(Renderer);
        MoveAroundFloats(item, size, ref rect);
        ExtendForCellPadding(item, size, ref rect);

        //如果段落结尾的textrange的宽度不够
        if (MeasurableWidget is TextRange) {
            // A non-null result means the run was split at its last space and already passed on
            // through c_RE5 inside that call, so returning here skips the second c_RE5 call at the
            // end.
            layoutResult = KeepLastWordWithNext(rect, size);
            if (layoutResult != null) {
                return layoutResult;
            }
        }

        // A tab run carries a TabStopLayoutInfo; for any other item this is null and the tab
        // handling is skipped.
        var tab = item.WidgetLayoutInfo as TabStopLayoutInfo;

        // 是不是tab
        if (tab != null) {
            //如果是tab，就替换成为「\t」，以便计算tab的位置
            var x = rect.X;
            // x is the left edge after float and cell-padding adjustments, so the tab width is
            // measured from where the run will really start.
            ApplyTabWidth(x, ref size);
            // With RecordsPages the tab stays a literal tab; otherwise its text is replaced by leader
            // characters of the tab width.
            if (((ParagraphFlowLayouter)layoutOwner).RecordsPages) {
                ((TextRange)item).Text = "\t";
            }
            else {
                // FillTabLeader uses the TabWidth just stored by ApplyTabWidth.
                FillTabLeader();
            }
        }

        FindItemIndex(item);

        //如果能装在一行内
        if (!NeedsLineBreak(size)) {
            // The item fits on this line, so its full bounds are built here with no split.
            CreateFormattingResult(size, item);

            var lineNode = WidgetLayoutInfo as LineLayoutInfo;
            // E is chosen only for a right-to-left line; a WidgetLayoutInfo that is not a
            // LineLayoutInfo counts as left-to-right and gives D.
            var hasFlag = lineNode != null ? lineNode.RightToLeft : false;
            if (!hasFlag) {
                layoutState = LayoutState.D;
            }
            else {
                layoutState = LayoutState.E;
            }

            // c_PF3 overrides the choice made from RightToLeft.
            if (WidgetLayoutInfo.c_PF3) {
                layoutState = LayoutState.D;
            }
        }
        else {
            // The item does not fit; a splittable item may be cut, anything else is left with
            // state B.
            var splittable = MeasurableWidget as ISplittableWidget;

            if (splittable != null) {
                //如果本身可以放下，那么就分割
                if (size.Height <= layoutArea.ContentArea.Height) {
                    // The height fits the content area, so only the width is too large and cutting
                    // the item can help.
                    SplitItem(splittable);
                }
                else {
                    layoutState = LayoutState.B;
                    // Always true in this branch, because the height already exceeds ContentArea.
                    tallerThanArea = size.Height > layoutArea.ContentArea.Height;
                }
            }
            else {
                layoutState = LayoutState.B;
                tallerThanArea = size.Height > layoutArea.ContentArea.Height;
            }
        }
        // Passes the result to layoutOwner only when WidgetLayoutInfo is a c_L2A with c_FQ3 of -1 or more and a
        // result exists.
        c_RE5();

        return layoutResult;
    }

    /// <summary>
    /// Computes how far a tab reaches and may replace the measured width in size. It casts the item
    /// to TextRange, so a tab info is only expected on a TextRange.
    /// </summary>
    private void ApplyTabWidth(float x, ref SizeF size) {
        var item = MeasurableWidget;

        var tab = item.WidgetLayoutInfo as TabStopLayoutInfo;
        var leftIndent = 0f;
        var inCell = IsTextInCell();
        TableCell cell;

        // Inside a table cell the stops are measured from the cell's left edge rather than from
        // the page, so StopsOffset is set before the width is asked for.
        if (inCell && item is TextRange) {
            cell = ((TextRange)item).OwnerParagraph.Owner as TableCell;
            tab.StopsOffset = ((TableLayoutInfoBase)cell.c_T41).CellLeft;
        }

        leftIndent = ((TextRange)item).OwnerParagraph.ParagraphFormat.LeftIndent;
        // Width from x to the next stop as reported by the tab info, possibly overridden by the
        // indent rule below.
        var width = (float)tab.GetWidthToNextStop(x);
        // When the tab stop falls before the left indent, the tab stretches to the indent.
        // Example: leftIndent 36, StopsOffset 0, x 10 gives width 36 - (10 - 0) = 26.
        if (leftIndent != 0f && x < leftIndent + tab.StopsOffset) {
            width = leftIndent - (x - (float)tab.StopsOffset);
        }
        TabWidth = width;
        // The measured width is replaced only when the tab fits in FreeArea, or when FreeArea has zero
        // width and the alignment is not C. Otherwise the item keeps its measured width.
        if (width <= layoutArea.FreeArea.Width) {
            // Example: width 40 with FreeArea width 100 gives size.Width 40; with FreeArea 30 and
            // not zero the measured width stays.
            size.Width = width;
        }
        else if (layoutArea.FreeArea.Width == 0f && LastTabStop.Alignment != TabStopAlignment.C) {
            size.Width = width;
        }

        if (tab.CurrentAlignment != TabStopAlignment.C) {
            tabAlignFlag = false;
        }
        else {
            tabAlignFlag = true;
        }
        // Stored after the width checks so the next tab, and NeedsLineBreak and
        // CreateFormattingResult in this call, see this tab's stop.
        LastTabStop = tab.CurrentStop;
    }

    /// <summary>
    /// Fills the tab run with leader characters for TabWidth. Each fill method first clears Text,
    /// so when several checks match, the last one wins.
    /// </summary>
    private void FillTabLeader() {
        var width = TabWidth;
        var item = MeasurableWidget;
        var tab = item.WidgetLayoutInfo as TabStopLayoutInfo;
        if (tab.CurrentLeader == c_P3A.B) {
            FillWithDots(item, width);
        }
        // Leader D fills with underscores, after a possible dot fill for B.
        if (tab.CurrentLeader == c_P3A.D) {
            FillWithUnderscores(item, width);
        }
        if (item is TextRange && ((TextRange)item).CharacterFormat != null &&
            ((TextRange)item).CharacterFormat.Font.Underline) {
            FillWithSpaces(item, width);
        }
        if (tab.CurrentLeader == c_P3A.C) {
            // Leader C is checked last, so hyphens win even over the underline spaces.
            FillWithHyphens(item, width);
        }
    }

    /// <summary>
    /// Returns true when the item must move to or be split for another line. A line break character
    /// always forces true; otherwise any single passing fit check gives false.
    /// </summary>
    internal bool NeedsLineBreak(SizeF size) {
        var result = false;
        var oversized = IsOversizedObject(size);

        if (ContainsLineBreak()) {
            result = true;
            return true;
        }

        // The fit checks: a picture fitting via PictureFits with non-zero c_VQH, or c_OA5 for
        // other items; an oversized object; a previous tab with alignment C; or a text item
        // passing FitsAvailableWidth.
        if (((MeasurableWidget is Picture) ? PictureFits(size) && layoutArea.c_VQH != 0 : layoutArea.c_OA5(size)) || oversized ||
            LastTabStop.Alignment == TabStopAlignment.C ||
            ((MeasurableWidget is TextRange || MeasurableWidget is TextWidgetPiece) ? FitsAvailableWidth(size) : false)) {
            result = false;
        }
        else {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// True when a TextRange or TextWidgetPiece holds a \n or \r; a piece with null PieceText
    /// counts as having none, while a TextRange's Text is used without a null check.
    /// </summary>
    private bool ContainsLineBreak() {
        return (MeasurableWidget is TextRange && ((((TextRange)MeasurableWidget).Text.Contains("\n") || ((TextRange)MeasurableWidget).Text.Contains("\r")))) ||
               (MeasurableWidget is TextWidgetPiece && (MeasurableWidget as TextWidgetPiece).PieceText != null &&
                ((((TextWidgetPiece)MeasurableWidget).PieceText.Contains("\n") || (((TextWidgetPiece)MeasurableWidget).PieceText.Contains("\r")))));
    }

    private bool IsOversizedObject(SizeF size) {
        var result = false;

        // Only applies to non-text items when WidgetLayoutInfo.c_UJ2 is set and both c_PYL and c_VQH are
        // non-zero. Under these conditions a non-picture item always counts as oversized.
        if (WidgetLayoutInfo.c_UJ2 &&
            !(MeasurableWidget is TextRange) && !(MeasurableWidget is TextWidgetPiece) && layoutArea.c_PYL != 0 && layoutArea.c_VQH != 0) {
            // An inline or c_SDX picture is oversized when it is taller than FreeArea and its
            // owner paragraph has c_UJ2 set, or when its height fits but it is wider than
            // FreeArea.
            if (MeasurableWidget is Picture) {
                if (((Picture)MeasurableWidget).c_SDX || ((Picture)MeasurableWidget).TextWrappingStyle == TextWrappingStyle.Inline) {
                    if (size.Height > layoutArea.FreeArea.Height && ((ILayoutWidget)((Picture)MeasurableWidget).OwnerParagraph).WidgetLayoutInfo.c_UJ2) {
                        result = true;
                    }

                    if (size.Height <= layoutArea.FreeArea.Height && size.Width > layoutArea.FreeArea.Width) {
                        result = true;
                    }
                }
            }

            if (!(MeasurableWidget is Picture)) {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Floating pictures always count as fitting. An inline picture in a section fits when each
    /// dimension fits FreeArea or exceeds the page body, because a picture larger than the page would
    /// not fit on a later line either.
    /// </summary>
    private bool PictureFits(SizeF size) {
        // Only an inline picture whose container is a Section or a Table can fail; an inline
        // picture under any other container gives false.
        var result = false;
        if (((Picture)MeasurableWidget).TextWrappingStyle == TextWrappingStyle.Inline) {
            var pageHeight = 0f;
            var clientWidth = 0f;
            var container = FindContainer(MeasurableWidget as Node);
            if (container is Section) {
                // Usable page height. Example: page height 792 with top and bottom margins 72
                // gives 648, so a 700-high picture passes the height test at any FreeArea height.
                pageHeight = ((Section)container).PageSetup.PageSize.Height
                      - ((Section)container).PageSetup.Margins.Top - ((Section)container).PageSetup.Margins.Bottom;
                // With more than one column the width test uses the column the content area starts
                // in instead of the full client width.
                if (((Section)container).Columns.Count == 1) {
                    clientWidth = ((Section)container).PageSetup.ClientWidth;
                }
                else {
                    clientWidth = GetColumnWidth((Section)container);
                }

                if (size.Height <= layoutArea.FreeArea.Height || size.Height > pageHeight) {
                    if (size.Width <= layoutArea.FreeArea.Width || size.Width > clientWidth) {
                        result = true;
                    }
                }
            }
            else if (container is Table) {
                // Inside a table only the height is checked against FreeArea.
                if (size.Height <= layoutArea.FreeArea.Height) {
                    result = true;
                }
            }
        }
        else {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Valid only for pictures, since MeasurableWidget is cast to Picture. It stops at a Section, at a Table
    /// when the picture is inline or c_SDX, or at the root node when there is no Section.
    /// </summary>
    private Node FindContainer(Node node) {
        // Walks up the owners until it meets a Section or breaks at a Table or at a node without
        // owner.
        var current = node;
        while (!(current is Section)) {
            if ((current is Table) && (((Picture)MeasurableWidget).c_SDX || ((Picture)MeasurableWidget).TextWrappingStyle == TextWrappingStyle.Inline)
                || current.Owner == null) {
                break;
            }
            current = current.Owner;
        }
        return current;
    }

    /// <summary>
    /// Returns the width of the column holding ContentArea.X. Example: left margin 72, columns 200 wide
    /// with 20 space, X 350: 278 exceeds 200, offset becomes 220, and 58 falls in the second
    /// column. It returns 0 when X lies past every column.
    /// </summary>
    private float GetColumnWidth(Section section) {
        // Each pass adds one column's width and its following space to offset, so the left side of
        // the comparison is the distance of X from the start of column i.
        var columns = section.Columns;
        var width = 0f;
        var offset = 0f;
        for (var i = 0; i < columns.Count; i++) {
            if (layoutArea.ContentArea.X - section.PageSetup.Margins.Left - offset <= columns[i].Width) {
                width = columns[i].Width;
                break;
            }
            offset += columns[i].Width + columns[i].Space;
        }
        return width;
    }

    /// <summary>
    /// True only when c_UJ2 is set and the width is at most c_VQH; the result does not depend on
    /// FreeArea.
    /// </summary>
    private bool FitsAvailableWidth(SizeF size) {
        var result = false;
        if (WidgetLayoutInfo.c_UJ2 && size.Width <= layoutArea.c_VQH) {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Keeps the last word of this run together with the next run. When this run fits alone but
    /// this run plus the next one exceeds rect.Width, the run is split at its last space and the
    /// last word goes to the next line. Otherwise layoutResult is reset to null so the caller goes on with
    /// normal placement.
    /// </summary>
    internal LaidOutWidget KeepLastWordWithNext(RectangleF rect, SizeF size) {
        // The run qualifies when it has non-zero width, is not in a table cell, has a TextRange
        // next sibling, neither run has characters above 255, c_UH5 agrees, and the run alone fits
        // rect.Width.
        TextRange next;
        // The && chain is evaluated left to right, and NextIsTextRange must come before every NextSibling
        // cast here and inside c_UH5, since those casts assume the next sibling is a TextRange.
        if (size.Width != 0f && (!IsTextInCell() || ((TextRange)MeasurableWidget).OwnerParagraph == null) && NextIsTextRange() &&
            !HasWideChars(((TextRange)MeasurableWidget).Text) && c_UH5(size, rect) &&
            !HasWideChars((next = (TextRange)((TextRange)MeasurableWidget).NextSibling).Text) && size.Width <= rect.Width) {
            // Example: rect.Width 100, this run 60 wide and the next run 50 wide gives 110, which
            // exceeds 100, so the split below happens.
            var nextSize = Renderer.MeasureTextRange(next, next.Text);
            if ((size + nextSize).Width > rect.Width) {
                var splittable = MeasurableWidget as ISplittableWidget;
                // Splitting sets layoutResult and the layout state, so the result returned here is
                // the head part of the run.
                SplitAtLastSpace(splittable, size);
                c_RE5();
                return layoutResult;
            }
        }
        // Clearing layoutResult tells Layout to go on with its normal fit checks.
        return layoutResult = null;
    }

    /// <summary>
    /// True only for a TextRange that has an owner paragraph lying in a table cell; every other
    /// item gives false.
    /// </summary>
    internal bool IsTextInCell() {
        var result = false;
        if (MeasurableWidget is TextRange && ((TextRange)MeasurableWidget).OwnerParagraph != null && ((TextRange)MeasurableWidget).OwnerParagraph.IsInCell) {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// True only when the item is a TextRange whose next sibling is also a TextRange; other callers
    /// rely on this before casting NextSibling.
    /// </summary>
    internal bool NextIsTextRange() {
        var result = false;
        if (MeasurableWidget is TextRange && ((TextRange)MeasurableWidget).NextSibling != null && ((TextRange)MeasurableWidget).NextSibling is TextRange) {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Splits the text run so its last word moves to the next line. A run taller than the content
    /// area, or a null item, is left unsplit with state B.
    /// </summary>
    internal void SplitAtLastSpace(ISplittableWidget item, SizeF size) {
        if (item != null) {
            if (size.Height <= layoutArea.ContentArea.Height) {
                ISplittableWidget[] parts;
                // A tab run is not cut by words; both parts are the item itself.
                if (WidgetLayoutInfo is TabStopLayoutInfo) {
                    parts = new ISplittableWidget[] {item, item};
                }
                else {
                    var source = MeasurableWidget as ITextWidget;
                    var head = "";

                    // Every word but the last is put back into head with a trailing space.
                    // Example: "one two three" gives head "one two " and tail "three"; text with
                    // no space gives an empty head and the whole text as tail.
                    var words = ((TextRange)MeasurableWidget).Text.Split(' ');

                    for (var i = 0; i < words.Length - 1; i++) {
                        head = head + words[i] + " ";
                    }

                    parts = new ISplittableWidget[] {
                                        new TextWidgetPiece(source, head), new TextWidgetPiece(source, words[words.Length - 1])
                                    };
                }
                // B is set first and is replaced below once the head has been placed.
                layoutState = LayoutState.B;
                if (parts != null) {
                    // The local size is re-measured for the head only, replacing the full run's
                    // size passed in.
                    size = parts[0].Measure(Renderer);
                    // A head still too wide for the area is clamped to the area width, so the
                    // result never overflows ContentArea.
                    if (!layoutArea.c_OA5(size)) {
                        var area = layoutArea.ContentArea;
                        size.Width = area.Width;
                    }

                    // The bounds are built for the head piece, not for the original run.
                    CreateFormattingResult(size, parts[0]);

                    // Without c_NDY the tail is dropped and only the head is placed. With it, the
                    // tail is kept in nextContent for the next line.
                    if (!WidgetLayoutInfo.c_NDY) {
                        // Without c_NDY the head is reported as complete with state D.
                        layoutState = LayoutState.D;
                    }
                    else {
                        // With c_NDY the tail becomes nextContent and state C is set, so the tail
                        // is laid out later.
                        nextContent = parts[1];
                        layoutState = LayoutState.C;
                    }
                }
            }
            else {
                // The run does not fit the area's height, so no word split is tried.
                layoutState = LayoutState.B;
                tallerThanArea = size.Height > layoutArea.ContentArea.Height;
            }
        }
        else {
            layoutState = LayoutState.B;
            tallerThanArea = size.Height > layoutArea.ContentArea.Height;
        }
    }

    /// <summary>
    /// True when any character has a code above 255, that is outside the single-byte Latin-1 range;
    /// an empty string gives false. Used to keep the last-word rule to such text only.
    /// </summary>
    internal bool HasWideChars(string text) {
        var chars = text.ToCharArray();
        var hasWideChar = false;
        for (var i = 0; i < chars.Length; i++) {
            if (chars[i] > 255) {
                hasWideChar = true;
                break;
            }
        }
        return hasWideChar;
    }

    internal bool c_UH5(SizeF size, RectangleF rect) {
        // Starts from the punctuation rule below and may replace its answer for runs wrapped in 《
        // and 》.
        var result = c_UH5();
        // The bracket rule applies only when there is no previous run or the previous TextRange
        // ends with 《.
        if ((((TextRange)MeasurableWidget).PreviousSibling != null && ((TextRange)MeasurableWidget).PreviousSibling is TextRange &&
             ((((TextRange)MeasurableWidget).PreviousSibling as TextRange).Text.EndsWith("《")) || ((TextRange)MeasurableWidget).PreviousSibling == null)) {
            if (((TextRange)MeasurableWidget).Text.StartsWith("《") && ((TextRange)MeasurableWidget).Text.EndsWith("》") &&
                ((TextRange)((TextRange)MeasurableWidget).NextSibling).Text.StartsWith("《") &&
                ((TextRange)((TextRange)MeasurableWidget).NextSibling).Text.EndsWith("》")) {
                // The next run must also be wrapped in 《 and 》 and contain a space; without a
                // space the first answer stays.
                var spaceIndex = ((TextRange)((TextRange)MeasurableWidget).NextSibling).Text.IndexOf(" ");
                if (spaceIndex != -1) {
                    var next = (TextRange)((TextRange)MeasurableWidget).NextSibling;
                    // Measures the next run only up to and including its first space, the part
                    // that would need to stay on this line.
                    var headSize = Renderer.MeasureTextRange(next, next.Text.Substring(0, next.Text.IndexOf(" ") + 1));
                    // Example: rect.Width 100, this run 70 and the next run's head 40 gives 110
                    // over 100, so the result is true; a head of 20 gives 90 and false.
                    if (size.Width <= rect.Width && (size + headSize).Width > rect.Width) {
                        result = true;
                    }
                    else {
                        result = false;
                    }
                }
            }
        }

        return result;
    }

    internal bool c_UH5() {
        // Starts as true and gives false when the runs already have a natural break.
        var result = true;
        // False when this run ends, or the next run starts, with a space, period or comma. Also
        // false when the previous run ends with 《, this run is wrapped in 《 and 》, and the next
        // run is not. It casts NextSibling to TextRange without a check.
        if (((TextRange)MeasurableWidget).Text.EndsWith(" ")
            || ((TextRange)MeasurableWidget).Text.EndsWith(".") || ((TextRange)MeasurableWidget).Text.EndsWith(",")
            || ((TextRange)((TextRange)MeasurableWidget).NextSibling).Text.StartsWith(" ")
            || ((TextRange)((TextRange)MeasurableWidget).NextSibling).Text.StartsWith(".")
            || ((TextRange)((TextRange)MeasurableWidget).NextSibling).Text.StartsWith(",") ||
            ((((TextRange)MeasurableWidget).PreviousSibling != null && ((TextRange)MeasurableWidget).PreviousSibling is TextRange &&
              ((((TextRange)MeasurableWidget).PreviousSibling as TextRange).Text.EndsWith("《")) && ((TextRange)MeasurableWidget).Text.StartsWith("《") &&
              ((TextRange)MeasurableWidget).Text.EndsWith("》")) &&
             (!((TextRange)((TextRange)MeasurableWidget).NextSibling).Text.StartsWith("《") ||
              !((TextRange)((TextRange)MeasurableWidget).NextSibling).Text.EndsWith("》")))) {
            result = false;
        }
        return result;
    }

    /// <summary>
    ///     移动rect位置
    /// </summary>
    internal void MoveAroundFloats(IMeasurableWidget item, SizeF size, ref RectangleF rect) {
        // PictureBounds holds the floating rectangles and PictureWrappingStyles holds their wrapping styles at the same
        // index. Each step works on the rect left by the previous float, so the list order affects
        // the result.
        if (FlowItemsLayouter.PictureBounds.Count > 0) {
            // CurrentBounds of the owning paragraph layouter is the line being filled; only floats
            // that overlap it horizontally, within WrapTolerance, are considered.
            var lineRect = ((ParagraphFlowLayouter)layoutOwner).CurrentBounds;
            for (var i = 0; i < FlowItemsLayouter.PictureBounds.Count; i++) {
                // Example: a line starting at X 300 skips a float whose right edge is 280, since
                // 300 exceeds 280 + 10.
                if (lineRect.X > FlowItemsLayouter.PictureBounds[i].Right + WrapTolerance) {
                    continue;
                }

                if (lineRect.Right < FlowItemsLayouter.PictureBounds[i].X - WrapTolerance) {
                    continue;
                }

                // The item is moved only when its top or bottom edge falls inside the float's
                // vertical span.
                if (FlowItemsLayouter.PictureBounds.Count > 0) {
                    if (rect.Y >= FlowItemsLayouter.PictureBounds[i].Y && rect.Y < FlowItemsLayouter.PictureBounds[i].Bottom
                        || rect.Y + size.Height >= FlowItemsLayouter.PictureBounds[i].Y
                        && rect.Y + size.Height < FlowItemsLayouter.PictureBounds[i].Bottom) {
                        // Only wrapping styles that let text flow beside the float are handled
                        // here; TopAndBottom is treated in the later block.
                        if (FlowItemsLayouter.PictureWrappingStyles[i] != TextWrappingStyle.Inline
                            && FlowItemsLayouter.PictureWrappingStyles[i] != TextWrappingStyle.TopAndBottom
                            && FlowItemsLayouter.PictureWrappingStyles[i] != TextWrappingStyle.InFrontOfText
                            && FlowItemsLayouter.PictureWrappingStyles[i] != TextWrappingStyle.Behind) {
                            // Walks up the owners to the nearest Paragraph; a null result skips
                            // the alignment rule.
                            Node node = item as Node;
                            while (!(node is Paragraph) && node != null) {
                                if (node is Paragraph || node == null) {
                                    break;
                                }
                                node = node.Owner;
                            }
                            // For a paragraph not aligned left, an item that starts left of the
                            // float and would run into it is moved below the float, and the height
                            // shrinks by the float's height.
                            if (node != null && node is Paragraph &&
                                ((Paragraph)node).ParagraphFormat.HorizontalAlignment != HorizontalAlignment.Left) {
                                if (rect.X < FlowItemsLayouter.PictureBounds[i].X) {
                                    if (rect.X + size.Width > FlowItemsLayouter.PictureBounds[i].X) {
                                        rect.Y = FlowItemsLayouter.PictureBounds[i].Bottom;
                                        rect.Height = rect.Height - FlowItemsLayouter.PictureBounds[i].Height;

                                        CreateLayoutArea(rect);
                                        continue;
                                    }
                                }
                            }

                            // The item starts inside the float's horizontal span.
                            if (rect.X >= FlowItemsLayouter.PictureBounds[i].X) {
                                if (rect.X < FlowItemsLayouter.PictureBounds[i].Right) {
                                    // Example: rect.X 120, float from 100 to 180 and width 300
                                    // leaves 300 - (180 - 120) = 240, and rect.X is then moved to
                                    // 180.
                                    rect.Width = rect.Width - (FlowItemsLayouter.PictureBounds[i].Right - rect.X);
                                    // Less than WrapTolerance left: try the space from the float's
                                    // right edge to FreeArea.Right, and if that is also too small
                                    // move below the float.
                                    if (rect.Width < WrapTolerance) {
                                        // Width between the float's right edge and FreeArea's
                                        // right edge.
                                        rect.Width = layoutArea.FreeArea.Right - FlowItemsLayouter.PictureBounds[i].Right;

                                        if (rect.Width < WrapTolerance) {
                                            // The height is reduced by the distance from rect.Y to
                                            // the float bottom, and the width reset to the full
                                            // content width.
                                            rect.Height = rect.Height - (FlowItemsLayouter.PictureBounds[i].Bottom - rect.Y);
                                            rect.Y = FlowItemsLayouter.PictureBounds[i].Bottom;
                                            rect.Width = layoutArea.ContentArea.Width;
                                            CreateLayoutArea(rect);
                                            continue;
                                        }
                                        else {
                                            rect.X = FlowItemsLayouter.PictureBounds[i].Right;
                                            CreateLayoutArea(rect);
                                            continue;
                                        }
                                    }
                                    else {
                                        rect.X = FlowItemsLayouter.PictureBounds[i].Right;
                                        CreateLayoutArea(rect);
                                        continue;
                                    }
                                }
                            }
                            // The remaining cases: the float lies to the right of the item start,
                            // or the item starts at or past the float.
                            var floating = FlowItemsLayouter.PictureBounds[i];
                            if (floating.X > rect.X) {
                                // The width is cut to the gap up to the float. Example: rect.X 50
                                // and float X 200 give width 150.
                                rect.Width = FlowItemsLayouter.PictureBounds[i].X - rect.X;

                                if (rect.Width < WrapTolerance) {
                                    // Gap too narrow: the space right of the float is tried, and
                                    // if that is also under WrapTolerance the item drops below the
                                    // float.
                                    rect.Width = layoutArea.FreeArea.Right - FlowItemsLayouter.PictureBounds[i].Right;

                                    if (rect.Width < WrapTolerance) {
                                        rect.Y = FlowItemsLayouter.PictureBounds[i].Bottom;
                                        rect.Height = rect.Height - FlowItemsLayouter.PictureBounds[i].Height;
                                        CreateLayoutArea(rect);
                                        continue;
                                    }
                                    else {
                                        rect.X = FlowItemsLayouter.PictureBounds[i].Right;
                                        CreateLayoutArea(rect);
                                        continue;
                                    }
                                }
                                else {
                                    CreateLayoutArea(rect);
                                    continue;
                                }
                            }
                            else {
                                // An item that starts past the float's right edge gets the full
                                // content width back.
                                if (rect.X > FlowItemsLayouter.PictureBounds[i].X) {
                                    if (rect.X > FlowItemsLayouter.PictureBounds[i].Right) {
                                        rect.Width = layoutArea.ContentArea.Width;

                                        CreateLayoutArea(rect);
                                        continue;
                                    }
                                }

                                if (rect.X > FlowItemsLayouter.PictureBounds[i].X) {
                                    if (rect.X < FlowItemsLayouter.PictureBounds[i].Right) {
                                        rect.Width = rect.Width - (FlowItemsLayouter.PictureBounds[i].Right - rect.X);
                                        rect.X = FlowItemsLayouter.PictureBounds[i].Right;

                                        CreateLayoutArea(rect);
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }

                // Runs only when the block above did not continue. A TopAndBottom float whose
                // vertical span holds rect.Y pushes the item below it, and the height shrinks by
                // the float's height.
                if (FlowItemsLayouter.PictureBounds.Count > 0) {
                    if (rect.Y >= FlowItemsLayouter.PictureBounds[i].Y) {
                        if (rect.Y < FlowItemsLayouter.PictureBounds[i].Bottom) {
                            if (rect.Y >= FlowItemsLayouter.PictureBounds[i].Y) {
                                if (rect.Y < FlowItemsLayouter.PictureBounds[i].Bottom
                                    && FlowItemsLayouter.PictureWrappingStyles[i] == TextWrappingStyle.TopAndBottom) {
                                    rect.Y = FlowItemsLayouter.PictureBounds[i].Bottom;
                                    rect.Height = rect.Height - FlowItemsLayouter.PictureBounds[i].Height;
                                    CreateLayoutArea(rect);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    protected override void c_RE5() {
        // Called at the end of Layout and from KeepLastWordWithNext; an early return in Layout
        // means only one of the two runs per call.
        var isTracked = WidgetLayoutInfo is c_L2A && ((c_L2A)WidgetLayoutInfo).c_FQ3 > -1;
        if (isTracked && layoutResult != null) {
            layoutOwner.c_PC5(layoutResult);
        }
    }

    private void ExtendForCellPadding(IMeasurableWidget item, SizeF size, ref RectangleF rect) {
        // Only a TextRange wider than rect in a table cell gets extra room.
        if (size.Width > rect.Width && item is TextRange) {
            var range = item as TextRange;
            if (range.OwnerParagraph != null) {
                var paragraph = range.OwnerParagraph;
                if (paragraph.IsInCell && paragraph.Owner is TableCell) {
                    // The Table is taken three owners above the paragraph, and its right padding
                    // is added to rect's width.
                    var padding = ((Table)paragraph.Owner.Owner.Owner).TableFormat.Paddings.Right;
                    rect = new RectangleF(rect.X, rect.Y, rect.Width + padding, rect.Height);
                    CreateLayoutArea(rect);
                }
            }
        }
    }

    /// <summary>
    /// Cuts a run at its first tab so that each run is either text before a tab or a lone tab, with
    /// the rest inserted as a clone right after it in the paragraph. Text with a tab needs an owner
    /// paragraph.
    /// </summary>
    private void SplitAtTab(IMeasurableWidget item) {
        if (MeasurableWidget is TextRange) {
            var range = MeasurableWidget as TextRange;
            var paragraph = range.OwnerParagraph;
            var text = string.Empty;
            if (range.Text.Contains("\t")) {
                var tabIndex = range.Text.IndexOf("\t");
                text = range.Text;
                var position = paragraph.Items.IndexOf(range);
                var rest = text.Substring(tabIndex + 1);
                var copy = range.Clone() as TextRange;
                // Example: "ab\tcd" keeps "ab" here and inserts "\tcd", which is cut again when it
                // is laid out.
                if (tabIndex > 0) {
                    copy.Text = text.Substring(tabIndex);
                    range.Text = text.Substring(0, tabIndex);
                }
                else if (rest != string.Empty) {
                    // Example: "\tcd" keeps "\t" here and inserts "cd"; a lone "\t" is left
                    // unchanged and nothing is inserted.
                    copy.Text = rest;
                    range.Text = "\t";
                }
                if (tabIndex > 0 || rest != string.Empty) {
                    paragraph.Items.Insert(position + 1, copy);
                }
            }
            return;
        }
    }

    private void FillWithDots(IMeasurableWidget item, float width) {
        if (item is TextRange) {
            var range = item as TextRange;
            range.Text = "";
            // The leader takes the character format of the paragraph's c_JZX, or of the Normal
            // paragraph style, created as a built-in style when the document lacks one.
            if (range.OwnerParagraph.c_JZX == null) {
                var style = range.Document.Styles.FindByName("Normal", StyleType.ParagraphStyle) as ParagraphStyle;
                if (style == null) {
                    style = (ParagraphStyle)Style.CreateBuiltinStyle(StyleIdentifier.Normal, range.Document);
                }
                range.ApplyCharacterFormat(style.CharacterFormat);
            }
            else {
                range.ApplyCharacterFormat(range.OwnerParagraph.c_JZX.CharacterFormat);
            }
            var charSize = Renderer.MeasureString(".", range.CharacterFormat.Font, null);
            // Floor keeps the dots within the tab width. Example: width 50 and a dot 3 wide give
            // 16 dots, 48 wide.
            var count = (int)Math.Floor(width / charSize.Width);

            for (var i = 0; i < count; i++) {
                range.Text = range.Text + ".";
            }
            range.Text = range.Text;
        }
    }

    private void FillWithUnderscores(IMeasurableWidget item, float width) {
        if (item is TextRange) {
            var range = item as TextRange;
            range.Text = "";
            if (range.OwnerParagraph.c_JZX == null) {
                var style = range.Document.Styles.FindByName("Normal", StyleType.ParagraphStyle) as ParagraphStyle;
                if (style == null) {
                    style = (ParagraphStyle)Style.CreateBuiltinStyle(StyleIdentifier.Normal, range.Document);
                }
                range.ApplyCharacterFormat(style.CharacterFormat);
            }
            else {
                range.ApplyCharacterFormat(range.OwnerParagraph.c_JZX.CharacterFormat);
            }
            // Same format rule as the dot fill; only the character differs.
            var charSize = Renderer.MeasureString("_", range.CharacterFormat.Font, null);
            var count = (int)Math.Floor(width / charSize.Width);

            for (var i = 0; i < count; i++) {
                range.Text = range.Text + "_";
            }
            range.Text = range.Text;
        }
    }

    private void FillWithHyphens(IMeasurableWidget item, float width) {
        if (item is TextRange) {
            var range = item as TextRange;
            range.Text = "";

            if (range.OwnerParagraph.c_JZX == null) {
                var style = range.Document.Styles.FindByName("Normal", StyleType.ParagraphStyle) as ParagraphStyle;
                if (style == null) {
                    style = (ParagraphStyle)Style.CreateBuiltinStyle(StyleIdentifier.Normal, range.Document);
                }
                range.ApplyCharacterFormat(style.CharacterFormat);
            }
            else {
                range.ApplyCharacterFormat(range.OwnerParagraph.c_JZX.CharacterFormat);
            }
            var charSize = Renderer.MeasureString("-", range.CharacterFormat.Font, null);

            // Example: width 50 and a hyphen 4 wide give 12 hyphens, 48 wide.
            var count = (int)Math.Floor(width / charSize.Width);
            for (var i = 0; i < count; i++) {
                range.Text = range.Text + "-";
            }
            range.Text = range.Text;
        }
    }

    private void FillWithSpaces(IMeasurableWidget item, float width) {
        if (item is TextRange) {
            var range = item as TextRange;
            range.Text = "";

            // Adds spaces while the text is not wider than width, so the loop stops on the first
            // string that exceeds it. Example: spaces 4 wide and width 10 give three spaces, 12
            // wide. The run's current font is used as is.
            while (Renderer.MeasureString(range.Text, range.CharacterFormat.Font, null).Width <= width) {
                range.Text = range.Text + " ";
            }
        }
    }

    private void FindItemIndex(IMeasurableWidget item) {
        TextRange range = null;
        if (item is TextRange || item is TextWidgetPiece || item is Picture) {
            if (item is TextRange) {
                range = item as TextRange;
                if (range.OwnerParagraph == null) {
                    return;
                }
                range.OwnerParagraph.ChildNodes.IndexOf(range);
            }
            else if (item is TextWidgetPiece) {
                range = ((TextWidgetPiece)item).TextWidget as TextRange;
                if (range.OwnerParagraph == null) {
                    return;
                }
                range.OwnerParagraph.ChildNodes.IndexOf(range);
            }
            else if (item is Picture) {
                var picture = item as Picture;
                if (picture.OwnerParagraph == null) {
                    return;
                }
                picture.OwnerParagraph.ChildNodes.IndexOf(picture);
            }
        }
    }

    /// <summary>
    /// Builds layoutResult with bounds for the item, placed in the content area or, for a floating
    /// picture, at coordinates from its origin and alignment settings.
    /// </summary>
    private void CreateFormattingResult(SizeF size, ILayoutWidget item) {
        var widthLocked = false;
        // Size includes Paddings spacing on both sides (Left and Right horizontally, Top and Bottom
        // vertically). The position later subtracts the leading parts.
        double width = size.Width + WidgetLayoutInfo.Paddings.Left + WidgetLayoutInfo.Paddings.Right;
        // Example: height 20 with top and bottom paddings 2 each gives 24; the top padding is
        // subtracted from the position below.
        double height = size.Height + WidgetLayoutInfo.Paddings.Top + WidgetLayoutInfo.Paddings.Bottom;
        var left = 0d;
        var top = 0d;
        var isFloating = false;
        Picture picture = null;
        // A picture counts as floating until its wrapping style turns out to be Inline.
        if (item is Picture) {
            //是图片
            isFloating = true;
            var marginTop = 0f;
            Section section = null;
            picture = item as Picture;
            var pageWidth = 0f;
            var pageHeight = 0f;
            var clientWidth = 0f;
            var areaHeight = 0f;
            var singleColumn = true;
            //根据图片相对定位的类型，计算图片的精确左上角坐标
            if (picture.Owner != null) {
                // Walks up the owners to a Section, stopping at a Table or a node without owner;
                // page data stays 0 when no Section is found.
                Node container = picture.Owner as Node;
                while (!(container is Section)) {
                    if (container is Table || container.Owner == null) {
                        break;
                    }
                    container = container.Owner;
                }
                if (container is Section) {
                    section = container as Section;
                    // A top margin of 0 or less is replaced by 36 for positioning against the
                    // margin.
                    marginTop = section.PageSetup.Margins.Top > 0f ? section.PageSetup.Margins.Top : 36f;
                    pageHeight = section.PageSetup.PageSize.Height;

                    pageWidth = section.PageSetup.PageSize.Width;
                    clientWidth = section.PageSetup.ClientWidth;
                    areaHeight = (float)layoutArea.c_PYL;
                    if (section.Columns.Count > 1) {
                        singleColumn = false;
                    }
                }
            }
            // Only non-inline pictures get absolute coordinates; inline ones keep left and top at
            // 0 and are placed relative to the content area.
            if (picture.TextWrappingStyle != TextWrappingStyle.Inline) {
                // VerticalOrigin picks the reference for top: the page, the paragraph's content
                // area, the margin, or, for other origins, the line, minus the top padding.
                switch (picture.VerticalOrigin) {
                case VerticalOrigin.Page:
                    top = picture.VerticalPosition;
                    var verticalAlignment = picture.VerticalAlignment;
                    switch (verticalAlignment) {
                    case WordVerticalAlignment.Top:
                        top = picture.VerticalPosition;
                        break;
                    case WordVerticalAlignment.Center:
                        // Example: page height 792 and picture height 192 give top (792 - 192) / 2
                        // = 300.
                        top = ((pageHeight - picture.Height) / 2f);
                        break;
                    case WordVerticalAlignment.Bottom:
                        top = pageHeight - picture.Height;
                        break;
                    }
                    break;
                case VerticalOrigin.Paragraph:
                    var paragraphArea = layoutArea.ContentArea;
                    top = paragraphArea.Y + picture.VerticalPosition;
                    break;
                case VerticalOrigin.Margin:
                    var marginArea = layoutArea.ContentArea;
                    top = marginArea.Y + picture.VerticalPosition;
                    switch (picture.VerticalAlignment) {
                    case WordVerticalAlignment.Top:
                        // Margin alignment uses marginTop and areaHeight, taken from c_PYL, rather
                        // than ContentArea.Y.
                        top = picture.VerticalPosition + marginTop - WidgetLayoutInfo.Paddings.Top;
                        break;
                    case WordVerticalAlignment.Center:
                        top = marginTop + (areaHeight - picture.Height) / 2f - WidgetLayoutInfo.Paddings.Top;
                        break;
                    case WordVerticalAlignment.Bottom:
                        // Bottom alignment places the picture's bottom at areaHeight, less the top
                        // padding.
                        top = areaHeight - picture.Height - WidgetLayoutInfo.Paddings.Top;
                        break;
                    }
                    break;
                default:
                    var lineArea = layoutArea.ContentArea;
                    top = lineArea.Y - WidgetLayoutInfo.Paddings.Top + picture.VerticalPosition;
                    break;
                }
                switch (picture.HorizontalOrigin) {
                case HorizontalOrigin.Page:
                    left = picture.HorizontalPosition;
                    var pageAlignment = picture.HorizontalAlignment;
                    switch (pageAlignment) {
                    case WordHorizontalAlignment.Center:
                        left = (pageWidth - picture.Width) / 2f;
                        break;

                    case WordHorizontalAlignment.Left:
                        var pageArea = layoutArea.ContentArea;
                        left = pageArea.X;
                        break;
                    case WordHorizontalAlignment.Right:
                        left = pageWidth - picture.Width;
                        break;
                    case WordHorizontalAlignment.None:
                        left = picture.HorizontalPosition;
                        break;
                    }
                    break;
                case HorizontalOrigin.Column:
                    // With c_XYW the position is scaled by 16891 / 12700 before being added;
                    // without it the position is added unchanged.
                    if (picture.c_XYW) {
                        if (section != null) {
                            left = section.PageSetup.Margins.Left + (picture.HorizontalPosition) * 16891f / 12700f;
                        }
                        else {
                            var xyColumnArea = layoutArea.ContentArea;
                            left = xyColumnArea.X + (picture.HorizontalPosition) * 16891f / 12700f;
                        }
                    }
                    else {
                        if (section != null) {
                            left = section.PageSetup.Margins.Left + (picture.HorizontalPosition);
                        }
                        else {
                            var plainColumnArea = layoutArea.ContentArea;
                            left = plainColumnArea.X + (picture.HorizontalPosition);
                        }
                    }
                    // In a multi-column section the position stays as computed and the alignment
                    // is ignored; without a Section, singleColumn stays true.
                    if (!singleColumn) {
                        break;
                    }
                    var columnAlignment = picture.HorizontalAlignment;
                    switch (columnAlignment) {
                    case WordHorizontalAlignment.Center:
                        var centerColumnArea = layoutArea.ContentArea;
                        // Example: ContentArea.X 72, clientWidth 468 and picture width 100 give 72
                        // + 184 = 256.
                        left = centerColumnArea.X + (clientWidth - picture.Width) / 2f;
                        break;
                    case WordHorizontalAlignment.Left:
                        var leftColumnArea = layoutArea.ContentArea;
                        left = leftColumnArea.X;
                        break;
                    case WordHorizontalAlignment.Right:
                        var rightColumnArea = layoutArea.ContentArea;
                        left = rightColumnArea.X + clientWidth - picture.Width;
                        break;
                    case WordHorizontalAlignment.None:
                        break;
                    }
                    break;
                case HorizontalOrigin.Margin:

                    // Unlike the Column origin, with a Section the margin origin adds the content
                    // area X as well as the left margin.
                    if (picture.c_XYW) {
                        if (section != null) {
                            var xyMarginArea = layoutArea.ContentArea;
                            left = xyMarginArea.X + section.PageSetup.Margins.Left + (picture.HorizontalPosition) * 16891f / 12700f;
                        }
                        else {
                            var xyMarginFallback = layoutArea.ContentArea;
                            left = xyMarginFallback.X + (picture.HorizontalPosition) * 16891f / 12700f;
                        }
                    }
                    else {
                        if (section != null) {
                            var plainMarginArea = layoutArea.ContentArea;
                            left = plainMarginArea.X + (picture.HorizontalPosition);
                        }
                        else {
                            var plainMarginFallback = layoutArea.ContentArea;
                            left = plainMarginFallback.X + (picture.HorizontalPosition);
                        }
                    }
                    if (!singleColumn) {
                        break;
                    }
                    var marginAlignment = picture.HorizontalAlignment;
                    switch (marginAlignment) {
                    case WordHorizontalAlignment.Center:
                        var centerMarginArea = layoutArea.ContentArea;
                        left = centerMarginArea.X + (clientWidth - picture.Width) / 2f;
                        break;
                    case WordHorizontalAlignment.Left:
                        var leftMarginArea = layoutArea.ContentArea;
                        left = leftMarginArea.X;
                        break;
                    case WordHorizontalAlignment.Right:
                        var rightMarginArea = layoutArea.ContentArea;
                        left = rightMarginArea.X + clientWidth - picture.Width;
                        break;
                    case WordHorizontalAlignment.None:
                        break;
                    }
                    break;
                default:
                    var defaultArea = layoutArea.ContentArea;
                    left = defaultArea.X + (picture.HorizontalPosition);
                    break;
                }
            }
            else {
                isFloating = false;
            }
        }
        // Width clamping applies to every non-picture item and to pictures only when c_UJ2 is set.
        if (!(item is Picture) || WidgetLayoutInfo.c_UJ2) {
            // Width is clamped to the area except under tab alignment C. Pictures are clamped only
            // when WidgetLayoutInfo.c_UJ2 is set.
            if (width > layoutArea.ContentArea.Width && !widthLocked && LastTabStop.Alignment != TabStopAlignment.C) {
                // Example: width 520 in a 468-wide area becomes 468 unless the previous tab had
                // alignment C.
                var fullArea = layoutArea.ContentArea;
                width = fullArea.Width;
            }
        }
        // Height is clamped for every non-picture item and for pictures in a table cell that are
        // c_SDX or inline.
        if (!(item is Picture)
            || (((item as Picture).OwnerParagraph.IsInCell) && (((Picture)item).c_SDX || ((Picture)MeasurableWidget).TextWrappingStyle == TextWrappingStyle.Inline))) {
            if (height > layoutArea.ContentArea.Height) {
                var heightArea = layoutArea.ContentArea;
                height = heightArea.Height;
            }
        }
        layoutResult = new LaidOutWidget(item);
        // Non-floating items are placed at the content area origin, moved back by the leading
        // paddings so the padded box starts there; left and top add 0 for them.
        if (!isFloating) {
            layoutResult.Bounds = new RectangleF((float)(layoutArea.ContentArea.X - WidgetLayoutInfo.Paddings.Left + left),
                                       (float)(layoutArea.ContentArea.Y - WidgetLayoutInfo.Paddings.Top + top), (float)width, (float)height);
        }
        else {
            // Floating pictures use their absolute left and top, also moved back by the leading
            // paddings.
            layoutResult.Bounds = new RectangleF((float)(left - WidgetLayoutInfo.Paddings.Left),
                                       (float)(top - WidgetLayoutInfo.Paddings.Top), (float)width, (float)height);
        }

        // Records the alignment of the latest tab stop, which is not necessarily this item's own.
        layoutResult.TabAlignment = LastTabStop.Alignment;
    }

    private void SplitItem(ISplittableWidget item) {
        ISplittableWidget[] parts;
        // A tab run is not split; both parts are the item itself.
        if (WidgetLayoutInfo is TabStopLayoutInfo) {
            parts = new ISplittableWidget[] {item, item};
        }
        else {
            // The widget splits itself to fit the content area size; a null result leaves state B
            // with no layoutResult.
            parts = item.Split(Renderer, layoutArea.ContentArea.Size);
        }

        layoutState = LayoutState.B;
        if (parts != null) {
            var size = parts[0].Measure(Renderer);
            // A first part still too wide is clamped to the content area width.
            if (!layoutArea.c_OA5(size)) {
                size.Width = layoutArea.ContentArea.Width;
            }

            CreateFormattingResult(size, parts[0]);

            // The same rule as in SplitAtLastSpace: without c_NDY only the first part is kept with
            // state D, otherwise the rest becomes nextContent with state C.
            if (!WidgetLayoutInfo.c_NDY) {
                layoutState = LayoutState.D;
            }
            else {
                nextContent = parts[1];
                layoutState = LayoutState.C;
            }
        }
    }
}
