// Written from 113's renderer: what it asks of the Word unit's nodes as layout elements (the stand-in layout
// model in LayoutModel.cs): a node's layout information, and a text range as a text that measures its pieces.
using System.Drawing;
using ComponentPro.Word.Layout;

namespace ComponentPro.Word
{
    public abstract partial class Node : LayoutElement
    {
        /// <summary>The node's layout information for 113's renderer (a paragraph's, a cell's, a tab's ...).</summary>
        internal WidgetLayoutInfo m_layoutInfo;

        WidgetLayoutInfo LayoutElement.LayoutInfo
        {
            get { return m_layoutInfo ?? (m_layoutInfo = new WidgetLayoutInfo()); }
        }
    }

    public partial class TextRange : StringWidget
    {
        /// <summary>The size of a piece of the range's text in its font.</summary>
        SizeF StringWidget.c_b2d7632(string text)
        {
            using (ParagraphLayouter layouter = new ParagraphLayouter())
                return layouter.MeasureText(this, text);
        }
    }
}
