using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
	/// <summary>
	/// A window to display HTML codes
	/// </summary>
    public class HtmlViewer : Form
    {
		private string _content;

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.WebBrowser code;

		/// <summary>
		/// Initializes a new HTML viewer window
		/// </summary>
		public HtmlViewer()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Initializes a new HTML viewer window with available HTML content
		/// </summary>
		public HtmlViewer(string content)
		{
			_content = content;
			InitializeComponent();
			// The handler is attached after Url is set; the content is only written once a
			// DocumentCompleted event fires.
			code.Url = new Uri("about:empty");
			code.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(code_DocumentCompleted);
		}

		private void code_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			// Content is inserted as raw HTML, so the description must already be valid markup;
			// nothing is escaped.
			code.Document.Body.InnerHtml = "<body><head><style>body{font: 15px Calibri,Arial;line-height:1.5}</style>" + _content + "</body>";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// components is never assigned in InitializeComponent, so this branch only runs if
			// something else fills it.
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
