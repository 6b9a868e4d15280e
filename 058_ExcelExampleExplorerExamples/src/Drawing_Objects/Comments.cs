#region Namespaces

using System;
using System.ComponentModel;
using System.Drawing;
using ComponentPro.Excel;

#endregion

namespace ExcelExampleExplorer.Examples.Drawing_Objects
{
    /// <summary>
    /// Summary description for Comments
    /// </summary>
    public class Comments : ExampleControlBase
    {
        #region Constructors

        public Comments()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a sheet with bold text in B2 that carries a cell comment, then saves in the
        /// chosen format.
        /// </summary>
        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            WorkbookManager workbookManager = new WorkbookManager();

            Workbook workbook = workbookManager.Workbooks.Add();
            Worksheet sheet = workbook.Worksheets[0];

            // Adding text "Hello World" to cell B2.
            IRange cell = sheet["B2"];
            // B2 gets its value, a bold font and then a comment. AddComment runs before the text
            // is set, since the text is written through cell.Comment.
            cell.Value = "Hello World";
            cell.CellStyle.Font.Bold = true;

            // Adding comments to cell B2.
            cell.AddComment();

            // Add description to comment
            cell.Comment.Text = "This is a comment";

            String returnFile = null;
            // ExcelVersion 97 gives .xls, and 2007 gives .xlsx in 2007 format. Any other value is
            // saved as 2010 format with .xlsx.
            if (ExcelVersion == 97)
            {
                returnFile = OutputFile + ".xls";
                workbook.SaveAs(returnFile, ComponentPro.Excel.ExcelVersion.Version97To2003);
            }
            else if (ExcelVersion == 2007)
            {
                returnFile = OutputFile + ".xlsx";
                workbook.SaveAs(returnFile, ComponentPro.Excel.ExcelVersion.Version2007);
            }
            else
            {
                returnFile = OutputFile + ".xlsx";
                workbook.SaveAs(returnFile, ComponentPro.Excel.ExcelVersion.Version2010);
            }
            // The file is saved and the workbook closed before the user is asked to open it.
            workbook.Close();
            AskAndOpen(returnFile);
        }

        #endregion

        #region Fields

		public override string Title
		{
			get { return "Adding Comments"; }
		}

		public override string Description
		{
            get { return "This example demonstrates how to add comments to cells in your document."; }
		}

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components stays null because InitializeComponent never creates it, so this
                // check skips the call.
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
            // Comments
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Bookmark";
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
