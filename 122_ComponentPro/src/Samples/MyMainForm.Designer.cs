using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
    public class MyMainForm : MainForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private IContainer components = null;

        private Button btnBrowse;
        private Label lbl;
        private TextBox txtFileName;

        public MyMainForm()
        {
            InitializeComponent();
            txtFileName.Text = CommonDataPath + @"\InvoiceTemplate.docx";
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            CreateControls();
            ShowVersions(false);
            this.btnGenerate.Text = "Show";
        }

        protected override void OnGenerate(object sender, EventArgs e)
        {
            var example = (GetDocumentFormatExample)_example;
            if (example == null)
                return;
            example.FileName = this.txtFileName.Text;
            base.OnGenerate(sender, e);
        }


        private void btnBrowse_Click(object sender, EventArgs e)
        {
            var d = new OpenFileDialog();
            d.FileName = this.txtFileName.Text;
            if (!string.IsNullOrWhiteSpace(d.FileName))
                d.InitialDirectory = System.IO.Path.GetDirectoryName(d.FileName);
            if (d.ShowDialog() == DialogResult.OK)
            {
                this.txtFileName.Text = d.FileName;
            }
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MyMainForm));
            this.btnBrowse = new Button();
            this.lbl = new Label();
            this.txtFileName = new TextBox();
            this.SuspendLayout();
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(465, 75);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(40, 22);
            this.btnBrowse.TabIndex = 5;
            this.btnBrowse.Text = "...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // lbl
            // 
            this.lbl.AutoSize = true;
            this.lbl.Location = new System.Drawing.Point(19, 78);
            this.lbl.Name = "lbl";
            this.lbl.Size = new System.Drawing.Size(107, 13);
            this.lbl.TabIndex = 6;
            this.lbl.Text = "Word document path";
            // 
            // txtFileName
            // 
            this.txtFileName.Location = new System.Drawing.Point(148, 76);
            this.txtFileName.Name = "txtFileName";
            this.txtFileName.Size = new System.Drawing.Size(311, 20);
            this.txtFileName.TabIndex = 7;
            // 
            // MyMainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(521, 173);
            this.Controls.Add(this.txtFileName);
            this.Controls.Add(this.lbl);
            this.Controls.Add(this.btnBrowse);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MyMainForm";
            this.Text = "Demo";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
