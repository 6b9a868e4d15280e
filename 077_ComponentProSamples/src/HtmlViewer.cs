/*
 * A form that shows an HTML fragment in a WebBrowser. It first loads a blank page, and once that
 * document completes it writes the fragment into the body.
 */
using System;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
	public partial class HtmlViewer : Form
	{
		string _content;

		public HtmlViewer()
		{
			InitializeComponent();
		}

		public HtmlViewer(string content)
		{
			_content = content;
			InitializeComponent();
			// Document.Body exists only after a page has loaded, so the content is written from
			// DocumentCompleted instead of here.
			code.Url = new Uri("about:empty");
			code.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(code_DocumentCompleted);
		}

		void code_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			code.Document.Body.InnerHtml = "<body><head><style>body{font: 15px Calibri,Arial;line-height:1.5}</style>"
					+ _content + "</body>";
		}
	}
}
