#region Namespaces

using System;
using System.ComponentModel;
using System.Drawing;
using ComponentPro.Excel;

#endregion

namespace ExcelExampleExplorer.Examples.Controls
{
    /// <summary>
    /// Summary description for Adding_Checkbox
    /// </summary>
    public class Adding_Checkbox : ExampleControlBase
    {
        #region Constructors

        public Adding_Checkbox()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a one-sheet workbook holding a checkbox tied to cell C2, saves it in the chosen
        /// format and offers to open it.
        /// </summary>
        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            WorkbookManager workbookManager = new WorkbookManager();

            Workbook workbook = workbookManager.Workbooks.Add();
            Worksheet sheet = workbook.Worksheets[0];

            // Assign value and cell range to link the current value of a checkbox control.
            IRange linkedCell = sheet["C2"];
            // C2 gets a caption here and is then used as the checkbox's linked cell below.
            linkedCell.Text = "Linked Cell";

            // Add a checkbox control. Specify the position of the control. The first two
            // parameters specify the row and the column where the control will be placed.
            CheckBoxShape checkBox = sheet.CheckBoxes.AddCheckBox(4, 4, 20, 140);

            // Specify Checkbox Text.
            checkBox.Text = "Click Here";

            // Link current value to a range in the worksheet.
            checkBox.LinkedCell = linkedCell;

            // Set default value of checkbox to true.
            checkBox.CheckState = CheckBoxState.Checked;

            // Save document to disk.
            String returnFile = null;
            // ExcelVersion 97 gives an .xls file, and 2007 gives .xlsx in 2007 format. Any other
            // value falls through to 2010 format, also with an .xlsx extension.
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
			get { return "Adding Checkbox"; }
		}

		public override string Description
		{
            get { return "This example demonstrates how to add a checkbox to a worksheet."; }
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
                // InitializeComponent never assigns components, so it stays null and this check
                // keeps Dispose from dereferencing null.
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
            // Adding_Checkbox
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
