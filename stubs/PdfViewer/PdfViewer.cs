// Stand-in for the ComponentPro.PdfViewer WinForms controls (ComponentPro.Windows.UI.PdfViewer and
// PdfViewerNavigator), which no part holds. A viewer is a renderer, so this plain stand-in does not draw the pages:
// it shows the text of each page, read through the PDF unit, lists the pages as thumbnails, and finds the
// navigator's search text forwards and backwards. Only the members program 140 calls are here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ComponentPro.Documents;
using ComponentPro.Pdf;

namespace ComponentPro.Windows.UI
{
    public enum ReadingMode
    {
        Continuous = 0,
        OnePageAtATime = 1
    }

    public class PdfExceptionEventArgs : EventArgs
    {
        public PdfExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    public delegate void PdfExceptionEventHandler(object sender, PdfExceptionEventArgs args);

    /// <summary>
    /// The designer's view of a control's root element.
    /// </summary>
    public class RootElement
    {
        public Rectangle ControlBounds { get; set; }

        public Color ForeColor { get; set; }

        public string ScreenTip { get; set; }
    }

    /// <summary>
    /// Finds text in the viewer's text, from the last match on.
    /// </summary>
    public class PdfViewerElement
    {
        private readonly PdfViewer m_viewer;
        private int m_position = -1;
        private int m_length;

        internal PdfViewerElement(PdfViewer viewer)
        {
            m_viewer = viewer;
        }

        internal void Reset()
        {
            m_position = -1;
            m_length = 0;
        }

        /// <summary>
        /// The next match after the last one (case-insensitive), wrapping to the start.
        /// </summary>
        public SearchResult Find(string text)
        {
            return Search(text, true);
        }

        /// <summary>
        /// The match before the last one, wrapping to the end.
        /// </summary>
        public SearchResult FindPrevious(string text)
        {
            return Search(text, false);
        }

        private SearchResult Search(string text, bool forward)
        {
            string content = m_viewer.Text;
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(content))
            {
                return new SearchResult(null);
            }
            int index;
            if (forward)
            {
                int from = m_position < 0 ? 0 : m_position + Math.Max(m_length, 1);
                index = from < content.Length ? content.IndexOf(text, from, StringComparison.CurrentCultureIgnoreCase) : -1;
                if (index < 0)
                {
                    index = content.IndexOf(text, StringComparison.CurrentCultureIgnoreCase);
                }
            }
            else
            {
                int from = m_position < 0 ? content.Length - 1 : m_position - 1;
                index = from >= 0 ? content.LastIndexOf(text, from, StringComparison.CurrentCultureIgnoreCase) : -1;
                if (index < 0)
                {
                    index = content.LastIndexOf(text, StringComparison.CurrentCultureIgnoreCase);
                }
            }
            if (index < 0)
            {
                return new SearchResult(null);
            }
            m_position = index;
            m_length = text.Length;
            return new SearchResult(new TextRange(m_viewer.GetPageNumber(index), index, text.Length));
        }
    }

    /// <summary>
    /// Shows the text of a PDF document's pages, with a list of the pages beside it.
    /// </summary>
    public class PdfViewer : UserControl, ISupportInitialize
    {
        private readonly RichTextBox m_text = new RichTextBox();
        private readonly ListBox m_thumbnails = new ListBox();
        private readonly List<int> m_pageStarts = new List<int>();
        private readonly RootElement m_rootElement = new RootElement();
        private readonly PdfViewerElement m_element;
        private string m_pendingPath;

        public event EventHandler DocumentLoaded;

        public event PdfExceptionEventHandler DataError;

        public PdfViewer()
        {
            m_element = new PdfViewerElement(this);
            m_text.ReadOnly = true;
            m_text.HideSelection = false;
            m_text.Dock = DockStyle.Fill;
            m_text.KeyDown += (sender, e) => OnKeyDown(e);
            m_thumbnails.Dock = DockStyle.Left;
            m_thumbnails.Width = 120;
            m_thumbnails.Visible = false;
            m_thumbnails.KeyDown += (sender, e) => OnKeyDown(e);
            m_thumbnails.SelectedIndexChanged += (sender, e) => GoToPage(m_thumbnails.SelectedIndex);
            Controls.Add(m_text);
            Controls.Add(m_thumbnails);
        }

        public bool EnableGestures { get; set; }

        public bool EnableKeyMap { get; set; }

        public bool EnableTheming { get; set; }

        public ReadingMode ReadingMode { get; set; }

        public float ThumbnailsScaleFactor { get; set; }

        public bool UseCompatibleTextRendering { get; set; }

        public RootElement RootElement
        {
            get { return m_rootElement; }
        }

        public PdfViewerElement PdfViewerElement
        {
            get { return m_element; }
        }

        /// <summary>
        /// The text shown: the pages' text, each page under a "Page n" line.
        /// </summary>
        public override string Text
        {
            get { return m_text.Text; }
            set { }
        }

        public bool ThumbnailsVisible
        {
            get { return m_thumbnails.Visible; }
            set { m_thumbnails.Visible = value; }
        }

        /// <summary>
        /// The text selected by <see cref="Select(SearchResult)"/>.
        /// </summary>
        public string SelectedText
        {
            get { return m_text.SelectedText; }
        }

        public void ShowThubnails()
        {
            ThumbnailsVisible = true;
        }

        /// <summary>
        /// Loads the document once the control is shown; then DocumentLoaded, or DataError on a failure.
        /// </summary>
        public void LoadDocument(string path)
        {
            m_pendingPath = path;
            if (IsHandleCreated)
            {
                LoadPending();
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            LoadPending();
        }

        private void LoadPending()
        {
            string path = m_pendingPath;
            if (path == null)
            {
                return;
            }
            m_pendingPath = null;
            try
            {
                StringBuilder text = new StringBuilder();
                m_pageStarts.Clear();
                m_thumbnails.Items.Clear();
                using (PdfImportedDocument document = new PdfImportedDocument(path))
                {
                    for (int i = 0; i < document.Pages.Count; i++)
                    {
                        m_pageStarts.Add(text.Length);
                        m_thumbnails.Items.Add("Page " + (i + 1));
                        text.Append("Page " + (i + 1) + "\n\n");
                        text.Append(document.Pages[i].ExtractText().Replace("\r\n", "\n"));
                        text.Append("\n");
                    }
                }
                m_text.Text = text.ToString();
                m_element.Reset();
                if (DocumentLoaded != null)
                {
                    DocumentLoaded(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                if (DataError == null)
                {
                    throw;
                }
                DataError(this, new PdfExceptionEventArgs(ex));
            }
        }

        internal int GetPageNumber(int position)
        {
            int page = 0;
            while (page < m_pageStarts.Count && m_pageStarts[page] <= position)
            {
                page++;
            }
            return page;
        }

        private void GoToPage(int index)
        {
            if (index >= 0 && index < m_pageStarts.Count)
            {
                m_text.Select(m_pageStarts[index], 0);
                m_text.ScrollToCaret();
            }
        }

        /// <summary>
        /// Selects the match and scrolls to it.
        /// </summary>
        public void Select(SearchResult result)
        {
            if (result == null || result.Result == null)
            {
                return;
            }
            m_text.Select(result.Result.Start, result.Result.Length);
            m_text.ScrollToCaret();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>
    /// The tool bar of a viewer: a search box.
    /// </summary>
    public class PdfViewerNavigator : UserControl, ISupportInitialize
    {
        private readonly TextBox m_searchTextBox = new TextBox();
        private readonly RootElement m_rootElement = new RootElement();

        public PdfViewerNavigator()
        {
            Label label = new Label { Text = "Find (F5 next, F6 previous, F7 thumbnails):", AutoSize = true, Dock = DockStyle.Left };
            m_searchTextBox.Dock = DockStyle.Fill;
            Controls.Add(m_searchTextBox);
            Controls.Add(label);
        }

        public PdfViewer AssociatedViewer { get; set; }

        public Size DragSize { get; set; }

        public bool EnableKeyMap { get; set; }

        public bool EnableTheming { get; set; }

        public RootElement RootElement
        {
            get { return m_rootElement; }
        }

        public TextBox SearchTextBox
        {
            get { return m_searchTextBox; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
