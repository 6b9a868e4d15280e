/*
 * Shows an HTML fragment in a maximized window. It loads a blank page and, once that load
 * completes, replaces the body's markup with a small style block followed by the fragment.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
    public class HtmlViewer : Form
    {
        private string _content;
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
            // Markup can only be set once a document exists, so a blank page loads first and the
            // handler fills it when loading ends.
            code.Url = new Uri("about:empty");
            code.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(code_DocumentCompleted);
        }

        private void code_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            code.Document.Body.InnerHtml = @"<body><head><style>body{font: 15px Calibri,Arial;line-height:1.5}</style>" + _content + "</body>";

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
