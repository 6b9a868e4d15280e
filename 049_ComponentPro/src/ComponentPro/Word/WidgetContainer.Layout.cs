// Written from its callers (the page layouter DocumentLayouter and the widget layouters, which lay a document or body out as a container of widgets): a widget container as the layouters walk it.
namespace ComponentPro.Word
{
    public abstract partial class WidgetContainer : ILayoutWidgetContainer
    {
        /// <summary>The child widget at the index, null for a child that is no widget.</summary>
        ILayoutWidget IElementList.this[int index]
        {
            get { return this.WidgetCollection[index] as ILayoutWidget; }
        }

        int IElementList.Count
        {
            get { return WidgetCollection.Count; }
        }
    }
}
