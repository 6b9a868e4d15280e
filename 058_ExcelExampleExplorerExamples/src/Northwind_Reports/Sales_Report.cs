/*
 * Builds a one-sheet Excel sales report from the Northwind SQL Server Compact database and saves
 * it in the format chosen by the inherited ExcelVersion value. GenerateButton_Click drives the
 * whole run. It creates a workbook, writes and styles a merged title, and imports the rows
 * returned by GetDataTable below the title. It then drops every sheet except the report sheet,
 * saves and closes the workbook, and passes the file name to AskAndOpen. GetDataTable opens and
 * closes its own connection on each call, so nothing is shared between runs.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;
using ComponentPro.Excel;

namespace ExcelExampleExplorer.Examples.Northwind_Reports
{
    public class Sales_Report : ExampleControlBase
    {
        private System.ComponentModel.IContainer components = null;

        public Sales_Report()
        {
            InitializeComponent();
        }        
               
        /// <summary>
        /// Create source data
        /// </summary>
        private DataTable GetDataTable()
        {
            // Create the data from sqlserver ce database
            AppDomain.CurrentDomain.SetData("SQLServerCompactEditionUnderWebHosting", true);
            // The database file is looked for in Util.DataDir; building the string does not touch
            // the file, so a missing file only fails at conn.Open below.
            string site_ConnStr = "Data Source = " + Util.DataDir + "\\NorthwindIO.sdf";
            DataTable dtRes = new DataTable();
            SqlCeConnection conn = new SqlCeConnection(site_ConnStr);
            conn.Open();
            // Only orders with a shipped date are returned, one row per distinct shipped date,
            // order and subtotal; these three columns become the three imported columns of the
            // sheet.
            SqlCeDataAdapter adp = new SqlCeDataAdapter( 
                @"SELECT DISTINCT [ShippedDate], Orders.OrderID, [Order Subtotals].Subtotal as Subtotal
				FROM Orders INNER JOIN [Order Subtotals] ON Orders.OrderID = [Order Subtotals].OrderID
				WHERE( (Orders.ShippedDate) Is Not Null)", conn);
            
            // Because the connection was opened explicitly, Fill leaves it open, which is why it
            // is closed by hand after the adapter is disposed.
            adp.Fill(dtRes);
            adp.Dispose();
            conn.Close();
            return dtRes;
        }

        /// <summary>
        /// Remove unnecessary sheets from the workbook.
        /// </summary>
        /// <param name="masterSheetName">The name of the sheet that you need.</param>
        /// <param name="workbook">Workbook.</param>
        private void RemoveUnnecessarySheets(string masterSheetName, Workbook workbook)
        {
            // Delete all sheets except masterSheetName
            for (int i = 0; i < workbook.Worksheets.Count; i++)
            {
                Worksheet sheet = workbook.Worksheets[i];
                // A sheet is kept only when its name equals masterSheetName, so duplicates of that
                // name all stay and, if no sheet has it, every sheet is removed.
                if (sheet.Name != masterSheetName)
                {
                    workbook.Worksheets.Remove(i);
                    // Removing shifts the next sheet down into index i, so i is stepped back to
                    // examine it; for sheets [X, Sales Report, Y] the loop removes X at 0,
                    // rechecks 0 and keeps the report, then removes Y at 1.
                    i--;
                }
            }
        }

        //##GenerateButton_Click
        public override void GenerateButton_Click(object sender, System.EventArgs e)
        {
            // Create new workbook
            WorkbookManager manager = new WorkbookManager();
            Workbook workbook = manager.Workbooks.Add();
            Worksheet sheet = workbook.Worksheets[0];

            // Rename the sheet
            sheet.Name = "Sales Report";

            // Title of the sheet
            IRange range = sheet["A1"];
            range.Text = "Sales Report";
            range.CellStyle.Font.Size = 13;
            range.CellStyle.Font.Italic = true;
            range.CellStyle.Font.Bold = true;
            // The merge spans A1:D1 so the title covers the same columns as the imported data,
            // which occupies B to D.
            sheet["A1:D1"].Merge();

            //Import data to excel
            sheet.ImportDataTable(GetDataTable(), true, 2, 2);
            // Style heading cells
            sheet["B2"].CellStyle.Font.Bold = true;
            // Together with B2 above, these are the imported column headings, one per selected
            // column, so bolding exactly B2:D2 depends on the import placing its heading row at
            // row 2 starting in column 2.
            sheet["C2"].CellStyle.Font.Bold = true;
            sheet["D2"].CellStyle.Font.Bold = true;
 
            // Remove unnecessary sheet
            RemoveUnnecessarySheets(sheet.Name, workbook);

            // Save the file.
            string filename = null;
            // ExcelVersion picks both extension and format: 97 gives .xls saved as Excel 97-2003,
            // 2007 gives .xlsx saved as Excel 2007, and any other value, such as 2010, falls to
            // .xlsx saved as Excel 2010.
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
            // The workbook is saved before it is closed, and AskAndOpen receives the name
            // including the extension chosen above.
            workbook.Close();
            AskAndOpen(filename);
        }

        //##Title
        public override string Title
        {
            get { return "Northwind Sales Report"; }
        }

        //##Description
        public override string Description
        {
            get { return "This example demonstrates how to create the Sales report for the Northwind company."; }
        }

        //##Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the disposing path releases the container, while base.Dispose runs in both
            // cases.
            if(disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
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
            // Hello_World
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Hello_World";
            this.Size = new System.Drawing.Size( 331, 223 );
            this.ResumeLayout( false );

        }
        #endregion
    }
}
