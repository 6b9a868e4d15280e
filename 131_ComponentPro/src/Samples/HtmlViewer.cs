namespace ComponentPro.Samples
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Html viewer
    /// </summary>
    public class HtmlViewer : Form
    {
        private string _content;
        private IContainer components;
        private WebBrowser code;

        /// <summary>
        /// Constructor
        /// </summary>
        public HtmlViewer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="content"></param>
        public HtmlViewer(string content)
        {
            _content = content;
            InitializeComponent();

            // A navigation is started here so DocumentCompleted fires and the body can be filled
            // once a document exists.
            code.Url = new Uri("about:empty");
            code.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(code_DocumentCompleted);
        }

        // This is a work around for the issue on the web browser control. Inner html and such do not trigger the page loaded, not sure if
        // is a control issue or a trust issue.
        private void code_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // The content is written only after the document has loaded, since setting the body
            // earlier has no target; the inline style sets the font for all of the description
            // text.
            code.Document.Body.InnerHtml = "<body><head><style>body{font: 15px Calibri,Arial;line-height:1.5}</style>" + _content + "</body>";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null here because InitializeComponent never assigns it, so the
            // check keeps this from throwing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HtmlViewer));
            this.code = new WebBrowser();
            this.SuspendLayout();
            // 
            // code
            // 
            this.code.Dock = DockStyle.Fill;
            this.code.Location = new Point(0, 0);
            this.code.MinimumSize = new Size(20, 20);
            this.code.Name = "code";
            this.code.Size = new Size(621, 524);
            this.code.TabIndex = 0;
            // 
            // HtmlViewer
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(621, 524);
            this.Controls.Add(this.code);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "HtmlViewer";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "HtmlViewer";
            this.WindowState = FormWindowState.Maximized;
            this.ResumeLayout(false);
        }
    }
}
