/*
 * Creates a one-sheet workbook with a long sentence in A1 and wrap-text turned on for that cell.
 * It saves the workbook in the format picked by ExcelVersion, closes it and offers to open the
 * result.
 */
using System;
using ComponentPro.Excel;

namespace ExcelExampleExplorer.Examples.Formatting
{
    public class Text_Wrapping : ExampleControlBase
    {
        private System.ComponentModel.IContainer components = null;

        public Text_Wrapping()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Style changes must be made before SaveAs, since the saved file reflects the workbook
        /// only as it stands at that call.
        /// </summary>
        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            // create a new Excel workbook and get the first worksheet
            WorkbookManager workbookManager = new WorkbookManager();
            Workbook workbook = workbookManager.Workbooks.Add();
            Worksheet sheet = workbook.Worksheets[0];

            // insert some text into the cell
            IRange range = sheet["A1"];
            // The text is far longer than a default column. Without WrapText it would run across
            // neighbouring empty cells instead of breaking onto several lines within A1.
            range.Text = "This is an example of text wrap functionality using Ultimate Excel component for .NET platforms";

            // enable the wrap text cell format
            range.CellStyle.WrapText = true;

            string fileName = null;
            // 97 gives an .xls file in XL97 format, 2007 an .xlsx in XL2007, and every other value
            // an .xlsx in XL2010.
            if (this.ExcelVersion == 97)
            {
                fileName = this.OutputFile + ".xls";
                workbook.SaveAs(fileName, ComponentPro.Excel.ExcelVersion.XL97);
            }
            else if (this.ExcelVersion == 2007)
            {
                fileName = this.OutputFile + ".xlsx";
                workbook.SaveAs(fileName, ComponentPro.Excel.ExcelVersion.XL2007);
            }
            else
            {
                fileName = this.OutputFile + ".xlsx";
                workbook.SaveAs(fileName, ComponentPro.Excel.ExcelVersion.XL2010);
            }

            // close the workbook
            workbook.Close();

            // Open the saved excel file.
            AskAndOpen(fileName);
        }

        public override string Title
        {
            get
            {
                return "Text Wrapping";
            }
        }

        public override string Description
        {
            get 
            { 
                return "This example demonstrates how to enable the text-wrapping feature of a cell."; 
            }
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
            this.SuspendLayout();
            // 
            // Text_Wrapping
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Bookmark";
            this.Size = new System.Drawing.Size(455, 89);
            this.ResumeLayout(false);
        }
    }
}
