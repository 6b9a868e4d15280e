/*
 * Shows an HTML fragment in a docked browser control. The content constructor keeps the text and
 * navigates to a blank page. Once that page finishes loading, it writes the content into the page
 * body under a fixed font style.
 */
using System;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
    public partial class HtmlViewer : Form
    {
        private String _content;
        public HtmlViewer()
        { 
            this.InitializeComponent();
        }

        public HtmlViewer(String content)
        {
            this._content = content;
            this.InitializeComponent();
            // The document body only exists after navigation completes, so the content is injected
            // in DocumentCompleted rather than here.
            code.Url = new Uri("about:empty");
            code.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.code_DocumentCompleted);
        }

        private void code_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            code.Document.Body.InnerHtml = "<body><head><style>body{font: 15px Calibri,Arial;line-height:1.5}</style>" + this._content + "</body>";
        }
        
    }
}
