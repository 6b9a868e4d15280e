// Written from its callers (TextRange's ISpan.Split): a text span broken where the plain paragraph layouter's width
// ends, and the pieces it leaves.
using System.Drawing;

namespace ComponentPro.Word.Layout
{
    internal static class Layouter
    {
        /// <summary>A piece of a text span's text, measured, fitted and drawn by the span it is of.</summary>
        internal class Span : ITextSpan
        {
            private readonly ITextSpan source;
            private readonly string text;

            internal Span(ITextSpan source, string text)
            {
                this.source = source;
                this.text = text;
            }

            internal string Text
            {
                get { return text; }
            }

            /// <summary>
            /// The characters of the span's text (text, else the span's own) that fit the width, and the rest: two
            /// pieces, or null when the whole text fits or no character does.
            /// </summary>
            internal static ISpan[] Break(ParagraphLayouter g, double width, ITextSpan span, string text)
            {
                if (text == null)
                    text = span is Span ? ((Span)span).text : span is TextRange ? ((TextRange)span).Text : null;
                if (string.IsNullOrEmpty(text))
                    return null;
                ITextSpan owner = span is Span ? ((Span)span).source : span;
                int fit = span.GetCharFit(g, width, text);
                if (fit <= 0 || fit >= text.Length)
                    return null;
                return new ISpan[] { new Span(owner, text.Substring(0, fit)), new Span(owner, text.Substring(fit)) };
            }

            public ISpan[] Split(ParagraphLayouter g, SizeF availableSize)
            {
                return Break(g, availableSize.Width, this, null);
            }

            public void Draw(ParagraphLayouter layouter, DrawingContext context, string text)
            {
                source.Draw(layouter, context, text);
            }

            public double GetLeftSideBearing(ParagraphLayouter g)
            {
                return source.GetLeftSideBearing(g);
            }

            public int GetCharFit(ParagraphLayouter g, double width, string paraText)
            {
                return source.GetCharFit(g, width, paraText);
            }
        }
    }
}
