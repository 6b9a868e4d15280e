using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using ComponentPro.Excel;

namespace ComponentPro.Samples
{
    class SalesReportExample : ExcelExampleBase
    {
        public SalesReportExample(string commonDataPath, string outputDir)
            : base(commonDataPath, outputDir)
        {
        }

        public SalesReportExample(string commonDataPath, string outputDir, string xmlFile)
            : base(commonDataPath, outputDir, xmlFile)
        {
        }

        public override string Execute()
        {
            WorkbookManager workbookManager = new WorkbookManager();

            // Create a new workbook having default worksheets
            ComponentPro.Excel.Workbook workbook = workbookManager.Workbooks.Add();
            IWorksheet worksheet = workbook.Worksheets[0];
            worksheet.Name = "Sales Report";

            // Title
            IRange TitleCell = worksheet["A1"];
            TitleCell.Text = "Sales Report";
            TitleCell.CellStyle.Font.Size = 13;
            TitleCell.CellStyle.Font.Italic = true;
            TitleCell.CellStyle.Font.Bold = true;
            // The title goes in A1 and is then merged across A1:D1, the three data columns plus
            // column A, which stays empty.
            worksheet["A1:D1"].Merge();

            // Import table
            worksheet.ImportDataTable(GetDataTable(), true, 2, 2);

            // Bolden headers
            worksheet["B2"].CellStyle.Font.Bold = true;
            worksheet["C2"].CellStyle.Font.Bold = true;
            worksheet["D2"].CellStyle.Font.Bold = true;

            // Remove unnecessary sheets. Only include sheet with report data
            RemoveUnnecessarySheets(worksheet.Name, workbook);

            // Save workbook to file
            string fileName = OutputDir + "\\" + GetType().Name + "_" + Guid.NewGuid().ToString() +
                GetExtension(SaveAsFormat);
            workbook.SaveAs(fileName);

            // Close file
            workbook.Close();

            // Return output file name
            return fileName;
        }

        // Create data table
        DataTable GetDataTable()
        {
            // Allow SQLCompactEdition to work under a web host/server
            AppDomain.CurrentDomain.SetData("SQLServerCompactEditionUnderWebHosting", true);

            // Connection string to NorthWind database
            string connectionString = @"Data Source = " + CommonDataPath + @"\NorthwindIO.sdf";

            // Query to select shipped orders and their subtotals
            string queryString =
                @"SELECT DISTINCT [ShippedDate], Orders.OrderID, [Order Subtotals].Subtotal as Subtotal
                FROM Orders INNER JOIN [Order Subtotals] ON Orders.OrderID = [Order Subtotals].OrderID
                WHERE( (Orders.ShippedDate) Is Not Null)";

            // Create the DataTable.
            DataTable table = new DataTable();

            // Establish the database connection
            SqlCeConnection connection = new SqlCeConnection(connectionString);
            // If Fill throws, Close and Dispose are skipped and the connection stays open until it
            // is collected.
            connection.Open();

            // Execute the query against data adapter and fill data table
            SqlCeDataAdapter adapter = new SqlCeDataAdapter(queryString, connection);
            adapter.Fill(table);
            adapter.Dispose();
            connection.Close();

            return table;
        }

        /// <summary>
        /// Removes every sheet whose name differs from the master sheet.
        /// </summary>
        void RemoveUnnecessarySheets(string masterSheetName, Workbook workbook)
        {
            // Remove unnecessary sheets and only keep master sheet (Monthly sales report)
            for (int i = 0; i < workbook.Worksheets.Count; ++i)
            {
                IWorksheet worksheet = workbook.Worksheets[i];
                if (worksheet.Name != masterSheetName)
                {
                    workbook.Worksheets.Remove(i);
                    // After removing index i, the next sheet moves down into i, so i is stepped
                    // back to check that sheet too.
                    i--;
                }
            }
        }

    }
}
