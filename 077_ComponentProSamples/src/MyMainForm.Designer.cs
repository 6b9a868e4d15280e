using System;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
    public partial class MyMainForm : MainForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtSecondFileName;
        private System.Windows.Forms.Button btnDestBrowse;
        private System.Windows.Forms.Button btnSource;
        private System.Windows.Forms.TextBox txtFirstFileName;
        private System.Windows.Forms.Label label2;

        public MyMainForm()
        {
            InitializeComponent();
            txtFirstFileName.Text = CommonDataPath + "\\Test Document.doc";
            txtSecondFileName.Text = CommonDataPath + "\\Test Document 2.docx";
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            CreateControls();
        }

		protected override void OnGenerate(object sender, EventArgs e)
		{
			var example = (AppendDocumentExample)_example;
			if (example == null)
				return;
			example.FirstFileName = txtSecondFileName.Text;
			example.SecondFileName = txtFirstFileName.Text;
			base.OnGenerate(sender, e);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MyMainForm));
            this.label1 = new System.Windows.Forms.Label();
            this.txtSecondFileName = new System.Windows.Forms.TextBox();
            this.btnDestBrowse = new System.Windows.Forms.Button();
            this.btnSource = new System.Windows.Forms.Button();
            this.txtFirstFileName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 77);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(107, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "First Word Document";
            //
            // txtSecondFileName
            //
            this.txtSecondFileName.Location = new System.Drawing.Point(196, 77);
            this.txtSecondFileName.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.txtSecondFileName.Name = "txtDestFileName";
            this.txtSecondFileName.Size = new System.Drawing.Size(234, 20);
            this.txtSecondFileName.TabIndex = 4;
            //
            // btnDestBrowse
            //
            this.btnDestBrowse.Location = new System.Drawing.Point(434, 78);
            this.btnDestBrowse.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.btnDestBrowse.Name = "btnDestBrowse";
            this.btnDestBrowse.Size = new System.Drawing.Size(21, 19);
            this.btnDestBrowse.TabIndex = 5;
            this.btnDestBrowse.Text = "...";
            this.btnDestBrowse.UseVisualStyleBackColor = true;
            this.btnDestBrowse.Click += new System.EventHandler(this.btnBrowseSecond_Click);
            //
            // btnSource
            //
            this.btnSource.Location = new System.Drawing.Point(434, 113);
            this.btnSource.Margin = new System.Windows.Forms.Padding(2);
            this.btnSource.Name = "btnSource";
            this.btnSource.Size = new System.Drawing.Size(21, 19);
            this.btnSource.TabIndex = 9;
            this.btnSource.Text = "...";
            this.btnSource.UseVisualStyleBackColor = true;
            this.btnSource.Click += new System.EventHandler(this.btnSource_Click);
            //
            // txtFirstFileName
            //
            this.txtFirstFileName.Location = new System.Drawing.Point(196, 112);
            this.txtFirstFileName.Margin = new System.Windows.Forms.Padding(2);
            this.txtFirstFileName.Name = "txtSourceFileName";
            this.txtFirstFileName.Size = new System.Drawing.Size(234, 20);
            this.txtFirstFileName.TabIndex = 8;
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 112);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(178, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Second Word document to combine";
            //
            // MyMainForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(521, 253);
            this.Controls.Add(this.btnSource);
            this.Controls.Add(this.txtFirstFileName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnDestBrowse);
            this.Controls.Add(this.txtSecondFileName);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Demo";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
