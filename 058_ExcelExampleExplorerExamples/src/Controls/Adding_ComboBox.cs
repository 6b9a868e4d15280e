#region Namespaces

using System;
using System.ComponentModel;
using System.Drawing;
using ComponentPro.Excel;

#endregion

namespace ExcelExampleExplorer.Examples.Controls
{
    /// <summary>
    /// Summary description for Adding_ComboBox
    /// </summary>
    public class Adding_ComboBox : ExampleControlBase
    {
        #region Constructors

        public Adding_ComboBox()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a sheet with a bold label in B2, seven brand names in A2:A8 and a combobox that
        /// lists them, then saves in the chosen format.
        /// </summary>
        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            WorkbookManager workbookManager = new WorkbookManager();

            Workbook workbook = workbookManager.Workbooks.Add();
            Worksheet sheet = workbook.Worksheets[0];

            IRange linkedLabelCell = sheet["B2"];
            linkedLabelCell.Value = "Brands:";
            linkedLabelCell.CellStyle.Font.Bold = true;

            // A2 is the first of the cells the combobox list reads from. The list range set below
            // must cover every filled cell, A2 through A8, or the later names are left out.
            IRange fillRange = sheet["A2"];

            fillRange.Value = "Intel";
            sheet["A3"].Value = "Dell";
            sheet["A4"].Value = "HP";
            sheet["A5"].Value = "Compaq";
            sheet["A6"].Value = "IBM";
            sheet["A7"].Value = "Microsoft";
            // Seven entries against five drop-down lines means the user scrolls to reach the last
            // two.
            sheet["A8"].Value = "Cisco";

            // Add the combo box and position it in row 2 column 3.
            // Combobox has a height of 22 with 100 pixels width.
            ComboBoxShape comboBox = sheet.ComboBoxes.AddComboBox(2, 3, 22, 100);

            // Link current selected value to cell A1.
            comboBox.LinkedCell = sheet["A1"];

            // The maximum number of lines to show in the drop-down portion of the combobox control.
            comboBox.DropDownLines = 5;

            // Fill the combobox with values in cells A2:A8.
            comboBox.ListFillRange = sheet["A2:A8"];

            // Formatting the control.
            comboBox.Display3DShading = true;
            // Fitting runs after every cell is filled, so it sizes column 1 to the text already in
            // it.
            sheet.AutoFitColumn(1);

            String returnFile = null;
            // ExcelVersion 97 gives .xls, and 2007 gives .xlsx in 2007 format. Every other value
            // is saved as 2010 format with .xlsx.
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
			get { return "Adding Combobox"; }
		}

		public override string Description
		{
            get { return "This example demonstrates how to add a combobox to a worksheet."; }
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
                // components is never assigned in InitializeComponent and stays null, so this
                // check is what skips the call.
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
            // Adding_ComboBox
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
