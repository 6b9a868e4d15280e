/*
 * Builds a workbook whose first sheet holds a small Sport, Quarter and Sales table. It caches
 * A1:C8 for a pivot table at E20 that sums sales by quarter and sport, then binds a new chart
 * sheet to that table as a stacked column pivot chart. The workbook is saved under OutputDir with
 * a unique name, and the path is returned for MainForm to open. For Excel 97-2003 it shows an
 * error and returns null instead.
 */
using System;
using ComponentPro.Excel;
using ComponentPro.Excel.PivotTables;

namespace ComponentPro.Samples
{
    /// <summary>
    /// Pivot chart example
    /// </summary>
    class PivotChartExample : ExcelExampleBase
    {
        public PivotChartExample(string commonDataPath, string outputDir)
            : base(commonDataPath, outputDir)
        {
        }
        
        /// <summary>
        /// The three-argument form is the one MainFormBase calls through Activator, passing the
        /// resource name of the example XML.
        /// </summary>
        public PivotChartExample(string commonDataPath, string outputDir, string xmlFile)
            : base(commonDataPath, outputDir, xmlFile)
        {
        }

        public override string Execute()
        {
            // Returning null makes MainForm skip opening a file.
            if (SaveAsFormat == ExcelVersion.Excel97To2003)
            {
                ShowError("Not available in Excel 97 to 2003");
                return null;
            }

            // Add a new workbook
            var wbm = new WorkbookManager();
            var workbook = wbm.Workbooks.Add();
            // Set from the selected format before saving. GetExtension reads the same value, so
            // the extension is always .xlsx here, since 97-2003 returned early.
            workbook.Version = SaveAsFormat;
            var worksheet = workbook.Worksheets[0];

            // Set sales data
            IRange range = worksheet["A1"];
            range.Value = "Sport";
            range = worksheet["B1"];
            range.Value = "Quarter";
            range = worksheet["C1"];
            range.Value = "Sales";

            range = worksheet["A2"];
            range.Value = "Golf";
            range = worksheet["A3"];
            range.Value = "Golf";
            range = worksheet["A4"];
            range.Value = "Tennis";
            range = worksheet["A5"];
            range.Value = "Tennis";
            range = worksheet["A6"];
            range.Value = "Tennis";
            range = worksheet["A7"];
            range.Value = "Tennis";
            range = worksheet["A8"];
            range.Value = "Golf";

            range = worksheet["B2"];
            range.Value = "Qtr3";
            range = worksheet["B3"];
            range.Value = "Qtr4";
            range = worksheet["B4"];
            range.Value = "Qtr3";
            range = worksheet["B5"];
            range.Value = "Qtr4";
            range = worksheet["B6"];
            range.Value = "Qtr3";
            range = worksheet["B7"];
            range.Value = "Qtr4";
            range = worksheet["B8"];
            range.Value = "Qtr3";

            range = worksheet["C2"];
            range.Value = "1500";
            range = worksheet["C3"];
            range.Value = "2000";
            range = worksheet["C4"];
            range.Value = "600";
            range = worksheet["C5"];
            range.Value = "1500";
            range = worksheet["C6"];
            range.Value = "4070";
            range = worksheet["C7"];
            range.Value = "5000";
            range = worksheet["C8"];
            range.Value = "6430";

            // Create a new pivot cache
            PivotCache cache = workbook.PivotCaches.Add(worksheet["A1:C8"]);

            // Create a new pivot table
            PivotTable table = worksheet.PivotTables.Add("PivotTableForChart", worksheet["E20"], cache);

            // Set up row
            PivotField rowA1 = table.Fields[0];
            // Field indexes follow the column order of A1:C8: 0 is Sport, 1 is Quarter and 2 is
            // Sales.
            PivotField rowA2 = table.Fields[1];

            // Setup value
            PivotField value = table.Fields[2];

            // Setup row axis
            rowA2.Axis = PivotAxisTypes.Row;
            rowA1.Axis = PivotAxisTypes.Row;

            // Sums Sales for each row combination: Golf Qtr3 is 1500 + 6430 = 7930, Golf Qtr4 is
            // 2000, Tennis Qtr3 is 600 + 4070 = 4670, and Tennis Qtr4 is 1500 + 5000 = 6500.
            table.DataFields.Add(value, "Sum of Sales", PivotSubtotalTypes.Sum);

            // Add a chart to the new workbook
            IChart cSheet = workbook.Charts.Add();
            cSheet.Name = "PivotChart";
            // The chart takes its series from the pivot table rather than from a cell range.
            cSheet.PivotSource = table;
            cSheet.PivotChartType = ChartType.PivotColumnStacked;

            // Activate PivotChart
            cSheet.Activate();

            // Save the workbook
            string filePath = OutputDir + "\\" + GetType().Name + "_" + Guid.NewGuid() + GetExtension(SaveAsFormat);
            // The name joins OutputDir, the class name and a new GUID, so each run writes a fresh
            // file named like PivotChartExample_ followed by a GUID and .xlsx.
            workbook.SaveAs(filePath);
            workbook.Close();

            // MainForm stores this path and passes it to AskAndOpen.
            return filePath;
        }
    }
}
