/*
 * Checks the formatting, report, page setup and pivot example pages. Each test generates the
 * workbook, then reads back cells, styles, merged ranges, page settings and pivot output with
 * ClosedXML, NPOI and raw package parts. For the merge pages, a page action built by Check picks
 * the unmerge option by its control name, so one run writes both a merged file and an _Unmerged
 * copy. The constructor calls Accept so that each test starts in the accepted licence state.
 */
using System.Linq;
using ClosedXML.Excel;
using ExcelExampleExplorer.Examples.Formatting;
using ExcelExampleExplorer.Examples.Northwind_Reports;
using ExcelExampleExplorer.Examples.Page_Setup;
using ExcelExampleExplorer.Examples.Pivot_Tables;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;
using static ComponentPro.Excel.Tests.ExcelTestSupport;

namespace ComponentPro.Excel.Tests
{
    /// <summary>
    /// The jobs of 058's formatting, Northwind report, page setup and pivot pages, read back.
    /// </summary>
    public class ReportPageTests
    {
        public ReportPageTests()
        {
            // This runs before every test, because xUnit creates a fresh instance for each one.
            Accept();
        }

        [Fact]
        public void GradientFillFillsTheCellFromRedToBlue()
        {
            string file = Generate<Gradient_Fill>(2007).OutputFile + ".xlsx";
            ICell cell = ReadXlsx(file).GetSheetAt(0).GetRow(0).GetCell(0);
            // The cell's XF record holds fillId, an index into the styles fill table; that entry
            // must be a gradient rather than a pattern fill.
            var fill = ((XSSFCellStyle)cell.CellStyle).GetCoreXf().fillId;
            Assert.NotNull(((XSSFWorkbook)cell.Sheet.Workbook).GetStylesSource().GetFillAt((int)fill).GetCTFill().gradientFill);
            string styles = Part(file, "xl/styles.xml");
            // A path gradient runs from stop 0 to stop 1; colours are ARGB with a full alpha byte.
            Assert.Matches("<gradientFill type=\"path\"[^>]*><stop position=\"0\"><color rgb=\"FFFF0000\"/></stop><stop position=\"1\"><color rgb=\"FF0000FF\"/>", styles);
            // NPOI reports Rotation in degrees.
            Assert.Equal(45, cell.CellStyle.Rotation);
            Assert.True(cell.CellStyle.GetFont(cell.Sheet.Workbook).IsBold);
            // The row is fitted to the turned text: far taller than one line.
            Assert.True(cell.Row.HeightInPoints > 60, "row height " + cell.Row.HeightInPoints);
        }

        [Fact]
        public void MergeThenUnmergeTheSavedFile()
        {
            // One run writes OutputFile.xlsx, merged, and then OutputFile_Unmerged.xlsx from it.
            var page = Generate<Merging_and_Unmerging_Cells>(2007, null, Check<Merging_and_Unmerging_Cells>("rbtUnmerge"));
            using (var merged = new XLWorkbook(page.OutputFile + ".xlsx"))
            {
                IXLWorksheet sheet = merged.Worksheet(1);
                Assert.Equal("A1:C5", sheet.MergedRanges.Single().RangeAddress.ToString());
                // Colours are compared by ARGB value, so a palette colour and an equal RGB colour
                // count as the same.
                Assert.Equal(XLColor.FromIndex(13).Color.ToArgb(), sheet.Cell("A1").Style.Fill.BackgroundColor.Color.ToArgb());
            }
            using (var unmerged = new XLWorkbook(page.OutputFile + "_Unmerged.xlsx"))
            {
                Assert.Empty(unmerged.Worksheet(1).MergedRanges);
                Assert.Equal("Merged Cell", unmerged.Worksheet(1).Cell("A1").GetString());
            }
        }

        [Fact]
        public void AnXlsOpenedAndSavedAsXlsxKeepsItsValuesAndStyles()
        {
            // The merge writes a .xls (Excel 97-2003); the user picks Excel 2007, and the unmerge opens the .xls and
            // writes a .xlsx.
            var page = Generate<Merging_and_Unmerging_Cells>(97, null, p =>
            {
                Check<Merging_and_Unmerging_Cells>("rbtUnmerge")(p);
                // The version changes only after the first save, so the merge still writes .xls
                // and the unmerge writes .xlsx.
                p.ExcelVersion = 2007;
            });
            // The .xls keeps its single merged region; the .xlsx copy must keep value, bold and
            // fill while dropping the merge.
            Assert.Equal(1, ReadXls(page.OutputFile + ".xls").GetSheetAt(0).NumMergedRegions);
            using (var unmerged = new XLWorkbook(page.OutputFile + "_Unmerged.xlsx"))
            {
                IXLCell cell = unmerged.Worksheet(1).Cell("A1");
                Assert.Empty(unmerged.Worksheet(1).MergedRanges);
                Assert.Equal("Merged Cell", cell.GetString());
                Assert.True(cell.Style.Font.Bold);
                Assert.Equal(XLColor.FromIndex(13).Color.ToArgb(), cell.Style.Fill.BackgroundColor.Color.ToArgb());
            }
        }

        [Fact]
        public void RichTextSetsTheFontOfPartsOfACellAndOfAComment()
        {
            ISheet sheet = ReadXlsx(Generate<Rich_text_Formatting>(2007).OutputFile + ".xlsx").GetSheetAt(0);
            var text = (XSSFRichTextString)sheet.GetRow(0).GetCell(0).RichStringCellValue;
            Assert.Equal("This is a rich-text", text.String);
            // Index 0 lies in the bold italic run.
            Assert.True(text.GetFontAtIndex(0).IsBold && text.GetFontAtIndex(0).IsItalic);
            // Index 5, the "i" of "is", must not be bold; NPOI may return null for a run with
            // default formatting, hence the guard.
            Assert.False(text.GetFontAtIndex(5) != null && text.GetFontAtIndex(5).IsBold);
            var comment = (XSSFRichTextString)sheet.GetCellComment(new NPOI.SS.Util.CellAddress("A4")).String;
            Assert.Equal("This is a rich-text comment", comment.String);
            // Index 12 is the "c" of "rich", so the comment's bold run covers that word.
            Assert.True(comment.GetFontAtIndex(12).IsBold);
        }

        [Fact]
        public void TextWrappingWrapsTheCell()
        {
            using (var book = new XLWorkbook(Generate<Text_Wrapping>(2007).OutputFile + ".xlsx"))
            {
                Assert.True(book.Worksheet(1).Cell("A1").Style.Alignment.WrapText);
            }
        }

        [Fact]
        public void InvoicePrintsEachOrderWithItsLines()
        {
            using (var book = new XLWorkbook(Generate<Invoice>(2007).OutputFile + ".xlsx"))
            {
                IXLWorksheet sheet = book.Worksheets.Single();
                Assert.Equal("Invoice", sheet.Name);
                // Six invoice titles and six pictures show one block and one picture per order,
                // all on the single sheet.
                Assert.Equal(6, sheet.CellsUsed(c => c.GetString() == "INVOICE").Count());
                Assert.Equal(6, sheet.Pictures.Count);
                // The newest order comes first: 10253, one line.
                Assert.Equal(10253, sheet.Cell(12, 2).GetDouble());
                // The customer name sits at F8 and the order's only line at row 15, with the
                // quantity in column E.
                Assert.Equal("Hanari Carnes", sheet.Cell(8, 6).GetString());
                Assert.Equal("Gorgonzola Telino", sheet.Cell(15, 1).GetString());
                Assert.Equal(200, sheet.Cell(15, 5).GetDouble());
                // The medium bottom border at C6 and the bold 16-point text at D2 are the header
                // styling.
                Assert.Equal(XLBorderStyleValues.Medium, sheet.Cell(6, 3).Style.Border.BottomBorder);
                Assert.True(sheet.Cell(2, 4).Style.Font.Bold);
                Assert.Equal(16, sheet.Cell(2, 4).Style.Font.FontSize);
            }
        }

        [Fact]
        public void SalesReportImportsTheShippedOrders()
        {
            using (var book = new XLWorkbook(Generate<Sales_Report>(2007).OutputFile + ".xlsx"))
            {
                IXLWorksheet sheet = book.Worksheets.Single();
                Assert.Equal("Subtotal", sheet.Cell("D2").GetString());
                // Column C's used cells include its header, so subtracting one counts five orders.
                Assert.Equal(5, sheet.Column(3).CellsUsed().Count() - 1);
            }
        }

        [Fact]
        public void SalesByYearSumsEachQuarterAndYear()
        {
            using (var book = new XLWorkbook(Generate<Sales_by_Year>(2007).OutputFile + ".xlsx"))
            {
                IXLWorksheet sheet = book.Worksheets.Single();
                Assert.Equal("1996 Sales Summary", sheet.Cell("A2").GetString());
                // Row 4 is the first quarter with data: two orders, whose sum is 2129.4. B4 holds
                // the quarter; its value is not decoded here.
                Assert.Equal(3, sheet.Cell("B4").GetDouble());
                Assert.Equal(2, sheet.Cell("C4").GetDouble());
                Assert.Equal(266 + 1863.4, sheet.Cell("D4").GetDouble(), 6);
                Assert.Equal("Total:", sheet.Cell("B6").GetString());
                Assert.Equal(3, sheet.Cell("C6").GetDouble());
                // The total counts three orders and adds the next row's 291.2, giving 2420.6;
                // doubles are compared to six decimal places.
                Assert.Equal(266 + 1863.4 + 291.2, sheet.Cell("D6").GetDouble(), 6);
                Assert.Equal("1997 Sales Summary", sheet.Cell("A8").GetString());
            }
        }

        [Fact]
        public void PageBreaksAreSetAboveAndLeftOfTheirCells()
        {
            ISheet sheet = ReadXls(Generate<Page_Breaks>(97).OutputFile + ".xls").GetSheetAt(0);
            // NPOI returns the break indexes as arrays, compared in order.
            Assert.Equal(new[] { 103, 198 }, sheet.RowBreaks);
            Assert.Equal(new[] { 6 }, sheet.ColumnBreaks);
        }

        [Fact]
        public void PageSetupSetsHeadersFootersAndPaper()
        {
            using (var book = new XLWorkbook(Generate<Page_Setup_Headers_and_Footers>(2010).OutputFile + ".xlsx"))
            {
                IXLWorksheet sheet = book.Worksheet(1);
                Assert.Equal(XLPaperSize.A4Paper, sheet.PageSetup.PaperSize);
                // The &A code prints the sheet name, and the top margin is in ClosedXML's unit,
                // inches.
                Assert.Equal("&A", sheet.PageSetup.Footer.Left.GetText(XLHFOccurrence.OddPages));
                Assert.Equal(2.0, sheet.PageSetup.Margins.Top);
                // The setup page also carries a pivot table, found by its name.
                Assert.Equal("PivotTableForChart", sheet.PivotTables.Single().Name);
            }
        }

        [Fact]
        public void PivotTableSumsTheSalesByQuarterAndBrand()
        {
            string file = Generate<Pivot_Table>(2010).OutputFile + ".xlsx";
            using (var book = new XLWorkbook(file))
            {
                IXLPivotTable table = book.Worksheet(1).PivotTables.Single();
                // The order of the row fields matters: Quarter is the outer field and Brand the
                // inner.
                Assert.Equal(new[] { "Quarter", "Brand" }, table.RowLabels.Select(f => f.SourceName).ToArray());
            }
            ISheet sheet = ReadXlsx(file).GetSheetAt(0);
            // NPOI counts from zero, so row 15 and cell 5 mean F16, where Qtr3 totals five sales.
            Assert.Equal("Qtr3", sheet.GetRow(15).GetCell(5).StringCellValue);
            Assert.Equal(2500 + 1600 + 2020 + 3420 + 3430, sheet.GetRow(15).GetCell(6).NumericCellValue);
            // Row 23 is F24, the grand total line of the pivot report.
            Assert.Equal("Grand Total", sheet.GetRow(23).GetCell(5).StringCellValue);
        }

        [Fact]
        public void PivotChartIsAClusteredColumnChartOfTheTable()
        {
            string file = Generate<Pivot_Chart>(2007).OutputFile + ".xlsx";
            // Index 3 is the fourth sheet, the one that holds the chart.
            Assert.Equal("PivotChart", ReadXlsx(file).GetSheetAt(3).SheetName);
            string chart = Part(file, "xl/charts/chart1.xml");
            // This page's chart is clustered, while the sample program's pivot chart is stacked.
            Assert.Contains("<c:grouping val=\"clustered\"", chart);
            Assert.Contains("PivotTableForChart</c:name>", chart);
        }
    }
}
