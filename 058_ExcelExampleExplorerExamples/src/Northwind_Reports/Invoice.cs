/*
 * Builds one worksheet that stacks invoices for up to 50 of the highest-numbered Northwind orders,
 * read from a SQL Server Compact file in Util.DataDir. GenerateButton_Click fetches the order IDs
 * and, for each one, queries its invoice rows. It hands them to PrintInvoice, which writes a logo,
 * addresses, an order header and line items, then moves a shared row counter past the block. The
 * named styles that PrintInvoice applies must be created by CreateStyles before the first invoice
 * is written. Every sheet other than the invoice sheet is removed before the workbook is saved in
 * the format selected by ExcelVersion.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;

using ComponentPro.Excel;

namespace ExcelExampleExplorer.Examples.Northwind_Reports
{
    public class Invoice : ExampleControlBase
    {
        private System.ComponentModel.IContainer components = null;

        public Invoice()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns a one-column table of OrderID values, newest first and capped at 50 by TOP; the
        /// finally block closes the connection even if Open or Fill throws.
        /// </summary>
        private DataTable GetInvoiceList()
        {
            // Sets an AppDomain data flag that SQL Server Compact reads when deciding whether it
            // may run under web hosting.
            AppDomain.CurrentDomain.SetData("SQLServerCompactEditionUnderWebHosting", true);

            string connectionString = "Data Source = " + Util.DataDir + "\\NorthwindIO.sdf";
            DataTable table = new DataTable();
            SqlCeConnection connection = new SqlCeConnection(connectionString);
            try
            {
	            connection.Open();
	            SqlCeDataAdapter adapter = new SqlCeDataAdapter("SELECT DISTINCT top(50) OrderID " +
		            "FROM Orders ORDER BY OrderID DESC", connection);
	            adapter.Fill(table);
                adapter.Dispose();
            }
            finally
            {
                connection.Close ();
            }

            return table;
        }

        private DataTable GetInvoice(int orderId)
        {
            DataTable table = new DataTable();

            string connectionString = "Data Source = " + Util.DataDir + "\\NorthwindIO.sdf";
            SqlCeConnection connection = new SqlCeConnection(connectionString);

            try
            {
                connection.Open();
                SqlCeCommand command = new SqlCeCommand(
                    "SELECT\r\n" +
                    "					DISTINCT Invoices.* FROM Invoices WHERE Invoices.OrderID=@OrderID",
                    connection);
                command.Parameters.AddWithValue("@OrderID", orderId);
                SqlCeDataAdapter adapter = new SqlCeDataAdapter(command);

                adapter.Fill(table);
                adapter.Dispose();
                
                return table;
            }
            finally
            {
                connection.Close();
            }
        }

        private void RemoveUnnecessarySheets(string masterSheetName, Workbook workbook)
        {
            for (int i = 0; i < workbook.Worksheets.Count; i++)
            {
                Worksheet sheet = workbook.Worksheets[i];

                if (sheet.Name != masterSheetName)
                {
                    workbook.Worksheets.Remove(i);
                    // Removing at i shifts later sheets down by one, so i is stepped back to
                    // recheck the same index. For example, with sheets [Invoice, S2, S3], S2 is
                    // removed at i=1, S3 moves into slot 1, and the loop examines slot 1 again.
                    i--;
                }
            }
        }

        /// <summary>
        /// Adds three named bold blue styles of 16, 13 and 10 points; PrintInvoice refers to them
        /// by name, so this must run first.
        /// </summary>
        private void CreateStyles(Workbook workbook)
        {
            IStyle style = workbook.Styles.Add("InvoiceHeader");
            style.Font.Bold = true;
            style.Font.Size = 16;
            style.Font.Color = ExcelStandardColor.Blue;

            style = workbook.Styles.Add("Header2");
            style.Font.Bold = true;
            style.Font.Size = 13;
            style.Font.Color = ExcelStandardColor.Blue;

            style = workbook.Styles.Add("Header3");
            style.Font.Bold = true;
            style.Font.Size = 10;
            style.Font.Color = ExcelStandardColor.Blue;
        }

        /// <summary>
        /// Turns a database null into an empty string so address parts can be joined; any non-null
        /// value must already be a string, or the cast throws.
        /// </summary>
        private string GetDbValue(object obj)
        {
            if (!(obj is DBNull))
                return (string)obj;
            else
                return string.Empty;
        }

        /// <summary>
        /// Writes one invoice block starting at rowIndex and leaves rowIndex on the first row of
        /// the next block. Offsets from the start row: logo at +0, title at +1, date and street
        /// line at +5 with a medium bottom border across columns 1 to 19, addresses at +7 to +9,
        /// order header at +11, column headings at +13, then one row per item and one empty row.
        /// With rowIndex 1 and three items, the headings land on row 14, the items on 15 to 17, and
        /// rowIndex returns as 19.
        /// </summary>
        private void PrintInvoice(Worksheet sheet, ref int rowIndex, int orderId, DataTable table)
        {
            //set the Northwind logo. 
            sheet.Pictures.AddPicture(rowIndex, 1, Util.DataDir + "\\NorthwindLogo.gif");
            
            IRange range = sheet[rowIndex + 1, 4];
            range.Text = "INVOICE";
            range.CellStyleName = "InvoiceHeader";

            string date = DateTime.Today.ToString("D");
            sheet[rowIndex + 5, 5].Text = date;
            sheet[rowIndex + 5, 1].Text = "1 Sample Avenue, Unit 2, Sampleton, ST 00000";

            //draw Line in line 6
            for (int column = 1; column < 20; column++)
            {
                range = sheet[rowIndex + 5, column];
                CellStyle style = (CellStyle)range.CellStyle;
                style.BottomBorderLineStyle = CellLineStyle.Medium;
            }

            // Header and address fields come from the first row, since the query returns only rows
            // of this one order; the table must hold at least one row.
            DataRow detailRow = table.Rows[0];

            //Shipping
            range = sheet[rowIndex + 7, 1];
            range.Text = "Shipping:";
            range.CellStyleName = "Header2";
            sheet[rowIndex + 7, 2].Text = (string)detailRow["ShipName"];
            sheet[rowIndex + 8, 2].Text = (string)detailRow["ShipAddress"];
            // Each part goes through GetDbValue, so a null part becomes empty and leaves a doubled
            // space between its neighbours.
            sheet[rowIndex + 9, 2].Text = GetDbValue(detailRow["ShipCity"]) + " " +
                                          GetDbValue(detailRow["ShipRegion"]) + " " +
                                          GetDbValue(detailRow["ShipPostalCode"]) + " " +
                                          GetDbValue(detailRow["ShipCountry"]);

            //Billing
            int columnIndex = 4;            
            range = sheet[rowIndex + 7, 1 + columnIndex];
            range.Text = "Billing:";
            range.CellStyleName = "Header2";
            sheet[rowIndex + 7, 2 + columnIndex].Text = (string)detailRow["Customers.CompanyName"];
            sheet[rowIndex + 8, 2 + columnIndex].Text = (string)detailRow["Address"];
            sheet[rowIndex + 9, 2 + columnIndex].Text = GetDbValue(detailRow["City"]) + " " +
                                                      GetDbValue(detailRow["Region"]) + " " +
                                                      GetDbValue(detailRow["PostalCode"]) + " " +
                                                      GetDbValue(detailRow["Country"]);

            //Header row
            columnIndex = 11;
            // columnIndex now holds 11 and serves as a row offset, placing the order header row at
            // rowIndex + 11.
            range = sheet[rowIndex + columnIndex, 1];
            range.Text = "Order#:";
            range.CellStyleName = "Header3";
            sheet[rowIndex + columnIndex, 2].Number = (int)detailRow["OrderID"];
            range = sheet[rowIndex + columnIndex, 3];
            range.Text = "Order Date:";
            range.CellStyleName = "Header3";
            sheet[rowIndex + columnIndex, 4].Text = ((DateTime)detailRow["OrderDate"]).ToString("M/d/yyyy");
            range = sheet[rowIndex + columnIndex, 5];
            range.Text = "Customer ID:";
            range.CellStyleName = "Header3";
            sheet[rowIndex + columnIndex, 6].Text = (string)detailRow["CustomerID"];

            // rowIndex itself moves here, so the item rows below are counted from the heading row
            // at start + 13.
            rowIndex = rowIndex + 13;
            range = sheet[rowIndex, 1];
            range.Text = "Product Name";
            range.CellStyleName = "Header3";
            range = sheet[rowIndex, 2];
            range.Text = "Quantity";
            range.CellStyleName = "Header3";
            range = sheet[rowIndex, 3];
            range.Text = "Unit Price";
            range.CellStyleName = "Header3";
            range = sheet[rowIndex, 4];
            range.Text = "Discount";
            range.CellStyleName = "Header3";
            range = sheet[rowIndex, 5];
            range.Text = "Extended Price";
            range.CellStyleName = "Header3";
            rowIndex = rowIndex + 1;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                sheet[rowIndex, 1].Text = (string)table.Rows[i]["ProductName"];
                range = sheet[rowIndex, 2];
                range.Number = (short)table.Rows[i]["Quantity"];
                range = sheet[rowIndex, 3];
                range.Number = System.Decimal.ToDouble((decimal)table.Rows[i]["UnitPrice"]);
                range.NumberFormat = "$#,##0.00";
                range = sheet[rowIndex, 4];
                range.Number = (float)table.Rows[i]["Discount"];
                // The percent format shows the stored fraction times 100, so a discount of 0.15
                // displays as 15.0%.
                range.NumberFormat = "#0.0%";
                range = sheet[rowIndex, 5];
                range.Number = System.Decimal.ToDouble((decimal)table.Rows[i]["ExtendedPrice"]);
                range.NumberFormat = "$#,##0.00";
                rowIndex = rowIndex + 1;
            }

            // Skips one row so consecutive invoices are separated by a blank line.
            rowIndex = rowIndex + 1;
        }

        public override void GenerateButton_Click(object sender, EventArgs e)
        {          
            WorkbookManager xm = new WorkbookManager();
            Workbook workbook = xm.Workbooks.Add();
            Worksheet sheet = workbook.Worksheets[0];
            sheet.Name = "Invoice";

            //Create Cell Width
            for (int column = 1; column < 20; column++)
                sheet.SetColumnWidth(column, 14);

            //Create Styles
            CreateStyles(workbook);

            DataTable InvoiceList = GetInvoiceList();

            // rowIndex is passed to PrintInvoice by ref, so each invoice starts where the previous
            // one ended.
            int rowIndex = 1;
            foreach (DataRow invoiceRow in InvoiceList.Rows)
            {
                int orderId = (int)invoiceRow[0];
                DataTable invTable = GetInvoice(orderId);
                PrintInvoice(sheet, ref rowIndex, orderId, invTable);
            }

            // Keeps only the renamed Invoice sheet, dropping any other sheets the new workbook
            // came with.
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
            get { return "Northwind Invoice"; }
        }

        public override string Description
        {
            get { return "This example demonstrates how to create a Northwind Invoice."; }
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
            // Invoice
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Hello_World";
            this.Size = new System.Drawing.Size(331, 223);
            this.ResumeLayout(false);
        }
    }
}
