// Written from 113's renderer: what it asks of the Word unit's nodes as layout elements (the stand-in layout
// model in LayoutModel.cs): a node's layout information, a text range as a text that measures its pieces, and the
// layout and drawing state the renderer keeps on paragraphs and text boxes, and how a floating item wraps.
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

    public abstract partial class ParagraphItem
    {
        /// <summary>How the text wraps around the item: inline for an item of the text; a floating picture's,
        /// text box's, shape's or chart's own wrapping.</summary>
        internal virtual TextWrappingStyle GetTextWrappingStyle()
        {
            return TextWrappingStyle.Inline;
        }
    }

    public partial class Picture
    {
        internal override TextWrappingStyle GetTextWrappingStyle()
        {
            return TextWrappingStyle;
        }
    }

    public partial class Paragraph
    {
        /// <summary>Set once the renderer has drawn the whole of a paragraph split by a page or column break.</summary>
        internal bool SplitWidgetContainerDrawn;
    }

    public partial class TextBox
    {
        internal override TextWrappingStyle GetTextWrappingStyle()
        {
            return TextBoxFormat.TextWrappingStyle;
        }

        /// <summary>Where the layout placed the text box's text (empty while the stand-in layout places no text boxes).</summary>
        internal RectangleF TextLayoutingBounds;
    }

    public partial class TextRange : StringWidget
    {
        [System.ThreadStatic]
        private static ParagraphLayouter measuringLayouter;

        /// <summary>The size of a piece of the range's text in its font (the renderer asks it character by character:
        /// one measuring layouter serves each thread).</summary>
        SizeF StringWidget.MeasureText(string text)
        {
            if (measuringLayouter == null)
                measuringLayouter = new ParagraphLayouter();
            return measuringLayouter.MeasureText(this, text);
        }
    }
}
