/*
 * Writes one bold text cell, rotated by 45, at A1 of a new workbook and sizes its row and column
 * to fit that content. It then saves the result in the format chosen by the inherited ExcelVersion
 * value, closes the workbook and passes the file name to AskAndOpen.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ComponentPro.Excel;

namespace ExcelExampleExplorer.Examples.Rows_and_Columns
{
    public class Autofit : ExampleControlBase
    {
        private System.ComponentModel.IContainer components = null;

        public Autofit()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        //##GenerateButton_Click
        public override void GenerateButton_Click(object sender, System.EventArgs e)
        {
            //Create workbook and worksheet.
            WorkbookManager manager = new WorkbookManager();
            Workbook workbook = manager.Workbooks.Add();
            Worksheet sheet = workbook.Worksheets[0];

            IRange range = sheet["A1"];
            range.Value = "ComponentPro Excel for .NET";
            // The style object is fetched from the cell once, and the rotation and font changes
            // below are applied to A1 through it.
            IStyle style = range.CellStyle;

            // Rotate the text
            style.Rotation = 45;
            style.Font.Bold = true;

            // Autofit the row and column sizes.
            sheet.AutoFitRow(1);
            // Fitting runs only after the text, the rotation and the bold font are in place, since
            // each of them changes the space the cell needs; calling it earlier would size the row
            // and column for different content.
            sheet.AutoFitColumn(1);

            // Save the file
            string filename = null;
            // ExcelVersion decides extension and format: 97 gives .xls as Excel 97-2003, 2007
            // gives .xlsx as Excel 2007, and any other value gives .xlsx as Excel 2010.
            if (ExcelVersion == 97)
            {
                filename = OutputFile + ".xls";
                workbook.SaveAs(filename, ComponentPro.Excel.ExcelVersion.Excel97To2003);
            }
            else if (ExcelVersion == 2007)
            {
                filename = OutputFile + ".xlsx";
                workbook.SaveAs(filename, ComponentPro.Excel.ExcelVersion.Excel2007);
            }
            else
            {
                filename = OutputFile + ".xlsx";
                workbook.SaveAs(filename, ComponentPro.Excel.ExcelVersion.Excel2010);
            }
            // The workbook is saved first and then closed, and AskAndOpen receives the full file
            // name.
            workbook.Close();
            AskAndOpen(filename);
        }

        //##Title
        public override string Title
        {
            get { return "Fit Table to Page Width"; }
        }

        //##Description
        public override string Description
        {
            get { return "This example demonstrates how to calculate table width and fit table to page width"; }
        }

        //##Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The container is disposed only when disposing is true, and base.Dispose is always
            // called.
            if ( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        
        //##design
        
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Autofit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Autofit";
            this.Size = new System.Drawing.Size(370, 150);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
