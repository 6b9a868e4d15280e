// Written from the renderer's dispatch (Draw(LayoutElement, LayoutWidget) in WordPdfRenderer.cs), which hands a
// page layout item to an overload of its own that no file holds: the item draws nothing itself, as the floating
// widget's overload, and its children are drawn by the caller's pass over the widget's children.
internal partial class WordPdfRenderer : RendererBase
{
    internal void Draw(PageLayoutItem item, LayoutWidget widget)
    {
        Render(widget);
    }
}
