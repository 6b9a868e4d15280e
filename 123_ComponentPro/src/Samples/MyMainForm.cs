/*
 * Adds the HTML source choices to the sample window: a file path with a browse button, a URL box
 * and a rich-text box for pasted HTML, each picked by a radio button. Before handing Generate to
 * the base form, it copies the active box into the example's Value and sets Type to 0, 1 or 2 to
 * match. The shared controls are built in OnLoad, after this form's own size is set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;


namespace ComponentPro.Samples
{
    public class MyMainForm : MainForm
	{
        private IContainer components;
        private Button btnBrowse;
        private TextBox txtFileName;
        private RadioButton rbtHtmlFile;
        private RadioButton rbtUrl;
        private TextBox txtUrl;
        private RadioButton rbtHtmlContent;
        private RichTextBox txtContent;

        public MyMainForm()
	    {
	        InitializeComponent();
	        rbtHtmlFile.Checked = true;
	    }

        protected override void OnLoad(EventArgs e)
	    {
	        base.OnLoad(e);
	        // Runs after InitializeComponent has set the 521x386 client size, which CreateControls
	        // uses for its layout.
	        CreateControls();
	    }

	    protected override void OnGenerate(object sender, EventArgs e)
	    {
            // The cast gives null only when no example was created, and then Generate does
            // nothing.
            var example = (HTMLtoDOCExample)_example;
            if (example == null)
                return;
            if (rbtUrl.Checked)
            {
                example.Value = txtUrl.Text;
                example.Type = 1;
            }
            else if (rbtHtmlFile.Checked)
            {
                example.Value = txtFileName.Text;
                example.Type = 0;
            }
            else
            {
                example.Value = txtContent.Text;
                example.Type = 2;
            }
            base.OnGenerate(sender, e);
        }

        /// <summary>
        /// Shared by all three radio buttons. It reads every button's state instead of the
        /// sender's, so the enabled boxes are correct whichever button raised the event.
        /// </summary>
        private void rbtHtmlFile_CheckedChanged(object sender, EventArgs e)
        {
            txtFileName.Enabled = rbtHtmlFile.Checked;
            btnBrowse.Enabled = rbtHtmlFile.Checked;
            txtUrl.Enabled = rbtUrl.Checked;
            txtContent.Enabled = rbtHtmlContent.Checked;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            var fd = new OpenFileDialog();
            fd.Filter = "HTML files (*.html)|*.html|HTM files (*.htm)|*.htm";
            fd.FileName = txtFileName.Text;
            if (fd.ShowDialog() == DialogResult.OK)
            {
                txtFileName.Text = fd.FileName;
            }
        }



		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if ( disposing && (components != null) )
			{
				components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MyMainForm));
            this.txtContent = new System.Windows.Forms.RichTextBox();
            this.rbtHtmlContent = new System.Windows.Forms.RadioButton();
            this.txtUrl = new System.Windows.Forms.TextBox();
            this.rbtUrl = new System.Windows.Forms.RadioButton();
            this.rbtHtmlFile = new System.Windows.Forms.RadioButton();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.txtFileName = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // txtContent
            // 
            this.txtContent.Enabled = false;
            this.txtContent.Location = new System.Drawing.Point(128, 161);
            this.txtContent.Margin = new System.Windows.Forms.Padding(2);
            this.txtContent.Name = "txtContent";
            this.txtContent.Size = new System.Drawing.Size(357, 152);
            this.txtContent.TabIndex = 13;
            this.txtContent.Text = "";
            // 
            // rbtHtmlContent
            // 
            this.rbtHtmlContent.AutoSize = true;
            this.rbtHtmlContent.Location = new System.Drawing.Point(26, 161);
            this.rbtHtmlContent.Margin = new System.Windows.Forms.Padding(2);
            this.rbtHtmlContent.Name = "rbtHtmlContent";
            this.rbtHtmlContent.Size = new System.Drawing.Size(98, 17);
            this.rbtHtmlContent.TabIndex = 12;
            this.rbtHtmlContent.Text = "HTML Content:";
            this.rbtHtmlContent.UseVisualStyleBackColor = true;
            this.rbtHtmlContent.CheckedChanged += new System.EventHandler(this.rbtHtmlFile_CheckedChanged);
            // 
            // txtUrl
            // 
            this.txtUrl.Enabled = false;
            this.txtUrl.Location = new System.Drawing.Point(128, 122);
            this.txtUrl.Margin = new System.Windows.Forms.Padding(2);
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.Size = new System.Drawing.Size(357, 20);
            this.txtUrl.TabIndex = 11;
            // 
            // rbtUrl
            // 
            this.rbtUrl.AutoSize = true;
            this.rbtUrl.Location = new System.Drawing.Point(26, 122);
            this.rbtUrl.Margin = new System.Windows.Forms.Padding(2);
            this.rbtUrl.Name = "rbtUrl";
            this.rbtUrl.Size = new System.Drawing.Size(50, 17);
            this.rbtUrl.TabIndex = 10;
            this.rbtUrl.Text = "URL:";
            this.rbtUrl.UseVisualStyleBackColor = true;
            this.rbtUrl.CheckedChanged += new System.EventHandler(this.rbtHtmlFile_CheckedChanged);
            // 
            // rbtHtmlFile
            // 
            this.rbtHtmlFile.AutoSize = true;
            this.rbtHtmlFile.Checked = true;
            this.rbtHtmlFile.Location = new System.Drawing.Point(26, 84);
            this.rbtHtmlFile.Margin = new System.Windows.Forms.Padding(2);
            this.rbtHtmlFile.Name = "rbtHtmlFile";
            this.rbtHtmlFile.Size = new System.Drawing.Size(77, 17);
            this.rbtHtmlFile.TabIndex = 9;
            this.rbtHtmlFile.TabStop = true;
            this.rbtHtmlFile.Text = "HTML File:";
            this.rbtHtmlFile.UseVisualStyleBackColor = true;
            this.rbtHtmlFile.CheckedChanged += new System.EventHandler(this.rbtHtmlFile_CheckedChanged);
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(460, 82);
            this.btnBrowse.Margin = new System.Windows.Forms.Padding(2);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(25, 21);
            this.btnBrowse.TabIndex = 8;
            this.btnBrowse.Text = "...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // txtFileName
            // 
            this.txtFileName.Location = new System.Drawing.Point(128, 83);
            this.txtFileName.Margin = new System.Windows.Forms.Padding(2);
            this.txtFileName.Name = "txtFileName";
            this.txtFileName.Size = new System.Drawing.Size(326, 20);
            this.txtFileName.TabIndex = 7;
            // 
            // MyMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(521, 386);
            this.Controls.Add(this.txtContent);
            this.Controls.Add(this.rbtHtmlContent);
            this.Controls.Add(this.txtFileName);
            this.Controls.Add(this.txtUrl);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.rbtUrl);
            this.Controls.Add(this.rbtHtmlFile);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MyMainForm";
            this.Text = "Demo";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
