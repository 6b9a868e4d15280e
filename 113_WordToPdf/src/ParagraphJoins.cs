// Written from 113's renderer: the paragraph tests it asks of the Word model and no part of 048/049 holds (the
// end mark of a section, the after spacing kept in a laid-out paragraph, whether two paragraphs share one border
// box, whether a paragraph's first item floats), and whether a paragraph item floats apart from the text line.
using ComponentPro.Word.Layout;

namespace ComponentPro.Word
{
    public partial class Paragraph
    {
        /// <summary>Whether the paragraph is the end mark of its section (as the layout marked it).</summary>
        internal bool SectionEndMark
        {
            get
            {
                ParagraphLayoutInfo info = m_layoutInfo as ParagraphLayoutInfo;
                return info != null && info.IsSectionEndMark;
            }
        }

        /// <summary>Whether the widget holds the whole paragraph with its after spacing at its bottom.</summary>
        internal bool HasAfterSpacing(LayoutWidget widget)
        {
            float after = ParagraphFormat.AfterSpacing;
            return widget != null && widget.Widget == (LayoutElement)this && after > 0f && widget.Bounds.Height >= after;
        }

        /// <summary>Whether the paragraph and a neighbour are drawn in one border box: the neighbour has the same
        /// borders (style, width, colour, space of each side) and the same indents. <paramref name="left"/> is
        /// where this paragraph's border box starts; the neighbour's starts there when its indents are the same.</summary>
        internal bool SharesBorderBox(Paragraph other, float left)
        {
            if (other == null)
                return false;
            ParagraphFormat format = ParagraphFormat;
            ParagraphFormat otherFormat = other.ParagraphFormat;
            float start = left - format.LeftIndent - (format.FirstLineIndent < 0f ? format.FirstLineIndent : 0f);
            float otherLeft = start + otherFormat.LeftIndent + (otherFormat.FirstLineIndent < 0f ? otherFormat.FirstLineIndent : 0f);
            if (otherLeft != left || otherFormat.RightIndent != format.RightIndent)
                return false;
            BorderCollection borders = format.Borders;
            BorderCollection otherBorders = otherFormat.Borders;
            return SameBorder(borders.Left, otherBorders.Left) && SameBorder(borders.Right, otherBorders.Right)
                && SameBorder(borders.Top, otherBorders.Top) && SameBorder(borders.Bottom, otherBorders.Bottom)
                && SameBorder(borders.Horizontal, otherBorders.Horizontal);
        }

        private static bool SameBorder(Border first, Border second)
        {
            return first.BorderLineStyle == second.BorderLineStyle && first.LineWidth == second.LineWidth
                && first.Color == second.Color && first.Space == second.Space && first.Shadow == second.Shadow;
        }

        /// <summary>Whether the paragraph's first item floats: the layout puts it first among its line's widgets,
        /// though it takes no place in the line, so the line's text starts at the second.</summary>
        internal bool StartsWithFloatingItem()
        {
            return ChildEntities.Count > 1 && ChildEntities[0].IsFloating(false);
        }
    }

    public abstract partial class ParagraphItem
    {
        /// <summary>Whether the item floats apart from the text line. With <paramref name="wrappedOnly"/>, only an
        /// item the text wraps around counts (not one in front of or behind the text).</summary>
        internal bool IsFloating(bool wrappedOnly)
        {
            TextWrappingStyle wrapping = GetTextWrappingStyle();
            if (wrapping == TextWrappingStyle.Inline)
                return false;
            return !wrappedOnly || (wrapping != TextWrappingStyle.InFrontOfText && wrapping != TextWrappingStyle.Behind);
        }
    }
}
