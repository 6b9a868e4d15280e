/*
 * Shows an HTML fragment in a maximized window that is filled by a docked WebBrowser control. The
 * content-taking constructor stores the fragment and starts a navigation. When the browser reports
 * the document complete, the body is replaced with a small style block followed by the stored
 * content.
 */
using System;
using System.Windows.Forms;
namespace ComponentPro.Samples
{
    /// <summary>
    /// Summary description for HtmlViewer.
    /// </summary>
    public class HtmlViewer : Form
    {
        private string _content;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.WebBrowser code;

        public HtmlViewer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public HtmlViewer(string content) { 
            _content = content;
            InitializeComponent();
            // The body can only be written once a document exists, so the content waits in
            // _content until DocumentCompleted fires.
            code.Url = new Uri("about:empty");
            code.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(code_DocumentCompleted);
           
        } 
        void code_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Runs on every DocumentCompleted and overwrites the whole body each time, so it does
            // not build up repeated content.
            code.Document.Body.InnerHtml = "<body><head><style>body{font: 15px Calibri,Arial;line-height:1.5}</style>" + _content + "</body>";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
