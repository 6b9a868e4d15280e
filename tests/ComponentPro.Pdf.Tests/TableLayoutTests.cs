using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf.Tables;
using Xunit;
using Reader = UglyToad.PdfPig.PdfDocument;

namespace ComponentPro.Pdf.Tests
{
    /// <summary>
    /// 031's simple table laid over pages: its row, cell and page events, the page breaks, the
    /// header, and the rules of its column range and row events.
    /// </summary>
    public class TableLayoutTests
    {
        public TableLayoutTests()
        {
            PdfTestSupport.Accept();
        }

        private static DataTable Orders(int count)
        {
            DataTable data = new DataTable();
            data.Columns.Add("Order", typeof(int));
            data.Columns.Add("Customer");
            data.Columns.Add("Amount", typeof(decimal));
            for (int i = 1; i <= count; i++)
            {
                data.Rows.Add(i, "Customer " + i, i * 2.5m);
            }
            return data;
        }

        private static string PageText(string file, int page)
        {
            using (PdfImportedDocument document = new PdfImportedDocument(file))
            {
                return document.Pages[page - 1].ExtractText();
            }
        }

        [Fact]
        public void DataTableIsLaidOverPagesWithRowCellAndPageEvents()
        {
            PdfDocument document = new PdfDocument();
            PdfSimpleTable table = new PdfSimpleTable { DataSource = Orders(150) };
            table.Style.ShowHeader = true;
            List<int[]> pages = new List<int[]>();
            List<int> completedRows = new List<int>();
            int cells = 0;
            table.AfterPageLayout += (s, e) =>
            {
                SimpleTableAfterPageLayoutEventArgs args = (SimpleTableAfterPageLayoutEventArgs)e;
                pages.Add(new[] { args.StartRowIndex, args.EndRowIndex });
            };
            table.AfterRowLayout += (s, e) => { if (e.LayoutCompleted) completedRows.Add(e.RowIndex); };
            table.AfterCellLayout += (s, e) => cells++;

            PdfLayoutResult result = table.Draw(document.Pages.Add(), new PointF(0, 0));

            Assert.True(document.Pages.Count > 1);
            Assert.Equal(document.Pages.Count, pages.Count);
            Assert.Equal(0, pages[0][0]);
            Assert.Equal(149, pages.Last()[1]);
            for (int i = 1; i < pages.Count; i++)
            {
                // Each page goes on with the row after the last one of the page before.
                Assert.Equal(pages[i - 1][1] + 1, pages[i][0]);
            }
            // The header and every data row are completed once.
            Assert.Equal(151, completedRows.Count);
            Assert.Equal(151 * 3, cells);
            Assert.Same(document.Pages[document.Pages.Count - 1], result.Page);

            string file = Path.Combine(PdfTestSupport.NewFolder(), "table.pdf");
            document.Save(file);
            PdfTestSupport.Run("qpdf", "--check", file);
            string first = PageText(file, 1);
            Assert.StartsWith("Order Customer Amount\r\n1 Customer 1 2.5\r\n", first);
            Assert.EndsWith("150 Customer 150 375.0\r\n", PageText(file, document.Pages.Count));
            // Without RepeatHeader the header stands on the first page only.
            Assert.StartsWith((pages[1][0] + 1) + " Customer", PageText(file, 2));
        }

        [Fact]
        public void RepeatedHeaderStandsAtTheTopOfEveryPage()
        {
            PdfDocument document = new PdfDocument();
            PdfSimpleTable table = new PdfSimpleTable { DataSource = Orders(150) };
            table.Style.ShowHeader = true;
            table.Style.RepeatHeader = true;
            table.Draw(document.Pages.Add(), new PointF(0, 0));

            string file = Path.Combine(PdfTestSupport.NewFolder(), "header.pdf");
            document.Save(file);
            for (int page = 1; page <= document.Pages.Count; page++)
            {
                Assert.StartsWith("Order Customer Amount\r\n", PageText(file, page));
            }
        }

        private static PdfSimpleTable TallRows(out List<AfterRowLayoutEventArgs> rows)
        {
            PdfSimpleTable table = new PdfSimpleTable();
            table.Columns.Add(new PdfColumn("Text"));
            string tall = string.Join("\n", Enumerable.Range(1, 30).Select(i => "line " + i).ToArray());
            table.Rows.Add(new object[] { tall });
            table.Rows.Add(new object[] { tall });
            List<AfterRowLayoutEventArgs> events = new List<AfterRowLayoutEventArgs>();
            table.AfterRowLayout += (s, e) => events.Add(e);
            rows = events;
            return table;
        }

        [Fact]
        public void RowThatDoesNotFitIsSplitOrMovedWholeByTheBreakType()
        {
            // Two rows of 30 lines on A6 pages: the second row does not fit below the first.
            PdfDocument split = new PdfDocument();
            split.PageSettings.Size = PdfPageSize.A6;
            List<AfterRowLayoutEventArgs> splitRows;
            TallRows(out splitRows).Draw(split.Pages.Add(), new PointF(0, 0));

            PdfDocument whole = new PdfDocument();
            whole.PageSettings.Size = PdfPageSize.A6;
            List<AfterRowLayoutEventArgs> wholeRows;
            TallRows(out wholeRows).Draw(whole.Pages.Add(), new PointF(0, 0),
                new PdfLayoutSettings { Break = PdfLayoutBreakType.FitElement });

            // Fit page: a row stops at the page bottom and its rest goes on the next page.
            Assert.Contains(splitRows, e => !e.LayoutCompleted);
            Assert.Equal(2, splitRows.Count(e => e.LayoutCompleted));
            // Fit element: the second row starts on a new page, whole; it is never cut.
            Assert.Equal(2, wholeRows.Count(e => e.LayoutCompleted));
            Assert.DoesNotContain(wholeRows, e => !e.LayoutCompleted && e.RowIndex == 1);

            string file = Path.Combine(PdfTestSupport.NewFolder(), "whole.pdf");
            whole.Save(file);
            Assert.StartsWith("line 1\r\n", PageText(file, 2));
            string splitFile = Path.Combine(PdfTestSupport.NewFolder(), "split.pdf");
            split.Save(splitFile);
            // The cut row's next line opens the next page, then its other lines follow.
            string second = PageText(splitFile, 2);
            Assert.DoesNotContain("line 1\r\n", second.Substring(0, 10));
            Assert.Contains("line 30\r\n", second);
        }

        [Fact]
        public void ColumnRangeIsCheckedAndCropsTheRows()
        {
            PdfDocument document = new PdfDocument();
            PdfPage page = document.Pages.Add();
            PdfSimpleTable table = new PdfSimpleTable { DataSource = Orders(3) };
            List<string> values = new List<string>();
            table.AfterCellLayout += (s, e) => values.Add(e.Value);

            table.Draw(page, new PointF(0, 0), new PdfSimpleTableLayoutSettings { StartColumnIndex = 1, EndColumnIndex = 2 });
            Assert.Equal(new[] { "Customer 1", "2.5", "Customer 2", "5.0", "Customer 3", "7.5" }, values);

            Assert.Throws<PdfSimpleTableException>(() =>
                table.Draw(page, new PointF(0, 0), new PdfSimpleTableLayoutSettings { StartColumnIndex = 2, EndColumnIndex = 1 }));
            Assert.Throws<PdfSimpleTableException>(() =>
                table.Draw(page, new PointF(0, 0), new PdfSimpleTableLayoutSettings { StartColumnIndex = 0, EndColumnIndex = 3 }));
            Assert.Throws<PdfSimpleTableException>(() => new PdfSimpleTable().Draw(page, new PointF(0, 0)));
            // A table cannot start right of the page.
            Assert.Throws<PdfSimpleTableException>(() => table.Draw(page, new PointF(1000, 0)));
        }

        [Fact]
        public void CroppedColumnsKeepTheirOwnStringFormat()
        {
            PdfDocument document = new PdfDocument();
            PdfSimpleTable table = new PdfSimpleTable { DataSource = Orders(1) };
            table.Columns[2].StringFormat = new PdfStringFormat(PdfTextAlignment.Right);
            table.Draw(document.Pages.Add(), new PointF(0, 0), new PdfSimpleTableLayoutSettings { StartColumnIndex = 2, EndColumnIndex = 2 });

            string file = Path.Combine(PdfTestSupport.NewFolder(), "range.pdf");
            document.Save(file);
            using (Reader pdf = Reader.Open(file))
            {
                // The Amount column is right-aligned, though it is the first one drawn.
                UglyToad.PdfPig.Content.Page page = pdf.GetPage(1);
                Assert.True(page.GetWords().Single(w => w.Text == "2.5").BoundingBox.Left > page.Width / 2);
            }
        }

        [Fact]
        public void RowEventsSkipSpanAndBreakThePage()
        {
            PdfDocument document = new PdfDocument();
            PdfPage page = document.Pages.Add();
            PdfSimpleTable table = new PdfSimpleTable { DataSource = Orders(5) };
            List<string> cells = new List<string>();
            List<int> pageStarts = new List<int>();
            bool cancelled = false;
            table.AfterCellLayout += (s, e) => cells.Add(e.RowIndex + ":" + e.CellIndex);
            table.AfterPageLayout += (s, e) => pageStarts.Add(((SimpleTableAfterPageLayoutEventArgs)e).StartRowIndex);
            table.BeforeRowLayout += (s, e) =>
            {
                if (e.RowIndex == 0) e.ColumnSpanMap = new[] { 2, 0, 1 };
                if (e.RowIndex == 1) e.Skip = true;
                if (e.RowIndex == 3 && !cancelled) e.Cancel = cancelled = true;
            };
            table.Draw(page, new PointF(0, 0));
            // Row 0 spans its first two columns; row 1 is skipped with its cells;
            // cancelling row 3 ends the page, and the row opens the next one.
            Assert.Equal(new[] { "0:0", "0:2", "2:0", "2:1", "2:2", "3:0", "3:1", "3:2", "4:0", "4:1", "4:2" }, cells);
            Assert.Equal(new[] { 0, 3 }, pageStarts);
            Assert.Equal(2, document.Pages.Count);

            PdfSimpleTable invalid = new PdfSimpleTable { DataSource = Orders(1) };
            invalid.BeforeRowLayout += (s, e) => e.ColumnSpanMap = new[] { -1, 1, 1 };
            Assert.Throws<PdfSimpleTableException>(() => invalid.Draw(page, new PointF(0, 0)));
        }
    }
}
