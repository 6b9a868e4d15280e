using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
    public class HtmlViewer : Form
    {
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
            code.Url = new System.Uri("about:empty");
            code.DocumentCompleted += code_DocumentCompleted;
        }

        private string _content;

        void code_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            code.Document.Body.InnerHtml = "<body><head><style>body{font: 15px Calibri,Arial;line-height:1.5}</style>" + _content + "</body>";
        }

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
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
