/*
 * Runs the explorer's row, column and worksheet example pages through the shared Generate helper
 * and opens what they write, reading .xlsx output with ClosedXML and .xls output with NPOI. The
 * number given to Generate goes with the extension each test appends: runs with 97 are read as
 * .xls and runs with 2007 as .xlsx. Two-step pages are driven in two ways. Some get a Check
 * delegate that selects the second radio button, so one run writes a second file with a suffix.
 * Others are clicked again on the UI thread, so the second step rewrites the same file. The
 * constructor calls Accept before every test, since xUnit builds a new instance for each one.
 */
using System.Linq;
using ClosedXML.Excel;
using ExcelExampleExplorer.Examples.Rows_and_Columns;
using ExcelExampleExplorer.Examples.Worksheets;
using NPOI.SS.UserModel;
using Xunit;
using static ComponentPro.Excel.Tests.ExcelTestSupport;

namespace ComponentPro.Excel.Tests
{
    /// <summary>
    /// The jobs of 058's row and column pages and worksheet pages, read back; the two-step pages (group and
    /// ungroup, hide and show ...) run both steps on one page, as the explorer does.
    /// </summary>
    public class SheetPageTests
    {
        public SheetPageTests()
        {
            Accept();
        }

        /// <summary>
        /// Opens a whole workbook by path; every caller disposes it in a using block.
        /// </summary>
        private static XLWorkbook Book(string file)
        {
            return new XLWorkbook(file);
        }

        [Fact]
        public void AdjustingSetsStandardAndOwnSizes()
        {
            // NPOI reports column widths in 1/256 of a character, so 24 * 256 is a width of 24
            // characters; row heights are in points.
            ISheet sheet = ReadXls(Generate<Adjusting_Rows_and_Columns>(97).OutputFile + ".xls").GetSheetAt(0);
            Assert.Equal(20, sheet.DefaultRowHeightInPoints);
            Assert.Equal(20, sheet.DefaultColumnWidth);
            Assert.Equal(24 * 256, sheet.GetColumnWidth(0));
            Assert.Equal(12 * 256, sheet.GetColumnWidth(1));
            Assert.Equal(12, sheet.GetRow(0).HeightInPoints);
        }

        [Fact]
        public void AutofitKeepsTheRotatedBoldStyle()
        {
            ICell cell = ReadXlsx(Generate<Autofit>(2007).OutputFile + ".xlsx").GetSheetAt(0).GetRow(0).GetCell(0);
            // Rotation is in degrees. The font is looked up through the workbook because a cell
            // style holds only a font index.
            Assert.Equal(45, cell.CellStyle.Rotation);
            Assert.True(cell.CellStyle.GetFont(cell.Sheet.Workbook).IsBold);
        }

        [Fact]
        public void GroupThenUngroupRowsAndColumns()
        {
            // The Check delegate selects the ungroup button, so this one run writes the grouped
            // book and then an _Ungrouped copy.
            var page = Generate<Grouping>(2007, null, Check<Grouping>("rbtUngroup"));
            using (XLWorkbook grouped = Book(page.OutputFile + ".xlsx"))
            {
                // ClosedXML counts sheets, rows and columns from 1, so this is row 10 and column C
                // of the first sheet; level 1 is one grouping level.
                Assert.Equal(1, grouped.Worksheet(1).Row(10).OutlineLevel);
                Assert.Equal(1, grouped.Worksheet(1).Column(3).OutlineLevel);
            }
            using (XLWorkbook ungrouped = Book(page.OutputFile + "_Ungrouped.xlsx"))
            {
                Assert.Equal(0, ungrouped.Worksheet(1).Row(10).OutlineLevel);
                Assert.Equal(0, ungrouped.Worksheet(1).Column(3).OutlineLevel);
            }
        }

        [Fact]
        public void InsertThenDeleteRowsAndColumns()
        {
            // Selecting the delete button makes the run write the inserted book and then a
            // _RowsColumnsDeleted copy.
            var page = Generate<Insert_Delete_Rows_and_Columns>(2007, null, Check<Insert_Delete_Rows_and_Columns>("rbtDelete"));
            using (XLWorkbook inserted = Book(page.OutputFile + ".xlsx"))
            {
                IXLWorksheet sheet = inserted.Worksheet(1);
                // After insertion the headers stay in row 1, A2 is blank and the data reaches down
                // to A10.
                Assert.Equal("Country", sheet.Cell("A1").GetString());
                Assert.Equal("Quarter", sheet.Cell("E1").GetString());
                Assert.True(sheet.Cell("A2").IsEmpty());
                Assert.Equal("USA", sheet.Cell("A10").GetString());
            }
            using (XLWorkbook deleted = Book(page.OutputFile + "_RowsColumnsDeleted.xlsx"))
            {
                IXLWorksheet sheet = deleted.Worksheet(1);
                // The same two labels are tracked: Quarter moves from E1 to B1, three columns
                // left, and USA moves from A10 to A2, eight rows up, leaving E1 empty.
                Assert.Equal("Quarter", sheet.Cell("B1").GetString());
                Assert.Equal("USA", sheet.Cell("A2").GetString());
                Assert.True(sheet.Cell("E1").IsEmpty());
            }
        }

        [Fact]
        public void CustomDocumentPropertiesAreWrittenInBothFormats()
        {
            using (XLWorkbook book = Book(Generate<Adding_Custom_Document_Properties>(2007).OutputFile + ".xlsx"))
            {
                Assert.Equal("Joe", book.CustomProperty("My Author").GetValue<string>());
                Assert.Equal("ComponentPro", book.CustomProperty("Organization").GetValue<string>());
            }
            // The .xls custom properties sit in the document summary information, which NPOI
            // exposes on HSSFWorkbook, hence the cast.
            var binary = (NPOI.HSSF.UserModel.HSSFWorkbook)ReadXls(Generate<Adding_Custom_Document_Properties>(97).OutputFile + ".xls");
            Assert.Equal("Joe", binary.DocumentSummaryInformation.CustomProperties["My Author"]);
        }

        [Fact]
        public void CopyThenMoveTheCopyFirst()
        {
            using (XLWorkbook book = Book(Generate<Copy_and_Move_Sheets>(2007).OutputFile + ".xlsx"))
            {
                // There are the three original sheets plus the copy. Skip(1) shows the originals
                // keep their order behind it, and A1 of the first sheet holds the copied text of
                // Sheet1.
                Assert.Equal(4, book.Worksheets.Count);
                Assert.Equal(new[] { "Sheet1", "Sheet2", "Sheet3" }, book.Worksheets.Skip(1).Select(s => s.Name).ToArray());
                Assert.Equal("This is sheet 1", book.Worksheet(1).Cell("A1").GetString());
            }
        }

        [Fact]
        public void FreezePanesFreezesTheFirstRow()
        {
            using (XLWorkbook book = Book(Generate<Freeze_Panes>(2007).OutputFile + ".xlsx"))
            {
                // SplitRow 1 with SplitColumn 0 means only the top row is frozen and no columns
                // are.
                Assert.Equal(1, book.Worksheet(1).SheetView.SplitRow);
                Assert.Equal(0, book.Worksheet(1).SheetView.SplitColumn);
            }
        }

        [Fact]
        public void GridLinesAreHiddenThenShown()
        {
            var page = Generate<Grid_Lines>(2007, null, Check<Grid_Lines>("rbtShow"));
            // Each using statement closes its book right after its one assertion.
            using (XLWorkbook hidden = Book(page.OutputFile + ".xlsx")) Assert.False(hidden.Worksheet(1).ShowGridLines);
            using (XLWorkbook shown = Book(page.OutputFile + "_GridLinesShown.xlsx")) Assert.True(shown.Worksheet(1).ShowGridLines);
        }

        [Fact]
        public void RowAndColumnHeadersAreHiddenThenShown()
        {
            var page = Generate<Show_Hide_Rows_and_Columns>(2007);
            // This first read is done before the second step, which rewrites this same path.
            using (XLWorkbook hidden = Book(page.OutputFile + ".xlsx")) Assert.False(hidden.Worksheet(1).ShowRowColHeaders);
            // The Show button is selected and Generate is clicked inside OnUiThread; passing null
            // and EventArgs.Empty calls the handler the way a click would.
            OnUiThread(() =>
            {
                Check<Show_Hide_Rows_and_Columns>("rbtShow")(page);
                page.GenerateButton_Click(null, System.EventArgs.Empty);
            });
            using (XLWorkbook shown = Book(page.OutputFile + ".xlsx")) Assert.True(shown.Worksheet(1).ShowRowColHeaders);
        }

        [Fact]
        public void TabsAreHiddenThenShown()
        {
            var page = Generate<Show_Hide_Tabs>(97);
            var binary = (NPOI.HSSF.UserModel.HSSFWorkbook)ReadXls(page.OutputFile + ".xls");
            // Tab display is read from the window record of the low-level internal workbook.
            Assert.False(binary.InternalWorkbook.WindowOne.DisplayTabs);
            OnUiThread(() =>
            {
                Check<Show_Hide_Tabs>("rbtShow")(page);
                page.GenerateButton_Click(null, System.EventArgs.Empty);
            });
            // The file is read again from the same path after the second click.
            binary = (NPOI.HSSF.UserModel.HSSFWorkbook)ReadXls(page.OutputFile + ".xls");
            Assert.True(binary.InternalWorkbook.WindowOne.DisplayTabs);
        }

        [Fact]
        public void WorksheetsAreHiddenThenShown()
        {
            var page = Generate<Show_Hide_Worksheets>(2007);
            using (XLWorkbook hidden = Book(page.OutputFile + ".xlsx"))
            {
                // Sheets 2 and 3 are hidden in the two different ways, Hidden and VeryHidden, and
                // both must be undone by the Show step.
                Assert.Equal(XLWorksheetVisibility.Hidden, hidden.Worksheet(2).Visibility);
                Assert.Equal(XLWorksheetVisibility.VeryHidden, hidden.Worksheet(3).Visibility);
            }
            OnUiThread(() =>
            {
                Check<Show_Hide_Worksheets>("rbtShow")(page);
                page.GenerateButton_Click(null, System.EventArgs.Empty);
            });
            using (XLWorkbook shown = Book(page.OutputFile + ".xlsx"))
            {
                // Every sheet, the first included, must be Visible after the Show step.
                Assert.True(shown.Worksheets.All(s => s.Visibility == XLWorksheetVisibility.Visible));
            }
        }
    }
}
