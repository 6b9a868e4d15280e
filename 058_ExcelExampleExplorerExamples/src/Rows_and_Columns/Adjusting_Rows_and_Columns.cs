/*
 * Creates a workbook whose first sheet gets a changed default row height and column width, plus a
 * few individually sized rows and columns, with no cell content. It then saves the workbook in the
 * format chosen by the inherited ExcelVersion value, closes it and passes the file name to
 * AskAndOpen.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ComponentPro.Excel;

namespace ExcelExampleExplorer.Examples.Rows_and_Columns
{
    public class Adjusting_Rows_and_Columns : ExampleControlBase
    {
        private System.ComponentModel.IContainer components = null;

        public Adjusting_Rows_and_Columns()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        //##GenerateButton_Click
        public override void GenerateButton_Click(object sender, System.EventArgs e)
        {
            // Create new workbook
            WorkbookManager manager = new WorkbookManager();
            Workbook workbook = manager.Workbooks.Add();
            Worksheet sheet = workbook.Worksheets[0];

            // Set column widths.
            sheet.StandardHeight = 20;
            // StandardHeight and StandardWidth set the defaults, 20 each, that apply to every row
            // and column not sized individually below.
            sheet.StandardWidth = 20;
            // Columns 1 and 2 override the default width with 24 and 12, and row 1 then gets
            // height 12, below the default of 20 set above.
            sheet.SetColumnWidth(1, 24);
            sheet.SetColumnWidth(2, 12);

            sheet.SetRowHeight(1, 12);

            // Save the file
            string filename = null;
            // ExcelVersion selects extension and format together: 97 gives .xls as Excel 97-2003,
            // 2007 gives .xlsx as Excel 2007, and any other value gives .xlsx as Excel 2010.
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
            // The save comes before Close, and AskAndOpen receives the file name with its
            // extension.
            workbook.Close();
            AskAndOpen(filename);
        }

        //##Title
        public override string Title
        {
            get { return "Adjusting rows and columns"; }
        }

        //##Description
        public override string Description
        {
            get { return "This example demonstrates how to adjust rows and columns."; }
        }

        //##Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the disposing path disposes the container; base.Dispose runs in both cases.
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
            // Adjusting_Rows_and_Columns
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Adjusting_Rows_and_Columns";
            this.Size = new System.Drawing.Size(358, 54);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
