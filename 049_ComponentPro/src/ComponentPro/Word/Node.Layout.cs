// Written from its callers (the model's widgets, which override CreateLayoutInfo and implement ILayoutWidget, and the layouters): a node's layout information and its widget contract.
namespace ComponentPro.Word
{
    public abstract partial class Node : ILayoutWidget
    {
        /// <summary>The widget's layout information for the page layouter, made by CreateLayoutInfo.</summary>
        internal global::BoxLayoutInfo c_T41;

        /// <summary>The element's layout information for the layout document.</summary>
        internal LayoutInfo layoutInfo;

        /// <summary>A paragraph item's layout information for the paragraph layouter.</summary>
        internal Layout.ParagraphItemLayoutInfo _layoutInfo;

        /// <summary>Makes the node's layout information; a node of no kind of its own has none.</summary>
        protected virtual void CreateLayoutInfo()
        {
        }

        IWidgetLayoutInfo ILayoutWidget.WidgetLayoutInfo
        {
            get
            {
                if (c_T41 == null) CreateLayoutInfo();
                return c_T41;
            }
        }

        /// <summary>A node that draws nothing of its own (a bookmark, a break) leaves the drawing to its children.</summary>
        void ILayoutWidget.Draw(DocumentRenderer renderer, LaidOutWidget layout)
        {
        }
    }
}
