using System;
using System.Diagnostics;

namespace ExcelExampleExplorer.Examples.Conversion
{
    /// <summary>
    /// Summary description for Worksheet to Image
    /// </summary>
    public class Worksheet_to_Image : ExampleControlBase
    {
        public Worksheet_to_Image()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }
        /// <summary>
        /// Opens the WorkbookToImage folder, two levels above the samples directory, in the shell.
        /// Process.Start throws if that path does not exist.
        /// </summary>
        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            Process.Start(Util.SamplesDir + "\\..\\..\\WorkbookToImage");
        }
        public override string GenerateButtonText
        {
            get { return "Open Folder"; }
        }
        /// <summary>
        /// The drop-down is hidden because this example saves no workbook, so there is no version
        /// to pick.
        /// </summary>
        public override bool ShowExcelVersionDropDown
        {
            get
            {
                return false;
            }
        }
        public override string Title
        {
            get { return "Workbook to Image Solution"; }
        }

        public override string Description
        {
            get { return "This will navigate you to the WorkbookToImage sample project."; }
        }

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // InitializeComponent never assigns components, so it stays null and the call is
                // skipped.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Worksheet_to_Image
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Worksheet_to_Image";
            this.Size = new System.Drawing.Size(455, 89);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion
    }
}
