/*
 * Form for the form-filling example. Two radio buttons choose between building a new form and
 * filling the last one built. Generate passes that choice and the previous output path to the
 * example before running it.
 */
using ComponentPro.Word;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
    public class MyMainForm : MainForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RadioButton rbtCreateForm;
        private System.Windows.Forms.RadioButton rbtUpdateForm;

        public MyMainForm()
        {
            InitializeComponent();

            // Fill stays disabled until the first Generate.
            rbtCreateForm.Checked = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Runs after InitializeComponent has set the 521 by 194 client size that
            // CreateControls measures from.
            CreateControls();
        }

        protected override void OnGenerate(object sender, EventArgs e)
        {
            FormFillingExample ffe = (FormFillingExample)_example;
            if (ffe == null)
                return;
            ffe.UpdateForm = rbtUpdateForm.Checked;
            ffe.OutputFileName = OutputFile;
            base.OnGenerate(sender, e);
            // Enabled once the base returns, whether or not Execute succeeded, because the base
            // catches its errors.
            rbtUpdateForm.Enabled = true;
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
            this.rbtCreateForm = new System.Windows.Forms.RadioButton();
            this.rbtUpdateForm = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // rbtCreateForm
            // 
            this.rbtCreateForm.AutoSize = true;
            this.rbtCreateForm.Location = new System.Drawing.Point(16, 87);
            this.rbtCreateForm.Name = "rbtCreateForm";
            this.rbtCreateForm.Size = new System.Drawing.Size(82, 17);
            this.rbtCreateForm.TabIndex = 7;
            this.rbtCreateForm.TabStop = true;
            this.rbtCreateForm.Text = "Create Form";
            this.rbtCreateForm.UseVisualStyleBackColor = true;
            // 
            // rbtUpdateForm
            // 
            this.rbtUpdateForm.AutoSize = true;
            this.rbtUpdateForm.Enabled = false;
            this.rbtUpdateForm.Location = new System.Drawing.Point(16, 120);
            this.rbtUpdateForm.Name = "rbtUpdateForm";
            this.rbtUpdateForm.Size = new System.Drawing.Size(63, 17);
            this.rbtUpdateForm.TabIndex = 8;
            this.rbtUpdateForm.TabStop = true;
            this.rbtUpdateForm.Text = "Fill Form";
            this.rbtUpdateForm.UseVisualStyleBackColor = true;
            // 
            // MyMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(521, 194);
            this.Controls.Add(this.rbtUpdateForm);
            this.Controls.Add(this.rbtCreateForm);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MyMainForm";
            this.Text = "Demo";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
