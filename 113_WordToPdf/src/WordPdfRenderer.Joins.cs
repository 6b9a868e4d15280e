// Written from their callers in 113's renderer: the helpers no file of it held: the drawing order of a paragraph's
// horizontal border against a side border of the same width (AddMiddleBorder), the footnote separators drawn for
// the separator characters 3 and 4, the line segment an arrowhead sits on, a radical of an equation, and the left
// of a section's background area (PageHelper).
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Word;
using Borders = ComponentPro.Word.BorderCollection;

internal partial class WordPdfRenderer
{
    /// <summary>Orders a paragraph's horizontal border and the side border of its width by colour (BorderColorComparer:
    /// the brighter first, so the darker, drawn later, shows at their join). With the paragraph's borders given,
    /// the other side, of another width, is drawn after both.</summary>
    private void AddMiddleBorder(List<Border> borders, Border horizontal, Border side, Borders paragraphBorders, bool isLeft)
    {
        int horizontalIndex = borders.IndexOf(horizontal);
        int sideIndex = borders.IndexOf(side);
        if (horizontalIndex < 0 || sideIndex < 0)
            return;
        bool sideFirst = new BorderColorComparer().Compare(side, horizontal) < 0;
        if (sideFirst != (sideIndex < horizontalIndex))
        {
            borders[horizontalIndex] = side;
            borders[sideIndex] = horizontal;
        }
        if (paragraphBorders != null)
        {
            Border other = isLeft ? paragraphBorders.Right : paragraphBorders.Left;
            if (borders.Remove(other))
                borders.Add(other);
        }
    }

    /// <summary>A footnote separator: character 3 a short line (two inches), character 4 (the continuation separator)
    /// a line across the widget, at half its height, in the range's colour.</summary>
    private void DrawImage(TextRange range, LayoutWidget widget)
    {
        RectangleF bounds = widget.Bounds;
        float length = range.Text == '\u0004'.ToString() ? bounds.Width : System.Math.Min(144f, bounds.Width > 0 ? bounds.Width : 144f);
        Color color = GetAutomaticTextColor(range.CharacterFormat);
        PdfPen pen = new PdfPen(new PdfColor(color.IsEmpty ? Color.Black : color), 0.5f);
        float y = bounds.Y + bounds.Height / 2f;
        get_PDFGraphics().DrawLine(pen, new PointF(bounds.X, y), new PointF(bounds.X + length, y));
    }

    /// <summary>The line segment an arrowhead sits on: from the line's second point to the tip for the head at its
    /// beginning (ComputeShapeRotation turns that one round), from the last point but one to the tip at its end.</summary>
    private void GetArrowheadSegment(bool isBegin, PointF tip, PointF[] linePoints, ref PointF start, ref PointF end)
    {
        end = tip;
        if (linePoints == null || linePoints.Length < 2)
        {
            start = tip;
            return;
        }
        start = isBegin ? linePoints[1] : linePoints[linePoints.Length - 2];
    }

    /// <summary>A radical: its parts as the equation layout placed them (the radicand, the index and the sign's
    /// strokes as equation lines).</summary>
    private void DrawEquationRadical(LayoutElement2 radical, CharacterFormat format)
    {
        DrawEquationFields(radical, format);
    }
}

/// <summary>Page measures the renderer asks of a section.</summary>
internal static class PageHelper
{
    /// <summary>Where a section's background area starts: its left margin.</summary>
    internal static float GetBackgroundLeft(Section section)
    {
        return section.PageSetup.Margins.Left;
    }
}

namespace ComponentPro.Word
{
    public partial class Border
    {
        /// <summary>The border's theme colour: the model keeps none for a border (empty).</summary>
        internal Color GetBorderThemeColor()
        {
            return Color.Empty;
        }
    }

    public partial class TextBox
    {
        /// <summary>The border style of a text box's line style.</summary>
        internal BorderStyle GetBorderStyle(TextBoxLineStyle lineStyle)
        {
            return ToBorderStyle(lineStyle);
        }
    }
}
