// Written from its callers (048/049): no part holds it.
using System.Drawing;
using ComponentPro.Word.Layout;

namespace ComponentPro.Word
{
    /// <summary>
    /// A node the layout places (a body, cell, paragraph item ...).
    /// </summary>
    public interface IWidget
    {
    }

    /// <summary>
    /// A widget that holds other widgets, in order.
    /// </summary>
    public interface IWidgetContainer
    {
        IWidget this[int index] { get; }

        int Count { get; }
    }

    /// <summary>
    /// A block of lines the layout places as one (a merge field's lines).
    /// </summary>
    internal interface IBlock
    {
    }

    /// <summary>
    /// A piece of a paragraph's line that may be split at the end of the line.
    /// </summary>
    internal interface ISpan
    {
        ISpan[] Split(ParagraphLayouter g, SizeF availableSize);
    }

    /// <summary>
    /// A span of text: drawn, measured and fitted to a width.
    /// </summary>
    internal interface ITextSpan : ISpan
    {
        void Draw(ParagraphLayouter layouter, DrawingContext context, string text);

        double GetLeftSideBearing(ParagraphLayouter g);

        int GetCharFit(ParagraphLayouter g, double width, string paraText);
    }

    /// <summary>
    /// A range of a paragraph drawn as lines (a text range or field).
    /// </summary>
    internal interface IWordRange
    {
        string Text { get; }

        IBlock STBlock { get; }

        void Draw(IDevice dc, DrawParam param, string text);

        int GetBreakIndex(IDevice dc, double width, string text);
    }
}
