// Written from its callers (WordDocument.ConvertToImage): the document's pages as images, from a plain layout: each
// section's paragraphs in its page's text area, their text ranges broken into lines at spaces, a new page when the
// area is full (no tables, pictures, headers or floating shapes).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ComponentPro.Word
{
    internal class PlainTextPageRenderer
    {
        private const float Dpi = 96f;

        private class Piece
        {
            internal TextRange Range;
            internal string Text;
            internal PointF Location;
        }

        private class PageImage
        {
            internal SizeF Size;
            internal readonly List<Piece> Pieces = new List<Piece>();
        }

        /// <summary>All pages.</summary>
        internal Image[] RenderPages(WordDocument document, ImageType type)
        {
            List<PageImage> pages = Layout(document);
            Image[] images = new Image[pages.Count];
            for (int i = 0; i < pages.Count; i++)
                images[i] = Render(pages[i]);
            return images;
        }

        /// <summary>The pages from pageIndex on (count of them), each at its index of an array as long as the
        /// document has pages; the others stay null.</summary>
        internal Image[] RenderPages(int pageIndex, int count, WordDocument document, ImageType type)
        {
            List<PageImage> pages = Layout(document);
            Image[] images = new Image[Math.Max(pages.Count, pageIndex + 1)];
            for (int i = Math.Max(0, pageIndex); i < Math.Min(pages.Count, pageIndex + count); i++)
                images[i] = Render(pages[i]);
            return images;
        }

        /// <summary>One page saved in the format, or null past the last page.</summary>
        internal Stream RenderPages(int pageIndex, WordDocument document, ImageFormat format)
        {
            Image image = RenderPages(pageIndex, 1, document, ImageType.Bitmap)[pageIndex];
            if (image == null)
                return null;
            MemoryStream stream = new MemoryStream();
            image.Save(stream, format);
            image.Dispose();
            stream.Position = 0;
            return stream;
        }

        private static List<PageImage> Layout(WordDocument document)
        {
            List<PageImage> pages = new List<PageImage>();
            using (ParagraphLayouter layouter = new ParagraphLayouter())
            {
                for (int s = 0; s < document.Sections.Count; s++)
                {
                    Section section = document.Sections[s];
                    SizeF size = section.PageSetup.PageSize;
                    MarginsF margins = section.PageSetup.Margins;
                    RectangleF area = new RectangleF(margins.Left, margins.Top, size.Width - margins.Left - margins.Right,
                        size.Height - margins.Top - margins.Bottom);
                    PageImage page = NewPage(pages, size);
                    float y = area.Top;
                    for (int p = 0; p < section.Paragraphs.Count; p++)
                    {
                        Paragraph paragraph = section.Paragraphs[p];
                        y += paragraph.ParagraphFormat.BeforeSpacing;
                        float left = area.Left + paragraph.ParagraphFormat.LeftIndent;
                        float x = left + paragraph.ParagraphFormat.FirstLineIndent;
                        List<Piece> line = new List<Piece>();
                        float lineHeight = 0;
                        foreach (ParagraphItem item in paragraph.Items)
                        {
                            TextRange range = item as TextRange;
                            if (range == null || string.IsNullOrEmpty(range.Text))
                                continue;
                            foreach (string word in Words(range.Text))
                            {
                                SizeF measured = layouter.MeasureText(range, word);
                                if (x + measured.Width > area.Right && line.Count > 0)
                                {
                                    y = PlaceLine(pages, ref page, line, y, lineHeight, area, size);
                                    line.Clear();
                                    lineHeight = 0;
                                    x = left;
                                }
                                line.Add(new Piece { Range = range, Text = word, Location = new PointF(x, 0) });
                                x += measured.Width;
                                lineHeight = Math.Max(lineHeight, measured.Height);
                            }
                        }
                        if (lineHeight == 0)
                            lineHeight = 12;
                        y = PlaceLine(pages, ref page, line, y, lineHeight, area, size);
                        y += paragraph.ParagraphFormat.AfterSpacing;
                    }
                }
            }
            return pages;
        }

        // Words with the spaces after them, so a line breaks after a space.
        private static IEnumerable<string> Words(string text)
        {
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == ' ' || i == text.Length - 1)
                {
                    yield return text.Substring(start, i - start + 1);
                    start = i + 1;
                }
            }
        }

        private static float PlaceLine(List<PageImage> pages, ref PageImage page, List<Piece> line, float y,
            float height, RectangleF area, SizeF size)
        {
            if (y + height > area.Bottom && y > area.Top)
            {
                page = NewPage(pages, size);
                y = area.Top;
            }
            foreach (Piece piece in line)
            {
                piece.Location = new PointF(piece.Location.X, y);
                page.Pieces.Add(piece);
            }
            return y + height;
        }

        private static PageImage NewPage(List<PageImage> pages, SizeF size)
        {
            PageImage page = new PageImage { Size = size };
            pages.Add(page);
            return page;
        }

        private static Image Render(PageImage page)
        {
            Bitmap bitmap = new Bitmap(Math.Max(1, (int)Math.Ceiling(page.Size.Width * Dpi / 72f)),
                Math.Max(1, (int)Math.Ceiling(page.Size.Height * Dpi / 72f)));
            bitmap.SetResolution(Dpi, Dpi);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (ParagraphLayouter layouter = new ParagraphLayouter())
            {
                graphics.PageUnit = GraphicsUnit.Point;
                graphics.Clear(Color.White);
                foreach (Piece piece in page.Pieces)
                    layouter.DrawTextRange(piece.Range, new DrawingContext(graphics, piece.Location), piece.Text);
            }
            return bitmap;
        }
    }
}
