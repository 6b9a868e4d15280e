using System;
using ComponentPro.Excel;
using System.Drawing;

namespace ExcelExampleExplorer.Examples.Formatting
{
    /// <summary>
    /// Shows bold italic coloured runs inside a cell value and inside a cell comment.
    /// </summary>
    public class Rich_text_Formatting : ExampleControlBase
    {
        private System.ComponentModel.IContainer components = null;

        public Rich_text_Formatting()
        {
            InitializeComponent();
        }

        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            // create a new Excel workbook and get the first worksheet
            WorkbookManager workbookManager = new WorkbookManager();
            Workbook workbook = workbookManager.Workbooks.Add();
            Worksheet sheet = workbook.Worksheets[0];

            // insert some text into the A1 cell
            IRange range = sheet["A1"];
            // Runs can only be styled after the text is set, because SetFont addresses character
            // positions in it.
            range.RichText.Text = "This is a rich-text";

            // create a new font with bold italic blue attributes
            IFont font = workbook.CreateFont();
            font.Bold = true;
            font.Italic = true;
            font.RGBColor = Color.FromArgb(333365);  // Brilliant blue
            
            // apply the font to the first 4 characters of the A1 cell
            range.RichText.SetFont(0, 4, font);
            
            // add a comment to the A4 cell and specify a rich-text comment text
            range = sheet["A4"];
            range.Value = "Rich-text comment";
            // The comment has to exist before Comment.RichText can be used.
            range.AddComment();

            range.Comment.RichText.Text = "This is a rich-text comment";

            // Offset 10 is where "rich-text" starts in "This is a rich-text comment".
            range.Comment.RichText.SetFont(10, 19, font);

            string fileName = null;
            // 97 saves .xls, 2007 saves .xlsx, and any other value saves XL2010 .xlsx.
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
                return "Rich-text formatting";
            }
        }

        public override string Description
        {
            get
            {
                return "This example demonstrates how to add a rich-text to a cell.";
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
            // Rich_text_Formatting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Bookmark";
            this.Size = new System.Drawing.Size(455, 89);
            this.ResumeLayout(false);
        }
    }
}
