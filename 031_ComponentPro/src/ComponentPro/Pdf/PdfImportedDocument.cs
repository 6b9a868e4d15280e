using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using ComponentPro.Pdf.Graphics;
using PdfSharp.Drawing;
using UglyToad.PdfPig.Content;
using Reader = UglyToad.PdfPig;
using Writer = PdfSharp.Pdf;

namespace ComponentPro.Pdf
{
    /// <summary>
    /// A page of a loaded document: drawing on it adds to its content, and its text can be read.
    /// </summary>
    public class PdfImportedPage : PdfPageBase
    {
        private readonly PdfImportedDocument m_document;
        private readonly int m_index;

        internal PdfImportedPage(PdfImportedDocument document, int index)
        {
            m_document = document;
            m_index = index;
        }

        public PdfImportedDocument Document
        {
            get { return m_document; }
        }

        internal Writer.PdfPage Target
        {
            get { return m_document.Output.Pages[m_index]; }
        }

        public override SizeF Size
        {
            get { return new SizeF((float)Target.Width.Point, (float)Target.Height.Point); }
        }

        /// <summary>
        /// Extracts the page's text in reading order: lines from the top down, the words of a line
        /// from left to right, a space between words and a line break after each line.
        /// </summary>
        public string ExtractText()
        {
            Page page = m_document.Reader.GetPage(m_index + 1);
            return PdfTextExtractor.Extract(page.GetWords());
        }
    }

    /// <summary>
    /// Orders the words of a page into lines.
    /// </summary>
    internal static class PdfTextExtractor
    {
        internal static string Extract(IEnumerable<Word> words)
        {
            List<List<Word>> lines = new List<List<Word>>();
            // Words from the top of the page down; a word belongs to a line when its baseline is
            // within half its height of the line's first word.
            foreach (Word word in words.Where(w => w.Text.Trim().Length > 0).OrderByDescending(w => w.BoundingBox.Bottom))
            {
                List<Word> line = lines.FirstOrDefault(l =>
                    Math.Abs(l[0].BoundingBox.Bottom - word.BoundingBox.Bottom) <= Math.Max(l[0].BoundingBox.Height, word.BoundingBox.Height) / 2);
                if (line == null)
                {
                    line = new List<Word>();
                    lines.Add(line);
                }
                line.Add(word);
            }
            StringBuilder text = new StringBuilder();
            foreach (List<Word> line in lines.OrderByDescending(l => l.Average(w => w.BoundingBox.Bottom)))
            {
                text.Append(string.Join(" ", line.OrderBy(w => w.BoundingBox.Left).Select(w => w.Text).ToArray()));
                text.Append("\r\n");
            }
            return text.ToString();
        }
    }

    public class PdfImportedPageCollection : IEnumerable
    {
        private readonly List<PdfImportedPage> m_pages = new List<PdfImportedPage>();

        internal PdfImportedPageCollection(PdfImportedDocument document, int count)
        {
            for (int i = 0; i < count; i++)
            {
                m_pages.Add(new PdfImportedPage(document, i));
            }
        }

        public int Count
        {
            get { return m_pages.Count; }
        }

        public PdfImportedPage this[int index]
        {
            get { return m_pages[index]; }
        }

        internal int IndexOf(PdfImportedPage page)
        {
            return m_pages.IndexOf(page);
        }

        public IEnumerator GetEnumerator()
        {
            return new PdfImportedPageEnumerator(this);
        }
    }

    /// <summary>
    /// An existing PDF document, loaded to read its text, draw on its pages and save it again.
    /// </summary>
    public class PdfImportedDocument : IDisposable
    {
        private readonly byte[] m_data;
        private Writer.PdfDocument m_output;
        private Reader.PdfDocument m_reader;
        private readonly PdfImportedPageCollection m_pages;
        private Forms.PdfImportedForm m_form;

        public PdfImportedDocument(string fileName)
            : this(File.ReadAllBytes(fileName))
        {
        }

        public PdfImportedDocument(Stream stream)
            : this(ReadAll(stream))
        {
        }

        public PdfImportedDocument(byte[] data)
        {
            ComponentPro.Licensing.Pdf.LicenseManager.CheckLicense(PdfDocument.ProductName);
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            m_data = data;
            m_output = Writer.IO.PdfReader.Open(new MemoryStream(m_data), Writer.IO.PdfDocumentOpenMode.Modify);
            m_pages = new PdfImportedPageCollection(this, m_output.PageCount);
        }

        private static byte[] ReadAll(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }

        public Forms.PdfImportedForm Form
        {
            get { return m_form ?? (m_form = new Forms.PdfImportedForm(this)); }
        }

        public PdfImportedPageCollection Pages
        {
            get { return m_pages; }
        }

        internal Writer.PdfDocument Output
        {
            get
            {
                if (m_output == null)
                {
                    throw new ObjectDisposedException("PdfImportedDocument");
                }
                return m_output;
            }
        }

        internal Reader.PdfDocument Reader
        {
            get
            {
                if (m_reader == null)
                {
                    m_reader = UglyToad.PdfPig.PdfDocument.Open(m_data);
                }
                return m_reader;
            }
        }

        /// <summary>
        /// Writes the document with what was drawn on its pages.
        /// </summary>
        public void Save(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
            {
                Save(stream);
            }
        }

        public void Save(Stream stream)
        {
            PdfFontResolver.Register();
            if (m_form != null)
            {
                m_form.BeforeSave();
            }
            Writer.PdfDocument output = Output;
            PdfPrimitiveWriter writer = new PdfPrimitiveWriter(output,
                p => p is PdfImportedPage && ((PdfImportedPage)p).Document == this ? ((PdfImportedPage)p).Target : null);
            writer.PageCount = m_pages.Count;
            foreach (PdfImportedPage page in m_pages)
            {
                writer.PageNumber = m_pages.IndexOf(page) + 1;
                writer.WriteAnnotations(page, page.Target);
                // The annotations are now part of the page.
                page.Annotations.Clear();
                if (!page.HasGraphics)
                {
                    continue;
                }
                using (XGraphics graphics = XGraphics.FromPdfPage(page.Target, XGraphicsPdfPageOptions.Append))
                {
                    page.Graphics.Render(new PdfRenderContext
                    {
                        Graphics = graphics,
                        PageNumber = m_pages.IndexOf(page) + 1,
                        PageCount = m_pages.Count
                    });
                }
                // What was drawn is now part of the page.
                page.Graphics.Clear();
            }
            if (m_form != null)
            {
                m_form.AfterWrite();
            }
            // The writer's deflate streams lack their end marks (qpdf warns), so nothing is compressed.
            output.Options.NoCompression = true;
            output.Options.CompressContentStreams = false;
            output.Save(stream, false);
        }

        public void Close()
        {
            if (m_reader != null)
            {
                m_reader.Dispose();
                m_reader = null;
            }
            if (m_output != null)
            {
                m_output.Dispose();
                m_output = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
