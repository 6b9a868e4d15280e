using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ComponentPro.Pdf.Graphics;
using PdfSharp.Drawing;
using Writer = PdfSharp.Pdf;

namespace ComponentPro.Pdf
{
    /// <summary>
    /// A page of a new or imported document.
    /// </summary>
    public abstract class PdfPageBase
    {
        private PdfGraphics m_graphics;

        /// <summary>
        /// The page's drawing surface; what is drawn is written when the document is saved.
        /// </summary>
        public PdfGraphics Graphics
        {
            get
            {
                if (m_graphics == null)
                {
                    m_graphics = new PdfGraphics(GetClientSize);
                }
                return m_graphics;
            }
        }

        internal bool HasGraphics
        {
            get { return m_graphics != null; }
        }

        private ComponentPro.Pdf.Annotations.PdfAnnotationCollection m_annotations;

        public ComponentPro.Pdf.Annotations.PdfAnnotationCollection Annotations
        {
            get
            {
                if (m_annotations == null)
                {
                    m_annotations = new ComponentPro.Pdf.Annotations.PdfAnnotationCollection(this);
                }
                return m_annotations;
            }
        }

        internal bool HasAnnotations
        {
            get { return m_annotations != null && m_annotations.Count > 0; }
        }

        /// <summary>
        /// Where the client area starts on the page (the top left margins).
        /// </summary>
        internal virtual PointF GetClientOrigin()
        {
            return PointF.Empty;
        }

        /// <summary>
        /// The page size in points.
        /// </summary>
        public abstract SizeF Size { get; }

        public virtual SizeF GetClientSize()
        {
            return Size;
        }
    }

    /// <summary>
    /// A page of a section of a new document.
    /// </summary>
    public class PdfPage : PdfPageBase
    {
        private readonly PdfSection m_section;

        internal PdfPage(PdfSection section)
        {
            m_section = section;
        }

        public PdfSection Section
        {
            get { return m_section; }
        }

        /// <summary>
        /// The document the page belongs to.
        /// </summary>
        internal PdfDocument Document
        {
            get { return m_section.Document; }
        }

        internal PdfDocument OwnerDocument
        {
            get { return Document; }
        }

        public override SizeF Size
        {
            get { return m_section.PageSettings.GetActualSize(); }
        }

        public override SizeF GetClientSize()
        {
            return m_section.PageSettings.GetClientSize();
        }

        internal override PointF GetClientOrigin()
        {
            PdfMargins margins = m_section.PageSettings.Margins;
            return new PointF(margins.Left, margins.Top);
        }
    }

    /// <summary>
    /// The pages of one section.
    /// </summary>
    public class PdfSectionPageCollection : IEnumerable
    {
        private readonly PdfSection m_section;
        private readonly List<PdfPage> m_pages = new List<PdfPage>();

        internal PdfSectionPageCollection(PdfSection section)
        {
            m_section = section;
        }

        public PdfPage this[int index]
        {
            get { return m_pages[index]; }
        }

        public int Count
        {
            get { return m_pages.Count; }
        }

        public PdfPage Add()
        {
            PdfPage page = new PdfPage(m_section);
            m_pages.Add(page);
            m_section.Document.OnPageAdded(page);
            return page;
        }

        public int IndexOf(PdfPage page)
        {
            return m_pages.IndexOf(page);
        }

        public IEnumerator GetEnumerator()
        {
            return m_pages.GetEnumerator();
        }
    }

    /// <summary>
    /// A run of pages that share page settings and a page label.
    /// </summary>
    public class PdfSection
    {
        private readonly PdfDocument m_document;
        private readonly PdfSectionPageCollection m_pages;
        private readonly PdfPageSettings m_pageSettings;

        internal PdfSection(PdfDocument document)
        {
            m_document = document;
            m_pages = new PdfSectionPageCollection(this);
            m_pageSettings = new PdfPageSettings(document.PageSettings);
        }

        public PdfDocument Document
        {
            get { return m_document; }
        }

        public PdfSectionPageCollection Pages
        {
            get { return m_pages; }
        }

        public PdfPageSettings PageSettings
        {
            get { return m_pageSettings; }
        }

        public PdfPageLabel PageLabel { get; set; }

        public int Count
        {
            get { return m_pages.Count; }
        }

        public PdfPage this[int index]
        {
            get { return m_pages[index]; }
        }

        public PdfPage Add()
        {
            return m_pages.Add();
        }

        public int IndexOf(PdfPage page)
        {
            return m_pages.IndexOf(page);
        }
    }

    public class PdfSectionCollection : IEnumerable
    {
        private readonly PdfDocument m_document;
        private readonly List<PdfSection> m_sections = new List<PdfSection>();

        internal PdfSectionCollection(PdfDocument document)
        {
            m_document = document;
        }

        public PdfSection this[int index]
        {
            get { return m_sections[index]; }
        }

        public int Count
        {
            get { return m_sections.Count; }
        }

        public PdfSection Add()
        {
            PdfSection section = new PdfSection(m_document);
            m_sections.Add(section);
            return section;
        }

        internal void Clear()
        {
            m_sections.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return m_sections.GetEnumerator();
        }
    }

    /// <summary>
    /// All pages of a document, in section order; a page added here goes to the last section.
    /// </summary>
    public class PdfDocumentPageCollection : IEnumerable
    {
        private readonly PdfDocument m_document;

        internal PdfDocumentPageCollection(PdfDocument document)
        {
            m_document = document;
        }

        public int Count
        {
            get { return m_document.AllPages.Count; }
        }

        public PdfPage this[int index]
        {
            get { return m_document.AllPages[index]; }
        }

        public PdfPage Add()
        {
            PdfSectionCollection sections = m_document.Sections;
            PdfSection section = sections.Count == 0 ? sections.Add() : sections[sections.Count - 1];
            return section.Pages.Add();
        }

        public int IndexOf(PdfPage page)
        {
            return m_document.AllPages.IndexOf(page);
        }

        public IEnumerator GetEnumerator()
        {
            return m_document.AllPages.GetEnumerator();
        }
    }

    /// <summary>
    /// A drawing put on every page: above the page's own content, or below it when
    /// <see cref="Background"/> is set.
    /// </summary>
    public class PdfPageTemplateElement
    {
        private readonly PdfTemplate m_template;

        public PdfPageTemplateElement(float width, float height)
        {
            m_template = new PdfTemplate(width, height);
        }

        public PdfPageTemplateElement(SizeF size)
            : this(size.Width, size.Height)
        {
        }

        public PdfGraphics Graphics
        {
            get { return m_template.Graphics; }
        }

        public bool Background { get; set; }

        /// <summary>
        /// The top left corner on the page.
        /// </summary>
        public PointF Location { get; set; }

        internal PdfTemplate Template
        {
            get { return m_template; }
        }
    }

    public class PdfStampCollection : IEnumerable
    {
        private readonly List<PdfPageTemplateElement> m_stamps = new List<PdfPageTemplateElement>();

        public int Add(PdfPageTemplateElement template)
        {
            if (template == null)
            {
                throw new ArgumentNullException("template");
            }
            m_stamps.Add(template);
            return m_stamps.Count - 1;
        }

        public int Count
        {
            get { return m_stamps.Count; }
        }

        public PdfPageTemplateElement this[int index]
        {
            get { return m_stamps[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return m_stamps.GetEnumerator();
        }
    }

    public class PdfDocumentTemplate
    {
        private readonly PdfStampCollection m_stamps = new PdfStampCollection();

        public PdfStampCollection Stamps
        {
            get { return m_stamps; }
        }
    }

    public class PageAddedEventArgs : EventArgs
    {
        private readonly PdfPage m_page;

        public PageAddedEventArgs(PdfPage page)
        {
            m_page = page;
        }

        public PdfPage Page
        {
            get { return m_page; }
        }
    }

    /// <summary>
    /// A new PDF document: sections of pages, drawn through their graphics, written by Save.
    /// </summary>
    public class PdfDocument : IDisposable
    {
        internal const string ProductName = "ComponentPro.Pdf";

        private readonly PdfPageSettings m_pageSettings = new PdfPageSettings();
        private readonly PdfSectionCollection m_sections;
        private readonly PdfDocumentPageCollection m_pages;
        private readonly PdfViewerPreferences m_viewerPreferences = new PdfViewerPreferences();
        private readonly PdfDocumentTemplate m_template = new PdfDocumentTemplate();
        private readonly List<PdfPage> m_allPages = new List<PdfPage>();

        public event PageAddedEventHandler PageAdded;

        public PdfDocument()
        {
            ComponentPro.Licensing.Pdf.LicenseManager.CheckLicense(ProductName);
            m_sections = new PdfSectionCollection(this);
            m_pages = new PdfDocumentPageCollection(this);
        }

        public PdfSectionCollection Sections
        {
            get { return m_sections; }
        }

        public PdfDocumentPageCollection Pages
        {
            get { return m_pages; }
        }

        /// <summary>
        /// The default page settings of all sections.
        /// </summary>
        public PdfPageSettings PageSettings
        {
            get { return m_pageSettings; }
        }

        public PdfViewerPreferences ViewerPreferences
        {
            get { return m_viewerPreferences; }
        }

        public PdfDocumentTemplate Template
        {
            get { return m_template; }
        }

        internal List<PdfPage> AllPages
        {
            get
            {
                // Pages are listed in section order, whatever order they were added in.
                m_allPages.Clear();
                foreach (PdfSection section in m_sections)
                {
                    foreach (PdfPage page in section.Pages)
                    {
                        m_allPages.Add(page);
                    }
                }
                return m_allPages;
            }
        }

        internal void OnPageAdded(PdfPage page)
        {
            if (PageAdded != null)
            {
                PageAdded(this, new PageAddedEventArgs(page));
            }
        }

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
            using (Writer.PdfDocument output = new Writer.PdfDocument())
            {
                List<PdfPage> pages = AllPages;
                // All pages are made first, so a link can point to a page written later.
                Dictionary<PdfPageBase, Writer.PdfPage> targets = new Dictionary<PdfPageBase, Writer.PdfPage>();
                foreach (PdfPage page in pages)
                {
                    targets[page] = output.AddPage();
                }
                PdfPrimitiveWriter writer = new PdfPrimitiveWriter(output, p => targets.ContainsKey(p) ? targets[p] : null);
                writer.PageCount = pages.Count;
                Writer.PdfArray labels = new Writer.PdfArray(output);
                int index = 0;
                foreach (PdfSection section in m_sections)
                {
                    if (section.Pages.Count > 0)
                    {
                        labels.Elements.Add(new Writer.PdfInteger(index));
                        labels.Elements.Add(CreateLabel(output, section.PageLabel));
                    }
                    foreach (PdfPage page in section.Pages)
                    {
                        writer.PageNumber = ++index;
                        WritePage(targets[page], page, section.PageSettings, index, pages.Count);
                        writer.WriteAnnotations(page, targets[page]);
                    }
                }
                Writer.PdfDictionary pageLabels = new Writer.PdfDictionary(output);
                pageLabels.Elements["/Nums"] = labels;
                output.Internals.Catalog.Elements["/PageLabels"] = pageLabels;
                WriteViewerPreferences(output);
                // The writer's deflate streams lack their end marks (qpdf warns), so nothing is compressed.
                output.Options.NoCompression = true;
                output.Options.CompressContentStreams = false;
                output.Save(stream, false);
            }
        }

        private static Writer.PdfDictionary CreateLabel(Writer.PdfDocument output, PdfPageLabel label)
        {
            Writer.PdfDictionary dictionary = new Writer.PdfDictionary(output);
            if (label == null)
            {
                label = new PdfPageLabel();
            }
            string style = null;
            switch (label.NumberStyle)
            {
                case PdfNumberStyle.Numeric: style = "/D"; break;
                case PdfNumberStyle.LowerRoman: style = "/r"; break;
                case PdfNumberStyle.UpperRoman: style = "/R"; break;
                case PdfNumberStyle.LowerLatin: style = "/a"; break;
                case PdfNumberStyle.UpperLatin: style = "/A"; break;
            }
            if (style != null)
            {
                dictionary.Elements["/S"] = new Writer.PdfName(style);
            }
            if (!string.IsNullOrEmpty(label.Prefix))
            {
                dictionary.Elements["/P"] = new Writer.PdfString(label.Prefix);
            }
            if (label.StartNumber != 1)
            {
                dictionary.Elements["/St"] = new Writer.PdfInteger(label.StartNumber);
            }
            return dictionary;
        }

        private void WritePage(Writer.PdfPage target, PdfPage page, PdfPageSettings settings, int number, int count)
        {
            Writer.PdfDocument output = target.Owner;
            SizeF size = settings.GetActualSize();
            target.Width = XUnit.FromPoint(size.Width);
            target.Height = XUnit.FromPoint(size.Height);
            using (XGraphics graphics = XGraphics.FromPdfPage(target))
            {
                PdfRenderContext context = new PdfRenderContext { Graphics = graphics, PageNumber = number, PageCount = count };
                RenderStamps(context, true);
                if (page.HasGraphics)
                {
                    XGraphicsState state = graphics.Save();
                    graphics.TranslateTransform(settings.Margins.Left, settings.Margins.Top);
                    page.Graphics.Render(context);
                    graphics.Restore(state);
                    context.Alpha = 1;
                }
                RenderStamps(context, false);
            }
            int rotate = (int)settings.Rotate * 90;
            if (rotate != 0)
            {
                target.Elements.SetInteger("/Rotate", rotate);
            }
            PdfTransition transition = settings.GetTransition();
            if (transition != null)
            {
                Writer.PdfDictionary trans = new Writer.PdfDictionary(output);
                trans.Elements["/Type"] = new Writer.PdfName("/Trans");
                trans.Elements["/S"] = new Writer.PdfName("/" + transition.Style);
                trans.Elements["/D"] = new Writer.PdfReal(transition.Duration);
                target.Elements["/Trans"] = trans;
                if (transition.PageDuration > 0)
                {
                    target.Elements["/Dur"] = new Writer.PdfReal(transition.PageDuration);
                }
            }
        }

        private void RenderStamps(PdfRenderContext context, bool background)
        {
            foreach (PdfPageTemplateElement stamp in m_template.Stamps)
            {
                if (stamp.Background == background)
                {
                    XGraphicsState state = context.Graphics.Save();
                    context.Graphics.TranslateTransform(stamp.Location.X, stamp.Location.Y);
                    stamp.Graphics.Render(context);
                    context.Graphics.Restore(state);
                    context.Alpha = 1;
                }
            }
        }

        private void WriteViewerPreferences(Writer.PdfDocument output)
        {
            output.ViewerPreferences.HideToolbar = m_viewerPreferences.HideToolbar;
            output.ViewerPreferences.HideMenubar = m_viewerPreferences.HideMenubar;
            output.ViewerPreferences.HideWindowUI = m_viewerPreferences.HideWindowUI;
            output.ViewerPreferences.FitWindow = m_viewerPreferences.FitWindow;
            output.ViewerPreferences.CenterWindow = m_viewerPreferences.CenterWindow;
            switch (m_viewerPreferences.PageMode)
            {
                case PdfPageDisplayMode.DisplayOutlines: output.PageMode = Writer.PdfPageMode.UseOutlines; break;
                case PdfPageDisplayMode.DisplayThumbs: output.PageMode = Writer.PdfPageMode.UseThumbs; break;
                case PdfPageDisplayMode.DisplayFullScreen: output.PageMode = Writer.PdfPageMode.FullScreen; break;
                case PdfPageDisplayMode.DisplayOC: output.PageMode = Writer.PdfPageMode.UseOC; break;
                case PdfPageDisplayMode.DisplayAttachments: output.PageMode = Writer.PdfPageMode.UseAttachments; break;
            }
        }

        /// <summary>
        /// Closes the document; with <paramref name="completely"/> its pages are dropped too.
        /// </summary>
        public void Close(bool completely)
        {
            if (completely)
            {
                m_sections.Clear();
            }
        }

        public void Close()
        {
            Close(false);
        }

        public void Dispose()
        {
            Close(true);
        }
    }
}
