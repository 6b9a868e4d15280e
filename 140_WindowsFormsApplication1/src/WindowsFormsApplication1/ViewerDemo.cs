/*
 * Loads pdf-sample.pdf from the application's base directory into the viewer at construction and
 * shows its thumbnails. Keys pressed in the viewer are mapped to searching with the navigator's
 * search box text (F5 forward, F6 backward) and to toggling the thumbnails (F7). Errors reported
 * through DataError appear in a message box.
 */
using System;
using System.Windows.Forms;
using ComponentPro.Documents;
using ComponentPro.Windows.UI;

namespace WindowsFormsApplication1
{
    public partial class ViewerDemo : Form
    {
        public ViewerDemo()
        {
            InitializeComponent();
            _pdfViewer1.LoadDocument(AppDomain.CurrentDomain.BaseDirectory + @"pdf-sample.pdf");
            _pdfViewer1.ShowThubnails();
            _pdfViewer1.DocumentLoaded += new EventHandler(radPdfViewer1_DocumentLoaded);
            _pdfViewer1.DataError += new PdfExceptionEventHandler(PdfViewer1OnDataError);
            _pdfViewer1.KeyDown += PdfViewerOnKeyDown;
        }

        private void PdfViewer1OnDataError(object sender, PdfExceptionEventArgs args)
        {
            MessageBox.Show(args.Exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void radPdfViewer1_DocumentLoaded(object sender, EventArgs e)
        {
        }

        protected void PdfViewerOnKeyDown(object sender, KeyEventArgs e)
        {
            base.OnKeyDown(e);

            SearchResult result;
            // KeyData includes modifier flags, so Shift+F5 or Ctrl+F5 matches no case and does
            // nothing.
            switch (e.KeyData)
            {
                case Keys.F5:
                    // A null Result means no match was found, and the current selection is then
                    // left unchanged.
                    result = _pdfViewer1.PdfViewerElement.Find(pdfCommandBar1.SearchTextBox.Text);
                    if (result.Result != null)
                    {
                        _pdfViewer1.Select(result);
                    }
                    break;

                case Keys.F6:
                    result = _pdfViewer1.PdfViewerElement.FindPrevious(pdfCommandBar1.SearchTextBox.Text);
                    if (result.Result != null)
                    {
                        _pdfViewer1.Select(result);
                    }
                    break;

                case Keys.F7:
                    // Each F7 press flips the current state, so repeated presses alternate between
                    // showing and hiding the thumbnails.
                    _pdfViewer1.ThumbnailsVisible = !_pdfViewer1.ThumbnailsVisible;
                    break;
            }
        }
    }
}
