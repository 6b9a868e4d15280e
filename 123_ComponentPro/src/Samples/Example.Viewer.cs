/*
 * Shows HTML text in a maximized dialog that holds a docked WebBrowser. The constructor that takes
 * content navigates to a blank page. When that load completes, it writes the stored text into the
 * page body behind a fixed font style. The parameterless constructor only builds the controls.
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

        private IContainer components;
        private WebBrowser code;


        public HtmlViewer()
        {
            InitializeComponent();
        }

        public HtmlViewer(string content)
        {
            _content = content;
            InitializeComponent();
            code.Url = new Uri("about:empty");
            code.DocumentCompleted += code_DocumentCompleted;
        }

        /// <summary>
        /// Runs after each completed navigation and replaces the whole body, so the text can appear
        /// only once the blank page has loaded.
        /// </summary>
        void code_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            code.Document.Body.InnerHtml = "<body><head><style>body{font: 15px Calibri,Arial;line-height:1.5}</style>" + _content + "</body>";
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HtmlViewer));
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
