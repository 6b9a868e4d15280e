/*
 * Form that shows HTML text in a docked browser control. The content-taking constructor writes
 * that text into the page once the first blank page finishes loading.
 */
using System;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
    public partial class HtmlViewer : Form
    {
        private string _content;

        public HtmlViewer()
        {
            InitializeComponent();
        }

        public HtmlViewer(string content)
        {
            _content = content;
            InitializeComponent();

            // Loads a blank page so DocumentCompleted fires and the body exists before it is
            // filled.
            code.Url = new Uri("about:empty");
            code.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(code_DocumentCompleted);
        }

        void code_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            code.Document.Body.InnerHtml = "<body><head><style>body{font: 15px Calibri,Arial;line-height:1.5}</style>" + _content + "</body>";
        }
    }
}
