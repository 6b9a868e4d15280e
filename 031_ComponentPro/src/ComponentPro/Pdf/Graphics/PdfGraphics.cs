using System;
using System.Collections.Generic;
using System.Drawing;
using PdfSharp.Drawing;

namespace ComponentPro.Pdf.Graphics
{
    /// <summary>
    /// What a drawing needs while it is written out: the page number and count for the automatic
    /// fields, the transparency in force and the saved states.
    /// </summary>
    internal class PdfRenderContext
    {
        public XGraphics Graphics;
        public int PageNumber;
        public int PageCount;
        public float Alpha = 1f;
        public Dictionary<PdfGraphicsState, KeyValuePair<XGraphicsState, float>> States =
            new Dictionary<PdfGraphicsState, KeyValuePair<XGraphicsState, float>>();
        /// <summary>The stored streams drawn, with where they go (top-down); null where none can be placed.</summary>
        public List<KeyValuePair<PdfTemplate, XMatrix>> Streams;
    }

    /// <summary>
    /// The saved state of a <see cref="PdfGraphics"/>, handed back to <see cref="PdfGraphics.Restore(PdfGraphicsState)"/>.
    /// </summary>
    public sealed class PdfGraphicsState
    {
    }

    /// <summary>
    /// The drawing surface of a page or a template. The drawing is kept as a list of operations
    /// and written out when the document is saved, so page settings made after the drawing
    /// (size, orientation, margins) still apply. Coordinates are points from the top left corner of
    /// the client area.
    /// </summary>
    public partial class PdfGraphics
    {
        private readonly List<Action<PdfRenderContext>> m_operations = new List<Action<PdfRenderContext>>();
        private readonly Func<SizeF> m_clientSize;
        private readonly Stack<PdfGraphicsState> m_states = new Stack<PdfGraphicsState>();

        /// <summary>The drawing state that 031's fields set a mode on; the modes change nothing here.</summary>
        internal PdfGraphics DrawingState
        {
            get { return this; }
        }

        internal void SetMode(Forms.FieldGraphicsMode mode)
        {
        }

        internal PdfGraphics(Func<SizeF> clientSize)
        {
            m_clientSize = clientSize;
        }

        /// <summary>
        /// Gets the size of the area the graphics draws in (the page without its margins).
        /// </summary>
        public SizeF ClientSize
        {
            get { return m_clientSize(); }
        }

        internal void Add(Action<PdfRenderContext> operation)
        {
            m_operations.Add(operation);
        }

        internal void Clear()
        {
            m_operations.Clear();
        }

        internal void Render(PdfRenderContext context)
        {
            foreach (Action<PdfRenderContext> operation in m_operations)
            {
                operation(context);
            }
        }

        /// <summary>
        /// Sets the transparency (0 transparent, 1 opaque) of what is drawn next.
        /// </summary>
        public void SetTransparency(float alpha)
        {
            if (alpha < 0 || alpha > 1)
            {
                throw new ArgumentOutOfRangeException("alpha", "The value must be between 0 and 1.");
            }
            Add(c => c.Alpha = alpha);
        }

        public PdfGraphicsState Save()
        {
            PdfGraphicsState state = new PdfGraphicsState();
            m_states.Push(state);
            Add(c => c.States[state] = new KeyValuePair<XGraphicsState, float>(c.Graphics.Save(), c.Alpha));
            return state;
        }

        public void Restore()
        {
            if (m_states.Count > 0)
            {
                Restore(m_states.Peek());
            }
        }

        public void Restore(PdfGraphicsState state)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }
            // Restoring a state drops the states saved after it too.
            while (m_states.Count > 0 && m_states.Pop() != state)
            {
            }
            Add(c =>
            {
                KeyValuePair<XGraphicsState, float> saved = c.States[state];
                c.Graphics.Restore(saved.Key);
                c.Alpha = saved.Value;
            });
        }

        public void RotateTransform(float angle)
        {
            Add(c => c.Graphics.RotateTransform(angle));
        }

        public void TranslateTransform(float offsetX, float offsetY)
        {
            Add(c => c.Graphics.TranslateTransform(offsetX, offsetY));
        }

        public void ScaleTransform(float scaleX, float scaleY)
        {
            Add(c => c.Graphics.ScaleTransform(scaleX, scaleY));
        }

        public void DrawLine(PdfPen pen, float x1, float y1, float x2, float y2)
        {
            if (pen.CompoundArray != null && pen.CompoundArray.Length >= 4)
            {
                DrawCompoundLine(pen, x1, y1, x2, y2);
                return;
            }
            Add(c => c.Graphics.DrawLine(pen.ToXPen(c.Alpha), x1, y1, x2, y2));
        }

        public void DrawRectangle(PdfPen pen, RectangleF rectangle)
        {
            DrawRectangle(pen, null, rectangle);
        }

        public void DrawRectangle(PdfBrush brush, RectangleF rectangle)
        {
            DrawRectangle(null, brush, rectangle);
        }

        public void DrawRectangle(PdfPen pen, PdfBrush brush, RectangleF rectangle)
        {
            if (pen == null && brush == null)
            {
                throw new ArgumentNullException("pen");
            }
            Add(c => c.Graphics.DrawRectangle(pen == null ? null : pen.ToXPen(c.Alpha),
                brush == null ? null : brush.ToXBrush(c.Alpha), rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height));
        }

        public void DrawRectangle(PdfPen pen, PdfBrush brush, float x, float y, float width, float height)
        {
            DrawRectangle(pen, brush, new RectangleF(x, y, width, height));
        }

        public void DrawString(string s, PdfFont font, PdfBrush brush, PointF point)
        {
            DrawString(s, font, null, brush, point, null);
        }

        public void DrawString(string s, PdfFont font, PdfPen pen, PdfBrush brush, PointF point)
        {
            DrawString(s, font, pen, brush, point, null);
        }

        public void DrawString(string s, PdfFont font, PdfBrush brush, float x, float y)
        {
            DrawString(s, font, null, brush, new PointF(x, y), null);
        }

        public void DrawString(string s, PdfFont font, PdfPen pen, PdfBrush brush, PointF point, PdfStringFormat format)
        {
            DrawString(s, font, pen, brush, new RectangleF(point, SizeF.Empty), format);
        }

        public void DrawString(string s, PdfFont font, PdfBrush brush, RectangleF layoutRectangle, PdfStringFormat format)
        {
            DrawString(s, font, null, brush, layoutRectangle, format);
        }

        /// <summary>
        /// Draws the text in the rectangle: an empty width means one line per line break, a width
        /// wraps the text at spaces. The brush fills the glyphs; with no brush the pen colours them.
        /// </summary>
        public void DrawString(string s, PdfFont font, PdfPen pen, PdfBrush brush, RectangleF layoutRectangle, PdfStringFormat format)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }
            if (font == null)
            {
                throw new ArgumentNullException("font");
            }
            if (pen == null && brush == null)
            {
                brush = PdfBrushes.Black;
            }
            PdfStringLayoutResult result = new PdfStringLayouter().Layout(s, font, format, layoutRectangle.Size);
            DrawStringLayoutResult(result, font, pen, brush, layoutRectangle, format);
        }

        /// <summary>
        /// The text as the font shows it. The writer encodes the text for each font itself, so
        /// the text is kept as it is.
        /// </summary>
        internal static string ShownText(PdfFont font, string text)
        {
            return text;
        }

        /// <summary>
        /// The bounds of text of the given size placed at (x, y) as the format aligns it: centred
        /// text is centred on x, right-aligned text ends at x, and likewise for the line alignment.
        /// </summary>
        internal RectangleF GetAlignedBounds(SizeF size, float x, float y, PdfStringFormat format)
        {
            if (format != null)
            {
                if (format.Alignment == PdfTextAlignment.Center)
                {
                    x -= size.Width / 2;
                }
                else if (format.Alignment == PdfTextAlignment.Right)
                {
                    x -= size.Width;
                }
                if (format.LineAlignment == PdfVerticalAlignment.Middle)
                {
                    y -= size.Height / 2;
                }
                else if (format.LineAlignment == PdfVerticalAlignment.Bottom)
                {
                    y -= size.Height;
                }
            }
            return new RectangleF(x, y, size.Width, size.Height);
        }

        /// <summary>
        /// Draws text laid out by <see cref="PdfStringLayouter"/> in the rectangle.
        /// </summary>
        internal void DrawStringLayoutResult(PdfStringLayoutResult result, PdfFont font, PdfPen pen, PdfBrush brush,
            RectangleF layoutRectangle, PdfStringFormat format)
        {
            if (pen == null && brush == null)
            {
                brush = PdfBrushes.Black;
            }
            float y = layoutRectangle.Y;
            if (format != null && layoutRectangle.Height > 0)
            {
                if (format.LineAlignment == PdfVerticalAlignment.Middle)
                {
                    y += (layoutRectangle.Height - result.ActualSize.Height) / 2;
                }
                else if (format.LineAlignment == PdfVerticalAlignment.Bottom)
                {
                    y += layoutRectangle.Height - result.ActualSize.Height;
                }
            }
            foreach (LineInfo line in result.Lines)
            {
                float x = layoutRectangle.X;
                if (format != null && layoutRectangle.Width > 0)
                {
                    if (format.Alignment == PdfTextAlignment.Center)
                    {
                        x += (layoutRectangle.Width - line.Width) / 2;
                    }
                    else if (format.Alignment == PdfTextAlignment.Right)
                    {
                        x += layoutRectangle.Width - line.Width;
                    }
                }
                DrawLine(line.Text, font, pen, brush, x, y);
                y += result.LineHeight;
            }
        }

        private void DrawLine(string text, PdfFont font, PdfPen pen, PdfBrush brush, float x, float y)
        {
            if (text.Length == 0)
            {
                return;
            }
            Add(c =>
            {
                XFont xfont = font.ToXFont();
                XBrush xbrush = brush != null ? brush.ToXBrush(c.Alpha) : pen.ToXBrush(c.Alpha);
                c.Graphics.DrawString(text.Replace("\t", "    "), xfont, xbrush, x, y, XStringFormats.TopLeft);
            });
        }

        public void DrawImage(PdfImage image, float x, float y)
        {
            DrawImage(image, x, y, image.Width, image.Height);
        }

        public void DrawImage(PdfImage image, float x, float y, float width, float height)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            Add(c => c.Graphics.DrawImage(image.XImage, x, y, width, height));
        }

        public void DrawPdfTemplate(PdfTemplate template, PointF location)
        {
            DrawPdfTemplate(template, location, template.Size);
        }

        public void DrawPdfTemplate(PdfTemplate template, PointF location, SizeF size)
        {
            if (template == null)
            {
                throw new ArgumentNullException("template");
            }
            if (template.Stream != null)
            {
                // A stored stream is placed where the drawing is written (see PdfReferenceHolder.WriteForm).
                Add(c =>
                {
                    if (c.Streams == null)
                    {
                        throw new NotSupportedException("stored appearance streams are placed in templates only");
                    }
                    XMatrix place = new XMatrix(size.Width / template.Width, 0, 0, size.Height / template.Height, location.X, location.Y);
                    place.Append(c.Graphics.Transform);
                    c.Streams.Add(new KeyValuePair<PdfTemplate, XMatrix>(template, place));
                });
                return;
            }
            Add(c =>
            {
                XGraphicsState state = c.Graphics.Save();
                float alpha = c.Alpha;
                c.Graphics.TranslateTransform(location.X, location.Y);
                if (template.Width > 0 && template.Height > 0)
                {
                    c.Graphics.ScaleTransform(size.Width / template.Width, size.Height / template.Height);
                }
                template.Graphics.Render(c);
                c.Graphics.Restore(state);
                c.Alpha = alpha;
            });
        }
    }

    /// <summary>
    /// A drawing that can be placed on pages, e.g. as a stamp.
    /// </summary>
    public class PdfTemplate
    {
        private SizeF m_size;
        private readonly PdfGraphics m_graphics;

        public PdfTemplate(SizeF size)
        {
            m_size = size;
            m_graphics = new PdfGraphics(() => m_size);
        }

        /// <summary>A stored appearance stream (a form XObject of the document) as a template.</summary>
        internal PdfTemplate(PdfStreamObject stream)
            : this(SizeOf(stream))
        {
            Stream = stream.Dictionary;
        }

        /// <summary>The stored stream this template is, or null.</summary>
        internal PdfSharp.Pdf.PdfDictionary Stream { get; private set; }

        private static SizeF SizeOf(PdfStreamObject stream)
        {
            PdfSharp.Pdf.PdfRectangle box = stream.Dictionary.Elements.GetRectangle("/BBox");
            return new SizeF((float)box.Width, (float)box.Height);
        }

        public PdfTemplate(float width, float height)
            : this(new SizeF(width, height))
        {
        }

        public PdfGraphics Graphics
        {
            get { return m_graphics; }
        }

        public SizeF Size
        {
            get { return m_size; }
        }

        public float Width
        {
            get { return m_size.Width; }
        }

        public float Height
        {
            get { return m_size.Height; }
        }

        /// <summary>
        /// Clears the drawing and gives the template a new size.
        /// </summary>
        public void Reset(SizeF size)
        {
            m_size = size;
            m_graphics.Clear();
        }
    }
}
