// Written from their callers (the line widget LaidOutWidget, the item layouter LeafLayouter and the cell layouter LineLayouter): a text
// widget, and the piece of one that a line holds when the text is split at the end of a line.
using System.Drawing;
using ComponentPro.Word;

/// <summary>A widget of text: its text, measured piece by piece, and the height its base line sits at.</summary>
internal interface ITextWidget : IMeasurableText, ILayoutWidget
{
    string Text { get; }

    /// <summary>The height from the top of the text to its base line, which the line aligns its texts on.</summary>
    double GetAscent(DocumentRenderer renderer);

    /// <summary>Draws the text (the widget's own or a piece of it) in the layout's bounds.</summary>
    void DrawText(DocumentRenderer renderer, LaidOutWidget layout, string text);
}

/// <summary>A piece of a text widget's text (<c>PieceText</c>) laid out on a line of its own: measured and drawn with the
/// source's format, and split again at a word where it does not fit.</summary>
internal class TextWidgetPiece : ISplittableWidget
{
    private readonly ITextWidget source;
    private string text;

    internal TextWidgetPiece(ITextWidget source, string text)
    {
        this.source = source;
        this.text = text;
    }

    /// <summary>The text widget the piece is of.</summary>
    internal ITextWidget TextWidget
    {
        get { return source; }
    }

    /// <summary>The piece's text (a line trims its ends).</summary>
    internal string PieceText
    {
        get { return text; }
        set { text = value; }
    }

    /// <summary>The text to count and draw.</summary>
    internal string GetDisplayText()
    {
        return text;
    }

    public IWidgetLayoutInfo WidgetLayoutInfo
    {
        get { return source.WidgetLayoutInfo; }
    }

    public SizeF Measure(DocumentRenderer renderer)
    {
        return source.Measure(renderer, text ?? string.Empty);
    }

    /// <summary>The words that fit the width, and the rest; null when no word fits or all of them do.</summary>
    public ISplittableWidget[] Split(DocumentRenderer renderer, SizeF pageSize)
    {
        if (string.IsNullOrEmpty(text))
            return null;
        int last = renderer.c_NY3(text, source, pageSize.Width, false, false, pageSize.Width);
        if (last < 0 || last >= text.Length - 1)
            return null;
        return new ISplittableWidget[] { new TextWidgetPiece(source, text.Substring(0, last + 1)), new TextWidgetPiece(source, text.Substring(last + 1)) };
    }

    public void Draw(DocumentRenderer renderer, LaidOutWidget layout)
    {
        source.DrawText(renderer, layout, text);
    }
}
