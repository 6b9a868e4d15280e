using System.IO;
using System.Linq;
using ClosedXML.Excel;
using NPOI.SS.UserModel;
using ComponentPro.Licensing.Excel;
using Xunit;

// The licence test changes the manager's state, which every other test needs accepted.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.Excel.Tests
{
    /// <summary>
    /// The jobs of the sample programs 130, 131 and 133, run through their examples as their forms run them, the
    /// written workbooks read back.
    /// </summary>
    public class SampleProgramTests
    {
        public SampleProgramTests()
        {
            ExcelTestSupport.Accept();
        }

        [Fact]
        public void PageSetupHeadersandFootersWritesPageSetupHeadersAndAPivotTableInBothFormats()
        {
            object example = ExcelTestSupport.CreateExample("PageSetupHeadersandFooters", ExcelTestSupport.NewFolder());
            string xlsx = ExcelTestSupport.Execute(example, ExcelVersion.Excel2010);
            Assert.EndsWith(".xlsx", xlsx);
            using (var book = new XLWorkbook(xlsx))
            {
                IXLWorksheet sheet = book.Worksheet(1);
                Assert.Equal("&P", sheet.PageSetup.Header.Center.GetText(XLHFOccurrence.OddPages));
                Assert.Equal("&D", sheet.PageSetup.Header.Left.GetText(XLHFOccurrence.OddPages));
                Assert.Equal("&G", sheet.PageSetup.Header.Right.GetText(XLHFOccurrence.OddPages));
                Assert.Equal("&F", sheet.PageSetup.Footer.Center.GetText(XLHFOccurrence.OddPages));
                Assert.Equal("&A", sheet.PageSetup.Footer.Left.GetText(XLHFOccurrence.OddPages));
                Assert.Equal(2.0, sheet.PageSetup.Margins.Left);
                Assert.Equal(90, sheet.PageSetup.Scale);
                Assert.Equal(XLPaperSize.A3Paper, sheet.PageSetup.PaperSize);
                // Two rows were inserted above the data, and the note is merged over A1:J1.
                Assert.StartsWith("Note:", sheet.Cell("A1").GetString());
                Assert.True(sheet.Cell("A1").IsMerged());
                Assert.Equal("Brand", sheet.Cell("A3").GetString());
                Assert.Equal(2500, sheet.Cell("C4").GetDouble());
                // The pivot table's source A1:C10 starts at the header row: its field names are Brand, Quarter and Sales.
                IXLPivotTable table = sheet.PivotTables.Single();
                Assert.Equal("PivotTableForChart", table.Name);
                Assert.Equal(new[] { "Quarter", "Brand" }, table.RowLabels.Select(f => f.SourceName).ToArray());
                Assert.Equal("Sum of Sales", table.Values.Single().CustomName);
            }
            // The right header's picture is the logo, in the header pictures' drawing the sheet names.
            Assert.Contains("<legacyDrawingHF r:id=", ExcelTestSupport.Part(xlsx, "xl/worksheets/sheet1.xml"));
            Assert.Contains("<v:shape id=\"RH\"", ExcelTestSupport.Part(xlsx, "xl/drawings/vmlDrawingHF1.vml"));
            Assert.Contains("Target=\"../media/headerImage1.png\"", ExcelTestSupport.Part(xlsx, "xl/drawings/_rels/vmlDrawingHF1.vml.rels"));
            // Its report (moved with the rows to F17) sums the sales by quarter, then brand.
            ISheet report = ExcelTestSupport.ReadXlsx(xlsx).GetSheetAt(0);
            Assert.Equal("Row Labels", report.GetRow(16).GetCell(5).StringCellValue);
            Assert.Equal("Qtr3", report.GetRow(17).GetCell(5).StringCellValue);
            Assert.Equal(2500 + 1600 + 2020 + 3420 + 3430, report.GetRow(17).GetCell(6).NumericCellValue);

            string xls = ExcelTestSupport.Execute(example, ExcelVersion.Excel97To2003);
            Assert.EndsWith(".xls", xls);
            IWorkbook binary = ExcelTestSupport.ReadXls(xls);
            ISheet first = binary.GetSheetAt(0);
            Assert.Equal("&P", first.Header.Center);
            Assert.Equal(8, first.PrintSetup.PaperSize);
            Assert.Equal("Qtr3", first.GetRow(17).GetCell(5).StringCellValue);
            Assert.Equal(2500 + 1600 + 2020 + 3420 + 3430, first.GetRow(17).GetCell(6).NumericCellValue);
        }
    
        [Fact]
        public void TheExplorerHasEveryDataFileUnderItsOwnName()
        {
            // 058's pages open both logo.gif and Logo.gif from the explorer's own ExcelCommonData.
            string data = ExcelTestSupport.TreePath("build/SampleFramework/ExcelCommonData");
            string copied = ExcelTestSupport.TreePath("build/ExcelExampleExplorer/bin/Debug/net48/ExcelCommonData");
            Assert.Equal(Directory.GetFiles(data).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal),
                Directory.GetFiles(copied).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
        }

        [Fact]
        public void PivotChartWritesAPivotTableAndAStackedColumnChartOfIt()
        {
            object example = ExcelTestSupport.CreateExample("PivotChart", ExcelTestSupport.NewFolder());
            string xlsx = ExcelTestSupport.Execute(example, ExcelVersion.Excel2007);
            using (var book = new XLWorkbook(xlsx))
            {
                IXLPivotTable table = book.Worksheet(1).PivotTables.Single();
                Assert.Equal(new[] { "Quarter", "Sport" }, table.RowLabels.Select(f => f.SourceName).ToArray());
                Assert.Equal("PivotChart", book.Worksheet(4).Name);
            }
            // The report: Qtr3 holds Golf 1500 + 6430 and Tennis 600 + 4070.
            IWorkbook report = ExcelTestSupport.ReadXlsx(xlsx);
            Assert.Equal(3, report.ActiveSheetIndex);
            ISheet first = report.GetSheetAt(0);
            Assert.Equal("Qtr3", first.GetRow(20).GetCell(4).StringCellValue);
            Assert.Equal(1500 + 6430 + 600 + 4070, first.GetRow(20).GetCell(5).NumericCellValue);
            Assert.Equal("Golf", first.GetRow(21).GetCell(4).StringCellValue);
            Assert.Equal(1500 + 6430, first.GetRow(21).GetCell(5).NumericCellValue);
            string chart = ExcelTestSupport.Part(xlsx, "xl/charts/chart1.xml");
            Assert.Contains("<c:grouping val=\"stacked\"", chart);
            Assert.Contains("<c:barDir val=\"col\"", chart);
            Assert.Contains("PivotTableForChart</c:name>", chart);
            Assert.Contains("<c:v>7930</c:v>", chart);
        }
    
        [Fact]
        public void PivotChartIsRefusedForExcel97To2003()
        {
            string folder = ExcelTestSupport.NewFolder();
            object example = ExcelTestSupport.CreateExample("PivotChart", folder);
            string file = "not run";
            string message = null;
            ExcelTestSupport.OnUiThread(() =>
            {
                // The refusal is an error box: it is read and closed as a user would.
                var timer = new System.Windows.Forms.Timer { Interval = 300 };
                timer.Tick += (sender, e) =>
                {
                    foreach (System.Windows.Forms.Form box in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToArray())
                    {
                        // Mono's message box draws its text, kept in its msgbox_text field.
                        var text = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                        message = box.Text + ": " + (text == null ? null : text.GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                file = ExcelTestSupport.Execute(example, ExcelVersion.Excel97To2003);
                timer.Stop();
            });
            Assert.Null(file);
            Assert.Contains("Not available in Excel 97 to 2003", message);
            Assert.Empty(System.IO.Directory.GetFiles(folder));
        }

        [Fact]
        public void SalesReportImportsTheShippedOrdersOfNorthwindUnderItsTitle()
        {
            object example = ExcelTestSupport.CreateExample("SalesReport", ExcelTestSupport.NewFolder());
            string xlsx = ExcelTestSupport.Execute(example, ExcelVersion.Excel2016);
            using (var book = new XLWorkbook(xlsx))
            {
                IXLWorksheet sheet = book.Worksheets.Single();
                Assert.Equal("Sales Report", sheet.Name);
                Assert.Equal("Sales Report", sheet.Cell("A1").GetString());
                Assert.True(sheet.Cell("A1").Style.Font.Bold && sheet.Cell("A1").Style.Font.Italic);
                Assert.Equal(13, sheet.Cell("A1").Style.Font.FontSize);
                Assert.Equal("A1:D1", sheet.MergedRanges.Single().RangeAddress.ToString());
                Assert.Equal(new[] { "ShippedDate", "OrderID", "Subtotal" }, new[] { "B2", "C2", "D2" }.Select(a => sheet.Cell(a).GetString()).ToArray());
                Assert.True(sheet.Cell("D2").Style.Font.Bold);
                // The five shipped orders of the six (10253 is not shipped).
                var orders = Enumerable.Range(3, 5).Select(r => sheet.Cell(r, 3).GetDouble()).OrderBy(o => o).ToArray();
                Assert.Equal(new double[] { 10248, 10249, 10250, 10251, 10252 }, orders);
                Assert.True(sheet.Cell(8, 3).IsEmpty());
                int row = Enumerable.Range(3, 5).Single(r => sheet.Cell(r, 3).GetDouble() == 10249);
                Assert.Equal(new System.DateTime(1996, 7, 10), sheet.Cell(row, 2).GetDateTime());
                Assert.Equal(1863.4, sheet.Cell(row, 4).GetDouble(), 6);
            }
        }
    
        [Fact]
        public void WorkbooksAreRefusedWithoutAValidLicenceKey()
        {
            try
            {
                ExcelTestSupport.SetLicence(null, -1);
                Assert.Throws<UltimateLicenseException>(() => new WorkbookManager());
                LicenseManager.SetLicenseKey("not a key");
                Assert.Throws<UltimateLicenseException>(() => new WorkbookManager());
            }
            finally
            {
                ExcelTestSupport.Accept();
            }
        }
    }
}
