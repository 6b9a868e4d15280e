/*
 * Shows an HTML fragment in a maximized window filled by a WebBrowser control. The content
 * constructor stores the fragment and loads a blank page. Once that page finishes loading, the
 * handler writes a small style block plus the fragment into its body. The parameterless
 * constructor shows nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
	public class HtmlViewer : System.Windows.Forms.Form
	{
		private string _content;
		private System.Windows.Forms.WebBrowser code;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public HtmlViewer()
		{
			InitializeComponent();
		}

		public HtmlViewer( string content )
		{
			_content = content;
			InitializeComponent();
			// The fragment is not written here but in the DocumentCompleted handler, after this
			// blank page has loaded and Document.Body exists.
			this.code.Url = new System.Uri("about:empty");        
			this.code.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(code_DocumentCompleted);
		}       

		private void code_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			this.code.Document.Body.InnerHtml = "<body><head><style>body{font: 15px Calibri,Arial;line-height:1.5}</style>" + _content + "</body>";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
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
		#endregion
	}
}
