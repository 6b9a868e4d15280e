// Written from its callers (048's Picture's layout information): a cell's members under the names they use.
namespace ComponentPro.Word
{
    public partial class TableCell
    {
        /// <summary>Whether the cell's layout gives its lines line numbers.</summary>
        internal bool HasLineNumberingSpan
        {
            get { return layoutInfo != null && layoutInfo.lineNumberingSpan; }
        }
    }
}
