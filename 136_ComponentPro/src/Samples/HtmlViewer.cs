/*
 * Shows a string of HTML in a maximized window whose browser control fills the form.
 */
using System;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
	public class HtmlViewer : Form
	{
		string _content;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.WebBrowser code;

		public HtmlViewer()
		{
			InitializeComponent();
		}

		public HtmlViewer(string content)
		{
            _content = content;
			InitializeComponent();
			// Loading a blank page first gives the browser a document, because the content can
			// only be written into its body once that load completes, in the handler hooked up
			// below.
			this.code.Url = new System.Uri("about:empty");
			this.code.DocumentCompleted +=
				new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(code_DocumentCompleted);
		}

		private void code_DocumentCompleted(object sender,
			System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            this.code.Document.Body.InnerHtml = "<body><head><style>body{font: 15px Calibri,Arial;line-height:1.5}</style>" + _content + "</body>";
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HtmlViewer));
			this.code = new System.Windows.Forms.WebBrowser();
			this.SuspendLayout();
			//
			// code
			//
			this.code.Dock = System.Windows.Forms.DockStyle.Fill;
			this.code.Location = new System.Drawing.Point(0, 0);
			this.code.MinimumSize = new System.Drawing.Size(20, 20);
			this.code.Name = "code";
			this.code.Size = new System.Drawing.Size(621, 524);
			this.code.TabIndex = 0;
			//
			// HtmlViewer
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(621, 524);
			this.Controls.Add(this.code);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "HtmlViewer";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "HtmlViewer";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout(false);
		}
    }
}
