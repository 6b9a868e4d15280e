/*
 * Lays out one line of flow items and finishes it. LayoutComponent places each child in the free
 * area, first adding list, split-continuation and wrapped-break indents. The c_KF5, c_PF5 and
 * c_RF5 handlers set layoutState as children finish or reach the page end. c_RF5 sets
 * PageEndLaidOut, which c_KF5 reads afterwards. c_WF5 aligns the completed line, and c_RE5 takes
 * list numbers from the shared ListCounters. c_RE5 marks each line with c_MD5 so it is numbered
 * only once, and it reports heading-styled lines to the owning ParagraphFlowLayouter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
namespace ComponentPro.Word
{
    internal class LineLayouter:FlowItemsLayouter
    {
        public LineLayouter(ILayoutWidgetContainer widget, IWidgetLayoutReceiver layouter)
            : base(widget, layouter)
        {
            // Spacing handling from FlowItemsLayouter is turned off for every line this layouter
            // builds.
            ignoreSpacing = true;
        }
        protected override void LayoutComponent(ElementLayouter childWidget)
        {
            // RectangleF is a struct, so the offsets below change only this local copy, not the
            // layout area's free area.
            RectangleF bounds = layoutArea.FreeArea;
            LineLayoutInfo lineInfo = WidgetLayoutInfo as LineLayoutInfo;
            bool Splitted = false;
            if (lineInfo != null)
            {
                // A line counts as split when it carries a non-zero PendingOffset. Without line
                // info it is never treated as split.
                Splitted = lineInfo.PendingOffset != 0;
            }
            // A non-list split continuation that is not a sub-widget is shifted by PendingOffset, and its
            // width is reduced to match.
            if (layoutResult.Children.Count == 0 && Splitted && !(childWidget.Widget is SplitContainerRest) && lineInfo.c_ZAY < 0)
            {
                bounds.X += lineInfo.PendingOffset;
                bounds.Width -= lineInfo.PendingOffset;
            }
            // Indents only the first child of a line whose c_ZAY is below zero. For example,
            // FreeArea X 72, width 400 and c_ZJ2 20 give X 92 and width 380.
            if (layoutResult.Children.Count == 0 && lineInfo.c_ZAY<0)
            {
                bounds.X += lineInfo.c_ZJ2;
                bounds.Width -= lineInfo.c_ZJ2;
            }
            // When c_ZAY is 0 or above, only X moves by c_ZJ2 and the width is kept. When c_ZAY is
            // -1, only the block above applies.
            if (layoutResult.Children.Count == 0 && lineInfo.c_ZAY != -1)
            {
                // A continuation of a paragraph is shifted only when that paragraph has a current
                // list level. Any other widget is always shifted.
                if (layoutResult.Widget is SplitContainerRest)
                {
                    if ((layoutResult.Widget as SplitContainerRest).Container is Paragraph)
                    {
                        Paragraph para = (layoutResult.Widget as SplitContainerRest).Container as Paragraph;
                        if (para.ListFormat != null && para.ListFormat.CurrentListLevel != null)
                            bounds.X += lineInfo.c_ZJ2;
                    }
                }
                else
                    bounds.X += lineInfo.c_ZJ2;
            }
            // If a sub-widget starts right after a text-wrapping break, it is indented by PendingOffset.
            // The node is found by counting back from the paragraph end by the number of children
            // the sub-widget holds.
            if (layoutResult.Children.Count == 0 && childWidget.Widget is SplitContainerRest && (childWidget.Widget as SplitContainerRest).Container is Paragraph)
            {
                Paragraph para = (childWidget.Widget as SplitContainerRest).Container as Paragraph;
                // For example, 6 child nodes and a continuation holding 2 give index 3, the node
                // just before the two held ones. When the continuation holds every node, nothing
                // precedes it and the check is skipped.
                int cn = para.ChildNodes.Count;
                if (cn != (childWidget.Widget as SplitContainerRest).Count)
                {
                    // The node kind is matched by the text of its NodeType value. The cast to
                    // Break below relies on this match.
                    if (para.ChildNodes[cn-1-(childWidget.Widget as SplitContainerRest).Count].NodeType.ToString() == "Break")
                    {
                        Node nd = para.ChildNodes[cn-1-(childWidget.Widget as SplitContainerRest).Count];
                        Break b = nd as Break;
                        if (b.BreakType == BreakType.TextWrapping)
                        {
                            bounds.X += lineInfo.PendingOffset;
                            bounds.Width -= lineInfo.PendingOffset;
                        }

                    }
                }

            }
            // The child is laid out in the adjusted bounds, and its result becomes the current
            // item.
            CurrentItem = childWidget.Layout(bounds);
            // Tab-stop state is cleared after every child, so a tab position from one child is not
            // carried into the next.
            LeafLayouter.LastTabStop = new TabStopLayoutInfo.LayoutTabStop();
            LeafLayouter.TabWidth = 0;
        }
        protected override ElementLayouter c_FF5()
        {
            // With no owner container there is nothing to build a follow-on layouter for, so null
            // is returned.
            if (OwnerContainer == null)
            {
                return null;
            }
            // Follow-on content is handled by a plain FlowItemsLayouter over the same container
            // and owner.
            return new FlowItemsLayouter(OwnerContainer, layoutOwner);
        }
        /// <summary>
        /// The state becomes C only when PageEndLaidOut is set and the line is not symmetric. Only in that
        /// case is nextContent taken from the child.
        /// </summary>
        protected override void c_KF5(ElementLayouter childWidget)
        {
            // The child's taller-than-area flag is copied before the state is chosen, whichever
            // branch runs.
            tallerThanArea = childWidget.IsTallerThanArea;
            if (PageEndLaidOut)
            {
                LineLayoutInfo lineInfo = this.WidgetLayoutInfo as LineLayoutInfo;
                // Without LineLayoutInfo the line counts as not symmetric.
                bool symmetric = lineInfo != null ? lineInfo.c_JK2 : false;
                if (!symmetric)
                {
                    nextContent = childWidget.NextContent;
                    layoutState = LayoutState.C;
                }
                else
                    layoutState = LayoutState.B;
            }
            else
                layoutState = LayoutState.B;
        }
        protected override void c_PF5(ElementLayouter childWidget)
        {
            // The child's result is committed before the state changes. The child then counts as
            // done, with state D.
            CommitCurrentItem(childWidget);
            layoutState = LayoutState.D;
            LineLayoutInfo lineInfo = childWidget.WidgetLayoutInfo as LineLayoutInfo;
            // A right-to-left child also calls c_NA5 on the layout area with no argument and moves
            // the state to E instead of D.
            bool isRTL = lineInfo != null ? lineInfo.RightToLeft : false;
            if (isRTL)
            {
                layoutArea.c_NA5();
                layoutState = LayoutState.E;
            }
        }
        protected override void c_RF5(ElementLayouter childWidget)
        {
            // The child's result is kept, and layout resumes from the child's NextContent. The
            // flag set next makes c_KF5 choose state C on a later call.
            CommitCurrentItem(childWidget);
            this.layoutElement = childWidget.NextContent;
            PageEndLaidOut = true;
        }
        /// <summary>
        /// Advances the client area to the line bottom, less Top, so that this spacing is not
        /// counted into the next line's start.
        /// </summary>
        protected override void c_GA5()
        {
            RectangleF lineBounds = this.CurrentItem.Bounds;
            // For example, a line at Y 100, height 30 and top margin 6 gives bottom 124 rather
            // than 130.
            lineBounds.Height -= (float)this.CurrentItem.Widget.WidgetLayoutInfo.Margins.Top;
            layoutArea.c_NA5((double)lineBounds.Bottom);
        }
        /// <summary>
        /// Aligns a finished line inside the client area. Free space is the client right edge minus
        /// the rightmost item's right edge minus Right, and it is clamped at 0. For example, a
        /// right edge of 500, items ending at 420 and Right of 10 give 70; centring then shifts the
        /// line by 35.
        /// </summary>
        protected override void c_WF5()
        {
            // Baselines are aligned first, so the item bounds used for free space are final.
            this.CurrentItem.AlignBaselines(this.Renderer);
            bool isJustified = false;
            LineLayoutInfo lineInfo = this.CurrentItem.Widget.WidgetLayoutInfo as LineLayoutInfo;

            // When the line info is missing, the alignment falls back to the enum value 0.
            LineAlignment alignment = (LineAlignment)(lineInfo != null ? (int)lineInfo.Alignment : 0);
            double lineSpace = 0;
            float maxRight = 0;
            // With several children, each qualifying child overwrites maxRight, so the last inline
            // table, inline picture, text or OLE item in order sets it, not the largest edge. If
            // none qualifies, maxRight stays 0.
            if (this.CurrentItem.Children.Count > 1)
            {
                for (int i = 0; i < this.CurrentItem.Children.Count; i++)
                {
                    if (this.CurrentItem.Children[i].Widget is Table && (this.CurrentItem.Children[i].Widget as Table).IsTextBoxTable && ((this.CurrentItem.Children[i].Widget as Table).SourceTextBoxFormat.TextWrappingStyle == TextWrappingStyle.Inline))
                    {
                        RectangleF tableBounds = this.CurrentItem.Children[i].Bounds;
                        maxRight = tableBounds.Right;
                    }
                    if (this.CurrentItem.Children[i].Widget is Picture && ((this.CurrentItem.Children[i].Widget as Picture).TextWrappingStyle == TextWrappingStyle.Inline))
                    {
                        RectangleF pictureBounds = this.CurrentItem.Children[i].Bounds;
                        maxRight = pictureBounds.Right;
                    }
                    if (this.CurrentItem.Children[i].Widget is TextRange || this.CurrentItem.Children[i].Widget is TextWidgetPiece || this.CurrentItem.Children[i].Widget is OleObject)
                    {
                        RectangleF itemBounds = this.CurrentItem.Children[i].Bounds;
                        // A negative width puts X at the far edge of the rectangle, so Left is the
                        // larger x and is used as the right edge.
                        if (itemBounds.Width < 0)
                        {
                            RectangleF leftBounds = this.CurrentItem.Children[i].Bounds;
                            maxRight = leftBounds.Left;
                        }
                        else
                        {
                            RectangleF rightBounds = this.CurrentItem.Children[i].Bounds;
                            maxRight = rightBounds.Right;
                        }
                    }
                }
                RectangleF clientArea = layoutArea.FreeArea;
                lineSpace = clientArea.Right - maxRight - lineInfo.Margins.Right;
            }
            else
            {
                RectangleF clientArea = layoutArea.FreeArea;
                // With one child or none, the line's own right edge measures the free space.
                lineSpace = clientArea.Right - CurrentItem.Bounds.Right - lineInfo.Margins.Right;
            }
            // Overfull lines get no negative shift. Their free space is clamped at 0.
            if (lineSpace < 0)
            {
                lineSpace = 0;
            }
            // isJustified is set only for a paragraph line, or a paragraph's continuation, that
            // has children, Text other than "Splitted" and alignment D. A true value skips the
            // switch below, so such a line keeps its position. E lines and the remaining D lines
            // reach Justify.
            if (this.CurrentItem.Widget is Paragraph && CurrentItem.Text != "Splitted" && this.CurrentItem.Children.Count > 0 || this.CurrentItem.Widget is SplitContainerRest && (this.CurrentItem.Widget as SplitContainerRest).Container is Paragraph && CurrentItem.Text != "Splitted" && this.CurrentItem.Children.Count > 0)
            {
                if (this.CurrentItem.Children.Count > 0)
                {
                    if (alignment == LineAlignment.D)
                    {
                        isJustified = true;
                    }
                }
            }
            // Table-of-contents lines, as IsTocEntry detects them, are never shifted, centred or
            // justified.
            if (!(this.CurrentItem.Widget is Paragraph && IsTocEntry(this.CurrentItem.Widget as Paragraph)))
            {
                if (!isJustified)
                {
                    switch (alignment)
                    {
                        case LineAlignment.B:
                            // Centring splits the free space evenly. For example, 70 becomes an
                            // offset of 35.
                            lineSpace /= 2;
                            this.CurrentItem.Offset(lineSpace, 0);
                            break;
                        case LineAlignment.C:
                            // AlignRight receives the whole free space.
                            this.CurrentItem.AlignRight(this.Renderer, lineSpace);
                            break;
                        case LineAlignment.D:
                        case LineAlignment.E:
                            this.CurrentItem.Justify(this.Renderer, lineSpace);
                            for (int i = 0; i < this.CurrentItem.Children.Count; i++)
                            {
                                // Each child records the alignment after Justify has run.
                                this.CurrentItem.Children[i].LineAlignment = alignment;
                                this.CurrentItem.Children[i].Bounds = new RectangleF(this.CurrentItem.Children[i].Bounds.X, this.CurrentItem.Children[i].Bounds.Y, this.CurrentItem.Children[i].Bounds.Width, this.CurrentItem.Children[i].Bounds.Height);
                                if (i < this.CurrentItem.Children.Count - 1)
                                    this.CurrentItem.Children[i + 1].Bounds = new RectangleF(this.CurrentItem.Children[i + 1].Bounds.Location.X, this.CurrentItem.Children[i + 1].Bounds.Location.Y, this.CurrentItem.Children[i + 1].Bounds.Width, this.CurrentItem.Children[i + 1].Bounds.Height);

                            }
                            break;
                    }
                }
            }
        }
        internal bool IsTocEntry(Paragraph paragraph)
        {
            // A null paragraph, or one with no first child, is not a TOC entry.
            if (paragraph != null)
            {
                if (paragraph.ChildNodes.FirstItem != null)
                {
                    if ((paragraph.ChildNodes.FirstItem) is TableOfContent)
                    {
                        return true;
                    }
                    else if ((paragraph.ChildNodes.FirstItem) is WordField && (paragraph.ChildNodes.FirstItem as WordField).FieldType == FieldType.FieldHyperlink)
                    {
                        // A hyperlink field counts when its bookmark name starts with "_Toc". Two
                        // Hyperlink wrappers are built, one for the null check and one for the
                        // prefix test.
                        if (new Hyperlink((paragraph.ChildNodes.FirstItem as WordField)).BookmarkName != null && new Hyperlink((paragraph.ChildNodes.FirstItem as WordField)).BookmarkName.StartsWith("_Toc"))
                            return true;
                    }
                }
            }
            return false;

        }

        protected override void c_RE5()
        {
            LineLayoutInfo lineInfo = this.WidgetLayoutInfo as LineLayoutInfo;
            Paragraph para = null;
            // The paragraph comes either from the line's widget or from the container of a split
            // continuation. Any other widget leaves para null.
            if (CurrentItem.Widget is Paragraph)
            {
                para = CurrentItem.Widget as Paragraph;

            }
            else if (CurrentItem.Widget is SplitContainerRest)
            {
                SplitContainerRest sub = CurrentItem.Widget as SplitContainerRest;
                if (sub.Container is Paragraph)
                {
                    para = sub.Container as Paragraph;
                
                }
            }

            // A line counts as a list line when c_ZAY is -1 or above, which requires line info.
            bool isListParagraph = lineInfo != null ? lineInfo.c_ZAY > -1 : false;

            // No numbering is taken when the state is LayoutState.B.
            isListParagraph &= (State != LayoutState.B);
            // c_MD5 marks that this line already has its number, so a repeated call does not
            // advance the counter twice.
            if (isListParagraph && (!lineInfo.c_MD5))
            {
                if (para != null)
                {
                    // A restart resets every counted level. A level-0 paragraph resets only the
                    // deeper levels that allow restarting by a higher level. The reset happens
                    // before the next value is taken.
                    if (para.ListFormat.RestartNumbering)
                        this.ResetListLevels(para.ListFormat, true);
                    else if (para.ListFormat.ListLevelNumber == 0)
                        this.ResetListLevels(para.ListFormat, false);
                    ParagraphStyle currStyle = para.Document.Styles.FindByName(para.StyleName) as ParagraphStyle;
                    // When the paragraph has no list level of its own, the list format of its
                    // style is used. A paragraph that opens with a Break takes no number from the
                    // style, and c_MD5 stays false.
                    if (para.ListFormat.CurrentListLevel == null && currStyle.ListFormat != null && currStyle.ListFormat.CurrentListLevel != null)
                    {
                            if (para != null && para.ChildNodes.Count > 0 && para.ChildNodes[0] is Break)
                            {
                                lineInfo.c_MD5 = false;
                            }
                            else
                            {
                                lineInfo.ListValue = this.GetNextListValue(currStyle.ListFormat);
                                lineInfo.c_MD5 = true;
                            }
                    }
                    else
                    {
                        lineInfo.ListValue = this.GetNextListValue(para.ListFormat);
                        lineInfo.c_MD5 = true;
                    }
                }
            }
            // The owner is cast to ParagraphFlowLayouter, and only a recording owner gets heading
            // checks.
            if ((this.layoutOwner as ParagraphFlowLayouter).RecordsPages)
            {
                this.AddHeadingForStyle(para);
            }
        }
        private void AddHeadingForStyle(Paragraph paragraph)
        {
            if ((this.layoutOwner as ParagraphFlowLayouter).c_RK3.Count > 0)
            {
                string styleName;
                if (paragraph.StyleName != null)
                {
                    // Names are compared in lower case with spaces removed, so "Heading 1" matches
                    // "heading1". A missing style name is compared as "normal".
                    styleName = paragraph.StyleName.ToLower().Replace(" ", "");
                }
                else
                {
                    styleName = "normal";
                }
                string headingStyle;
                foreach (KeyValuePair<int, string> entry in (this.layoutOwner as ParagraphFlowLayouter).c_RK3)
                {
                    headingStyle
                        = entry.Value.ToLower().Replace(" ", "");
                    // The line is passed to c_PC5 once for each matching entry, and only when its
                    // laid-out width is positive.
                    if (headingStyle == styleName)
                    {
                        if (this.layoutResult.Bounds.Width > 0)
                        {
                            this.layoutOwner.c_PC5(this.layoutResult);
                        }
                    }
                }
            }
        }
        private void ResetListLevels(ListFormat listFormat, bool restartAll)
        {
            if (this.ListCounters.Count == 0)
            {
                return;
            }
            c_MZA listOverride;
            listOverride = null;
            // Counters are keyed by the override name when an override with levels exists,
            // otherwise by CustomStyleName. GetNextListValue uses the same keys.
            if (listFormat.c_U9X != null && listFormat.c_U9X.Length > 0)
            {
                listOverride = listFormat.Document.ListOverrides.FindOverrideStyle(listFormat.c_U9X);
            }
            HybridDictionary levelValues = null;
            if (listOverride == null || listOverride.OverrideLevels.Count == 0)
            {
                levelValues = this.ListCounters[listFormat.CustomStyleName] as HybridDictionary;
            }
            else
            {
                levelValues = this.ListCounters[listFormat.c_U9X] as HybridDictionary;
            }
            // A list with no counters yet has nothing to reset.
            if (levelValues == null)
            {
                return;
            }
            // The keys are copied into an array before any value is written, because changing the
            // dictionary would invalidate an enumerator over its keys.
            ICollection keys = levelValues.Keys;
            System.Collections.IEnumerator enumerator = keys.GetEnumerator();
            int keyCount = keys.Count;
            int[] levels = new int[keyCount];
            int index = 0;
            while (enumerator.MoveNext())
            {
                levels[index] = (int)enumerator.Current;
                index++;
            }
            for (int i = 0; i < keyCount; i++)
            {
                // With restartAll every level is reset. Otherwise level 0 and levels marked
                // NoRestartByHigher keep their counters.
                if (restartAll ||
                    (levels[i] != 0 &&
                     (!listFormat.CurrentListStyle.Levels[levels[i]].NoRestartByHigher)))
                {
                    // The counter is reset to StartAt, read from the list style's levels even when
                    // an override supplied the key. The next GetNextListValue call then returns
                    // StartAt - 1.
                    levelValues[levels[i]] = listFormat.CurrentListStyle.Levels[levels[i]].StartAt;
                }
            }
        }
        private int GetNextListValue(ListFormat listFormat)
        {
            c_MZA listOverride;
            listOverride = null;
            if (listFormat.c_U9X != null && listFormat.c_U9X.Length > 0)
            {
                listOverride = listFormat.Document.ListOverrides.FindOverrideStyle(listFormat.c_U9X);
            }
            HybridDictionary levelValues = null;
            if (listOverride == null|| listOverride.OverrideLevels.Count==0)
            {
                levelValues = this.ListCounters[listFormat.CustomStyleName] as HybridDictionary;
            }
            else
            {
                levelValues = this.ListCounters[listFormat.c_U9X] as HybridDictionary;
            }
            HybridDictionary newValues = null;
            ListLevel level;
            // A list with no counter table gets one, keyed as in ResetListLevels. Its first level
            // is read from the list style, or from the override's level when an override with
            // levels exists.
            if (levelValues == null)
            {
                newValues = new HybridDictionary();
                if (listOverride == null || listOverride.OverrideLevels.Count == 0)
                {
                    this.ListCounters.Add(listFormat.CustomStyleName, newValues);
                    level = listFormat.CurrentListStyle.Levels[listFormat.ListLevelNumber];
                }
                else
                {
                    this.ListCounters.Add(listFormat.c_U9X, newValues);
                    level = listOverride.OverrideLevels[listFormat.ListLevelNumber].OverridedFormat;
                }
                // The stored counter runs two ahead of the value returned. With StartAt 1, the
                // first call stores 2 and returns 0, and the next reads 2, stores 3 and returns 1.
                // This matches the reset path, which stores StartAt.
                newValues.Add(listFormat.ListLevelNumber, level.StartAt + 1);
                int firstValue = level.StartAt - 1;
                return firstValue;
            }
            // A level that already has a counter advances it by one and returns the old value less
            // one.
            if (levelValues[listFormat.ListLevelNumber] != null)
            {
                int currentValue
                    = (int)levelValues[listFormat.ListLevelNumber];
                levelValues[listFormat.ListLevelNumber] = currentValue + 1;
                return currentValue - 1;
            }
            ListLevel startLevel;
            if (listOverride == null || listOverride.OverrideLevels.Count == 0)
            {
                startLevel = listFormat.CurrentListStyle.Levels[listFormat.ListLevelNumber];
            }
            else
            {
                startLevel = listOverride.OverrideLevels[listFormat.ListLevelNumber].OverridedFormat;
            }
            // A level seen for the first time in an existing table starts the same way as a new
            // table.
            levelValues.Add(listFormat.ListLevelNumber, startLevel.StartAt + 1);
            int startValue = startLevel.StartAt - 1;
            return startValue;
        }
    }
}
