// Written from its callers (TextRange's layout interfaces): a plain paragraph layouter that measures and draws runs with System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>An item of a laid-out paragraph that draws itself.</summary>
    internal interface ILaidoutParaItem
    {
        void Draw(ParagraphLayouter layouter, DrawingContext context);
    }

    /// <summary>Something whose characters the layouter measures.</summary>
    internal interface ICharacterSource
    {
        SizeF Measure(ParagraphLayouter g, string spanText);
    }

    /// <summary>Something with a measured extent.</summary>
    internal interface IExtent
    {
        SizeF Measure(ParagraphLayouter g);
    }

    /// <summary>Where a paragraph item is drawn: the graphics, the origin and the text to draw in place of the item's own.</summary>
    public class DrawingContext
    {
        internal string _drawText;
        internal Graphics _graphics;
        internal PointF _location;

        internal DrawingContext(Graphics graphics, PointF location)
        {
            _graphics = graphics;
            _location = location;
        }
    }

    /// <summary>Measures and draws the runs of a paragraph in points.</summary>
    public class ParagraphLayouter : IDisposable
    {
        private readonly Bitmap bitmap = new Bitmap(1, 1);
        private readonly Graphics graphics;
        private readonly StringFormat format = new StringFormat(StringFormat.GenericTypographic);

        internal ParagraphLayouter()
        {
            graphics = Graphics.FromImage(bitmap);
            graphics.PageUnit = GraphicsUnit.Point;
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
        }

        internal Graphics Graphics { get { return graphics; } }

        internal static Font GetFont(CharacterFormat cf)
        {
            FontStyle style = FontStyle.Regular;
            if (cf.Bold) style |= FontStyle.Bold;
            if (cf.Italic) style |= FontStyle.Italic;
            if (cf.Strikeout) style |= FontStyle.Strikeout;
            float size = cf.FontSize > 0 ? cf.FontSize : 10f;
            return new Font(string.IsNullOrEmpty(cf.FontName) ? "Times New Roman" : cf.FontName, size, style, GraphicsUnit.Point);
        }

        internal SizeF MeasureText(TextRange range, string text)
        {
            using (Font font = GetFont(range.CharacterFormat))
            {
                // Measured in pixels and turned into points: Mono's GDI+ gives pixels even in the Point page unit.
                graphics.PageUnit = GraphicsUnit.Pixel;
                SizeF size = graphics.MeasureString(text ?? string.Empty, font, PointF.Empty, format);
                graphics.PageUnit = GraphicsUnit.Point;
                size.Width = size.Width * 72f / graphics.DpiX;
                size.Height = font.GetHeight(graphics);
                return size;
            }
        }

        internal double GetLeftSideBearing(TextRange range)
        {
            return 0;
        }

        /// <summary>
        /// The count of characters of text that fit into width; a whole word is kept together where the
        /// text has a break before the limit, and at least one character is returned when forceFit is set.
        /// </summary>
        internal int FitCharRange(string text, TextRange range, double width, bool forceFit, bool inCell, float rightShade)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            int fit = 0;
            for (int i = 1; i <= text.Length; i++)
            {
                if (MeasureText(range, text.Substring(0, i)).Width > width) break;
                fit = i;
            }
            if (fit < text.Length && fit > 0)
            {
                int space = text.LastIndexOf(' ', fit - 1);
                if (space >= 0) fit = space + 1;
            }
            if (fit == 0 && forceFit) fit = 1;
            return fit;
        }

        internal void DrawTextRange(TextRange range, DrawingContext context, string text)
        {
            if (context._graphics == null || string.IsNullOrEmpty(text)) return;
            using (Font font = GetFont(range.CharacterFormat))
            using (Brush brush = new SolidBrush(range.CharacterFormat.TextColor.IsEmpty ? Color.Black : range.CharacterFormat.TextColor))
            {
                context._graphics.DrawString(text, font, brush, context._location, format);
            }
        }

        public void Dispose()
        {
            graphics.Dispose();
            bitmap.Dispose();
        }
    }
}

namespace ComponentPro.Word.Layout
{
    /// <summary>The layout information of a paragraph item: its direction, whether a break follows it or no new line may, and how far its text is raised or lowered.</summary>
    internal class ParagraphItemLayoutInfo : LayoutInfo
    {
        internal class SplitTextRenderInfo
        {
            internal float RaisedHeight;
            internal float LoweredHeight;
        }

        internal readonly LayoutDirection Direction;
        internal bool breakAfter;
        internal bool NoNewLine;
        internal readonly SplitTextRenderInfo splitTextRenderInfo = new SplitTextRenderInfo();

        internal ParagraphItemLayoutInfo(LayoutDirection direction)
        {
            Direction = direction;
        }
    }

    /// <summary>The layout information of a tab: whether it may fit no character.</summary>
    internal class TabLayoutInfo : ParagraphItemLayoutInfo
    {
        internal bool _acceptNoCharfit = true;

        internal TabLayoutInfo(LayoutDirection direction) : base(direction)
        {
        }
    }

    /// <summary>The tab stops a run is laid out against.</summary>
    internal class TabForLayout : TabLayoutInfo
    {
        internal class TabStop
        {
            internal float _position;
            internal Alignment _tablmnt;
            internal TabLeader _tabldr;
        }

        internal float _defaultTabSpacing;
        internal float _marginset;
        internal LayoutDirection _direction;
        internal List<TabStop> items = new List<TabStop>();

        internal TabForLayout(LayoutDirection direction) : base(direction)
        {
            _direction = direction;
        }

        internal void Add(float position, Alignment alignment, TabLeader leader)
        {
            TabStop tab = new TabStop();
            tab._position = position;
            tab._tablmnt = alignment;
            tab._tabldr = leader;
            int i = 0;
            while (i < items.Count && items[i]._position < position) i++;
            items.Insert(i, tab);
        }

        /// <summary>The first stop right of x, or a default stop when none is set there.</summary>
        internal TabStop GetNextTab(float x)
        {
            foreach (TabStop tab in items)
                if (tab._position > x) return tab;
            TabStop next = new TabStop();
            float step = _defaultTabSpacing > 0 ? _defaultTabSpacing : 36f;
            next._position = (float)(Math.Floor((x - _marginset) / step) + 1) * step + _marginset;
            return next;
        }
    }

    /// <summary>The direction text is laid out in.</summary>
    internal enum LayoutDirection
    {
        LTR,
        RTL
    }

    /// <summary>How a tab stop aligns the text after it.</summary>
    internal enum Alignment
    {
        Left,
        Centered,
        Right,
        Decimal,
        Bar
    }
}
