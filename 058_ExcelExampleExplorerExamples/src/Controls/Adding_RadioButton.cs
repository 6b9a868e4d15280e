#region Namespaces

using System;
using System.ComponentModel;
using System.Drawing;
using ComponentPro.Excel;

#endregion

namespace ExcelExampleExplorer.Examples.Controls
{
    /// <summary>
    /// Summary description for Adding_RadioButton
    /// </summary>
    public class Adding_RadioButton : ExampleControlBase
    {
        #region Constructors

        public Adding_RadioButton()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a sheet with a bold label and two radio buttons, Male and Female, that share one
        /// linked cell, then saves in the chosen format.
        /// </summary>
        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            WorkbookManager workbookManager = new WorkbookManager();

            Workbook workbook = workbookManager.Workbooks.Add();
            Worksheet sheet = workbook.Worksheets[0];

            // Create and format the label.
            IRange linkedLabelCell = sheet["B2"];
            linkedLabelCell.Value = "Sex:";
            linkedLabelCell.CellStyle.Font.Bold = true;

            // Create and format option group type radio button control.
            // Specify the linked cell of the parent radio button,
            // Each sub-control must have common linked cell to specify it's parent.
            RadioButtonShape radioButton = sheet.RadioButtons.AddRadioButton(2, 3, 22, 100);
            radioButton.LinkedCell = sheet["A2"];
            radioButton.Text = "Male";
            radioButton.Display3DShading = true;

            // The second button sits in the same row, one column to the right. The variable is
            // reused because the first shape has already been added to the sheet.
            radioButton = sheet.RadioButtons.AddRadioButton(2, 4, 22, 100);
            // Both buttons link to the same cell, A2, which is what makes them one group. A
            // different cell here would put Female in a group of its own.
            radioButton.LinkedCell = sheet["A2"];
            radioButton.Text = "Female";
            radioButton.Display3DShading = true;

            // Fitting runs after the label is written, so column 1 is sized to the text already
            // present.
            sheet.AutoFitColumn(1);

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
            workbook.Close();
            AskAndOpen(returnFile);
        }

        #endregion

        #region Fields

		public override string Title
		{
			get { return "Adding RadioButton"; }
		}

		public override string Description
		{
            get { return "This example demonstrates how to add a radio button to your document."; }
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
                // components stays null because InitializeComponent never creates it, so Dispose
                // relies on this check.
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
            // Adding_RadioButton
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
