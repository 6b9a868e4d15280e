/*
 * Shows an HTML fragment in a browser control. It loads a blank page, and once that page has
 * loaded it writes the fragment into the page body with a fixed font style.
 */
using System;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
	public partial class HtmlViewer : Form
	{
		string _content;
		public HtmlViewer( )
		{
			InitializeComponent( );
		}

		public HtmlViewer( string content )
		{
			_content = content;
			InitializeComponent( );

			// The body can only be filled once a document exists, so the content waits for this
			// load to complete.
			code.Url = new Uri("about:empty");
			code.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(code_DocumentCompleted);
		}

		void code_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			code.Document.Body.InnerHtml =	@"<body><head><style>body{font: 15px Calibri,Arial;line-height:1.5}</style>" + _content + "</body>";
		}
	}
}
