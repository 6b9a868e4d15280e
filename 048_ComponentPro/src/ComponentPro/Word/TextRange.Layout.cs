// Written from its callers (the line widget LaidOutWidget, the item layouter LeafLayouter): a text range as the text widget the page
// layouter splits and aligns.
using System.Drawing;

namespace ComponentPro.Word
{
    public partial class TextRange : ITextWidget
    {
        SizeF IMeasurableText.Measure(DocumentRenderer renderer, string text)
        {
            return renderer.MeasureTextRange(this, text);
        }

        double ITextWidget.GetAscent(DocumentRenderer renderer)
        {
            return renderer.GetTextAscent(this);
        }

        void ITextWidget.DrawText(DocumentRenderer renderer, LaidOutWidget layout, string text)
        {
            renderer.DrawText(this, layout, text);
        }
    }
}

namespace ComponentPro.Word
{
    public partial class TextRange
    {
        /// <summary>Draws what the plain layouter's font leaves out of the drawn text: the underline, at the text's width.</summary>
        private void DrawRenderShape(ParagraphLayouter layouter, DrawingContext context)
        {
            if (context._graphics == null || CharacterFormat.UnderlineStyle == UnderlineStyle.None)
                return;
            string text = context._drawText != null ? context._drawText : Text;
            if (string.IsNullOrEmpty(text))
                return;
            SizeF size = layouter.MeasureText(this, text);
            Color color = CharacterFormat.TextColor.IsEmpty ? Color.Black : CharacterFormat.TextColor;
            using (Pen pen = new Pen(color, System.Math.Max(0.5f, CharacterFormat.FontSize / 16f)))
            {
                float y = context._location.Y + size.Height * 0.9f;
                context._graphics.DrawLine(pen, context._location.X, y, context._location.X + size.Width, y);
            }
        }
    }
}
