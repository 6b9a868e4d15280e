/*
 * Shows an HTML fragment in a maximized form that is filled by a WebBrowser control. The content
 * constructor points the browser at a blank page and, once that load completes, writes the stored
 * fragment behind a small style block into the page body.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml.XPath;

namespace ComponentPro.Samples
{
    public class HtmlViewer : System.Windows.Forms.Form
    {
        private string _content;
        #region Constructors
        /// <summary>
        /// Leaves the browser without content; only the other constructor hooks up the writing of
        /// the document.
        /// </summary>
        public HtmlViewer()
        {
            InitializeComponent();
        }

        public HtmlViewer(string content)
        {
            _content = content;
            InitializeComponent();

            // Clear the document so we get a document we can
            // write into to get the desired contents
            code.Url = new Uri("about:empty");
            // The body can only be written once the blank document exists, so the write waits for
            // DocumentCompleted. Each time that event fires, the body is replaced again.
            code.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(code_DocumentCompleted);
        }

        void code_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            code.Document.Body.InnerHtml = "<body><head><style>body{font: 15px Calibri,Arial;line-height:1.5}</style>" + _content + "</body>";
        }
        #endregion
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.WebBrowser code;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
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
