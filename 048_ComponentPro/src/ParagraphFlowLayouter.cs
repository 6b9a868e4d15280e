/*
 * Lays out a widget container across the areas a page layouter hands out, and passes leaf layout
 * notifications on to subscribers. Layout keeps asking IPageLayouter for the next area and builds
 * an ElementLayouter for the current content. It either adds the result as a root at once or
 * queues it while the area is a continuation. When the layouter stops with content left,
 * AcceptSplit decides whether to go on with the rest or to restart from the first queued
 * container. DocumentLayouter state is reached through the LeafLayoutAfter subscriber.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using ComponentPro.Word;

internal class ParagraphFlowLayouter : IWidgetLayoutReceiver
{
    #region Variables
    private DocumentRenderer context;
    private RectangleF currentBounds;
    private HybridDictionary cache;

    #endregion
    #region Properties
    public DocumentRenderer Renderer { get { return context; } }

    internal RectangleF CurrentBounds { get { return currentBounds; } }

    /// <summary>
    /// Created on first read, so it is never null.
    /// </summary>
    internal HybridDictionary ListCounters
    {
        get
        {
            if (cache == null)
                cache = new HybridDictionary();
            return cache;
        }
    }
    #endregion
    #region Events
    public delegate void LeafLayoutHandler(object sender, LaidOutWidget widget);

    public event LeafLayoutHandler LeafLayoutAfter;
    /// <summary>
    /// This and RecordsPages require a subscriber whose target is a DocumentLayouter; otherwise they throw.
    /// </summary>
    internal Dictionary<int, string> c_RK3 { get { return (LeafLayoutAfter.Target as DocumentLayouter).c_RK3; } }
    internal bool RecordsPages { get { return (LeafLayoutAfter.Target as DocumentLayouter).RecordsPages; } }
    #endregion
    #region Public Static Methods
    /// <summary>
    /// Calls c_GC5 on TextMeasureCache.c_XBG, and clears DocumentRenderer.SharedListCounters when
    /// it exists.
    /// </summary>
    public static void ClearCaches()
    {
        TextMeasureCache.c_XBG.c_GC5();
        if (ComponentPro.Word.DocumentRenderer.SharedListCounters != null) ComponentPro.Word.DocumentRenderer.SharedListCounters.Clear();
    }
    #endregion

    #region Public Methods
    public void Layout(ILayoutWidgetContainer paragraph, IPageLayouter pageLayouter, DocumentRenderer context)
    {
        RectangleF area;
        bool continued = false;
        ILayoutWidgetContainer current = paragraph;
        List<ILayoutWidgetContainer> paragraphs = new List<ILayoutWidgetContainer>();
        List<LaidOutWidget> paragraphsLO = new List<LaidOutWidget>();
        this.context = context;
        // GetNextArea sets continued by reference; an empty area ends layout.
        while (pageLayouter.GetNextArea(out area, ref continued))
        {
            if (area.Equals(RectangleF.Empty))
            {
                return;
            }
            this.currentBounds = area;
            ElementLayouter widgetLayouter = ElementLayouter.CreateLayouter(current, this);
            var layouted = widgetLayouter.Layout(area);

            // A new area that is not a continuation drops any queued results and adds this result
            // as a root right away.
            if (!continued)
            {
                paragraphs.Clear();
                paragraphsLO.Clear();
                pageLayouter.AddRoot(layouted);
            }
            else
            {
                paragraphs.Insert(paragraphs.Count, current);
                paragraphsLO.Insert(paragraphsLO.Count, layouted);
            }

            // Goes on only when the layouter stopped in state C with content left, or in state B
            // with a rest whose first item is a Section. The second case also sets ForcePageBreak
            // on the subscribed DocumentLayouter.
            if (widgetLayouter.c_MC5() ||
                (widgetLayouter.State == LayoutState.B && widgetLayouter.NextContent != null && ((SplitContainerRest)widgetLayouter.NextContent)[0] is Section))
            {
                if (widgetLayouter.State == LayoutState.B && widgetLayouter.NextContent != null)
                {
                    (LeafLayoutAfter.Target as DocumentLayouter).ForcePageBreak = true;
                }
                var next = widgetLayouter.NextContent as SplitContainerRest;
                var nextContinued = continued;
                var accepted = pageLayouter.AcceptSplit(next, widgetLayouter.State, layouted, ref nextContinued);
                if (accepted)
                {
                    // When both this area and the next are continuations, the queued results are
                    // added as roots in order and the queue is emptied.
                    if (nextContinued == true && continued != false)
                    {
                        for (int i = paragraphsLO.Count, j = 0; j < i; ++j)
                        {
                            pageLayouter.AddRoot(paragraphsLO[0]);
                            paragraphs.RemoveAt(0);
                            paragraphsLO.RemoveAt(0);
                        }
                    }
                    else if (continued)
                        pageLayouter.RecordHeights(layouted);
                    current = next;
                }
                else
                {
                    // On rejection, layout restarts from the first queued container.
                    pageLayouter.RecordHeights(layouted);
                    current = paragraphs[0];
                }
            }
            else break;
        }
    }

    /// <summary>
    /// Raises LeafLayoutAfter with this object as sender, only when there is a subscriber.
    /// </summary>
    void IWidgetLayoutReceiver.c_PC5(LaidOutWidget widget)
    {
        if (LeafLayoutAfter != null)
            LeafLayoutAfter(this, widget);
    }
    #endregion
}
