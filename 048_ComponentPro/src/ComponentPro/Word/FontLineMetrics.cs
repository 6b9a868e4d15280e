// Written from its callers (the renderer DocumentRenderer and the paragraph layouter FlowItemsLayouter): a font's vertical metrics in the
// renderer's unit.
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>
    /// The ascent (<c>Ascent</c>) and descent (<c>Descent</c>) of a font in the page unit of the graphics that measures
    /// it; their sum is the height of a single line.
    /// </summary>
    internal class FontLineMetrics
    {
        private readonly double ascent;
        private readonly double descent;

        internal FontLineMetrics(Font font, Graphics graphics)
        {
            FontFamily family = font.FontFamily;
            int em = family.GetEmHeight(font.Style);
            // The font's size in the graphics' unit; the design units scale to it over the em height.
            float size = graphics != null ? font.GetHeight(graphics) * em / family.GetLineSpacing(font.Style) : font.SizeInPoints;
            ascent = size * family.GetCellAscent(font.Style) / em;
            descent = size * family.GetCellDescent(font.Style) / em;
        }

        /// <summary>The ascent: from the top of the line to the base line.</summary>
        internal double Ascent
        {
            get { return ascent; }
        }

        /// <summary>The descent: from the base line to the bottom of the line.</summary>
        internal double Descent
        {
            get { return descent; }
        }
    }
}
