/*
 * Produces a quarterly sales report, grouped by year, from the Northwind SQL Server Compact file.
 * GetDataTable returns one row per shipped year and quarter, with the order count and summed
 * subtotal. GenerateButton_Click copies these rows into SalesInfo objects, sorts them, and walks
 * them once. For each year it writes a merged header, a column-heading row and one detail row per
 * quarter, then closes the year with a Total row before the next begins. The last year's total is
 * written after the loop, extra sheets are removed, and the workbook is saved in the format chosen
 * by ExcelVersion.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Collections.Generic;

using ComponentPro.Excel;

namespace ExcelExampleExplorer.Examples.Northwind_Reports
{
    public class Sales_by_Year : ExampleControlBase
    {
        /// <summary>
        /// Holds one year-quarter row from the query; CompareTo orders by year and then quarter
        /// using the key Year * 1000 + Quater, so 1997 Q3 (1997003) sorts before 1998 Q1 (1998001).
        /// </summary>
        private class SalesInfo : IComparable<SalesInfo>
        {
            public int Orders;
            public decimal Sales;
            public int Year;
            public int Quater;

            public int CompareTo(SalesInfo info)
            {
                return (Year * 1000 + Quater) - (info.Year * 1000 + info.Quater);
            }
        }

        private System.ComponentModel.IContainer components = null;

        public Sales_by_Year()
        {
            InitializeComponent();
        }

        private DataTable GetDataTable()
        {
            // Sets an AppDomain data flag that SQL Server Compact reads when deciding whether it
            // may run under web hosting.
            AppDomain.CurrentDomain.SetData("SQLServerCompactEditionUnderWebHosting", true);

            string connectionString = "Data Source = " + Util.DataDir + "\\NorthwindIO.sdf";
            DataTable table = new DataTable();
            SqlCeConnection connection = new SqlCeConnection(connectionString);
            connection.Open();
            // Column order matters, because GenerateButton_Click reads Orders, Sales, Year and
            // Quarter by position 0 to 3. Orders with no shipped date are filtered out, so they
            // count toward no quarter.
            SqlCeDataAdapter adapter = new SqlCeDataAdapter("SELECT\r\n" +
                    "\t\t\t\t\tDISTINCT COUNT(Orders.OrderID) AS Orders, \r\n" +
                    "\t\t\t\t\tSUM([Order Subtotals].Subtotal) AS Sales, \r\n" +
                    "                    DATEPART(yyyy, ORDERS.SHIPPEDDATE) AS Year,\r\n" +
                    "\t\t\t\t\tDATEPART(qq, ORDERS.SHIPPEDDATE) AS Quarter\r\n" +
                    "\t\t\t\tFROM\r\n" +
                    "\t\t\t\t\tOrders INNER JOIN [Order Subtotals] \r\n" +
                    "\t\t\t\tON\r\n" +
                    "\t\t\t\t\tOrders.OrderID = [Order Subtotals].OrderID\r\n" +
                    "\t\t\t\tWHERE\r\n" +
                    "\t\t\t\t\t(orders.shippeddate IS NOT NULL) GROUP BY DATEPART(yyyy, ORDERS.SHIPPEDDATE), DATEPART(qq, ORDERS.SHIPPEDDATE)\r\n" +
                    "                ORDER BY\r\n" +
                    "                    Year, Quarter", connection);
            adapter.Fill(table);
            adapter.Dispose();
            connection.Close();
            return table;
        }

        private void RemoveUnnecessarySheets(string masterSheetName, Workbook workbook)
        {
            for (int i = 0; i < workbook.Worksheets.Count; i++)
            {
                Worksheet sheet = workbook.Worksheets[i];

                if (sheet.Name != masterSheetName)
                {
                    workbook.Worksheets.Remove(i);
                    // Stepping i back compensates for the shift after a removal, so the sheet that
                    // moved into slot i is still checked.
                    i--;
                }
            }
        }

        public override void GenerateButton_Click(object sender, EventArgs e)
        {
            WorkbookManager xm = new WorkbookManager();
            Workbook workbook = xm.Workbooks.Add();
            Worksheet sheet = workbook.Worksheets[0];
            sheet.Name = "Sales Report by Year";

            IRange range = sheet["A1"];
            range.Text = "Sales Report by Year";
            range.CellStyle.Font.Size = 13;
            range.CellStyle.Font.Italic = true;
            range.CellStyle.Font.Bold = true;
            // The title spans A1 to D1, matching the width of the report's four columns.
            sheet["A1:D1"].Merge();

            DataTable table = GetDataTable();

            List<SalesInfo> salesInfoList = new List<SalesInfo>();
            foreach (DataRow row in table.Rows)
            {
                SalesInfo info = new SalesInfo();
                // The casts expect int counts, decimal sales and int year and quarter; any other
                // column type throws InvalidCastException.
                info.Orders = (int)row[0];
                info.Sales = (decimal)row[1];
                info.Year = (int)row[2];
                info.Quater = (int)row[3];
                salesInfoList.Add(info);
            }
            // Sorting makes the grouping below work: the loop starts a new year block whenever
            // Year changes, so rows of one year must be adjacent.
            salesInfoList.Sort();

            // year 0 means no block has started yet, so the first row writes a header but no
            // preceding total.
            int year = 0;
            int rowIndex = 2;
            int totalOrders = 0;
            Decimal totalSales = new Decimal();

            foreach (SalesInfo info in salesInfoList)
            {
                if (info.Year != year)
                {
                    // Before the new year's header, the previous year's Total row is written, and
                    // the extra rowIndex++ leaves one blank row. Tracing from row 2 with 1996 Q3
                    // and Q4: header on 2, headings on 3, quarters on 4 and 5, Total on 6, row 7
                    // blank, 1997 header on 8.
                    if (year != 0)
                    {
                        // write summary row for previous year
                        range = sheet[rowIndex, 2];
                        range.Text = "Total:";
                        range.CellStyle.Font.Bold = true;
                        sheet[rowIndex, 3].Number = totalOrders;
                        range = sheet[rowIndex++, 4];
                        range.Number = Decimal.ToDouble(totalSales);
                        // Whole dollars with thousands separators; negatives show a minus before
                        // the dollar sign.
                        range.NumberFormat = "\\$#,##0;-\\$#,##0";
                        rowIndex++;
                    }

                    year = info.Year;

                    // write summary header
                    range = sheet[rowIndex, 1];
                    range.Text = info.Year + " Sales Summary";
                    range.CellStyle.Font.Size = 13;
                    // The year header spans the first three columns.
                    sheet[rowIndex, 1, rowIndex, 3].Merge();
                    rowIndex++;

                    range = sheet[rowIndex, 2];
                    range.Text = "Quarter";
                    range.CellStyle.Font.Bold = true;
                    range = sheet[rowIndex, 3];
                    range.Text = "Number of Orders";
                    range.CellStyle.Font.Bold = true;
                    range = sheet[rowIndex++, 4];
                    range.Text = "Sales";
                    range.CellStyle.Font.Bold = true;

                    // Totals restart from this first quarter's values rather than from zero, since
                    // the else branch is skipped for it.
                    totalOrders = info.Orders;
                    totalSales = info.Sales;
                }
                else
                {
                    totalOrders += info.Orders;
                    totalSales += info.Sales;
                }

                // write detail rows
                sheet[rowIndex, 2].Number = info.Quater;
                sheet[rowIndex, 3].Number = info.Orders;
                range = sheet[rowIndex++, 4];
                range.Number = Decimal.ToDouble(info.Sales);
                range.NumberFormat = "\\$#,##0;-\\$#,##0";
            }

            // This runs only when at least one row was read; an empty result leaves just the
            // title.
            if (year != 0)
            {
                // write summary row for last year
                range = sheet[rowIndex, 2];
                range.Text = "Total:";
                range.CellStyle.Font.Bold = true;
                sheet[rowIndex, 3].Number = totalOrders;
                range = sheet[rowIndex++, 4];
                range.Number = Decimal.ToDouble(totalSales);
                range.NumberFormat = "\\$#,##0;-\\$#,##0";
            }

            // Widens columns 3 and 4, where the order counts and sales were written, to fit their
            // contents.
            sheet.AutoFitColumn(3);
            sheet.AutoFitColumn(4);

            RemoveUnnecessarySheets(sheet.Name, workbook);

            string fileName = null;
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

            //Close the workbook
            workbook.Close();

            //Open the saved excel file.
            AskAndOpen(fileName);
        }

        public override string Title
        {
            get { return "Northwind Sales by Year Report"; }
        }

        public override string Description
        {
            get { return "This example demonstrates how to create the Sales by Year report for the Northwind company."; }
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
            // Sales_by_Year
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Hello_World";
            this.Size = new System.Drawing.Size(331, 223);
            this.ResumeLayout(false);
        }
    }
}
