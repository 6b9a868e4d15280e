/*
 * Checks the example pages for form controls, data, comments, hyperlinks, OLE objects and
 * pictures. Each test generates a page's workbook in one or both formats, then reads it back with
 * ClosedXML, NPOI, raw package parts or the Open XML validator. Three private helpers wrap the
 * common reads: the first worksheet, a cell comment's text, and the VML text that holds form
 * controls. Tests that need a Windows Forms message loop run their body through OnUiThread. The
 * web image test starts a one-shot loopback HTTP server and swaps the process-wide default proxy,
 * then restores it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ClosedXML.Excel;
using ExcelExampleExplorer.Examples.Controls;
using ExcelExampleExplorer.Examples.Data;
using ExcelExampleExplorer.Examples.Drawing_Objects;
using NPOI.HSSF.UserModel;
using Xunit;
using static ComponentPro.Excel.Tests.ExcelTestSupport;

namespace ComponentPro.Excel.Tests
{
    /// <summary>
    /// The jobs of part 058's example pages, each pressed as the explorer presses it, the written workbook read back.
    /// </summary>
    public class ExamplePageTests
    {
        /// <summary>
        /// xUnit builds a fresh instance for every test, so Accept runs before each one; the
        /// licence test in SampleProgramTests ends with the same call.
        /// </summary>
        public ExamplePageTests()
        {
            Accept();
        }

        private static IXLWorksheet First(string file)
        {
            // ClosedXML numbers worksheets from 1, so this opens the workbook and returns its
            // first sheet.
            return new XLWorkbook(file).Worksheet(1);
        }

        /// <summary>A comment's text, read with NPOI.</summary>
        private static string Comment(string file, string cell)
        {
            // CellAddress parses the A1-style reference; if the cell has no comment, the chain
            // dereferences null and the test fails with an exception rather than an assertion.
            return ReadXlsx(file).GetSheetAt(0).GetCellComment(new NPOI.SS.Util.CellAddress(cell)).String.String;
        }

        /// <summary>The form controls of a .xlsx sheet: its VML drawing's text.</summary>
        private static string Controls(string file)
        {
            // Requiring the legacyDrawing reference makes the test check that the sheet actually
            // points at a VML drawing, not only that the part exists in the package.
            Assert.Contains("<legacyDrawing r:id=", Part(file, "xl/worksheets/sheet1.xml"));
            // Form controls get their own VML part, separate from the vmlDrawingOle1 and
            // vmlDrawingHF1 parts checked elsewhere.
            return Part(file, "xl/drawings/vmlDrawingControls1.vml");
        }

        [Fact]
        public void CheckboxIsLinkedToItsCellAndChecked()
        {
            // Generate takes the version number and returns the page; OutputFile has no extension,
            // so the test appends the one that matches the format.
            string file = Generate<Adding_Checkbox>(2007).OutputFile + ".xlsx";
            string vml = Controls(file);
            Assert.Contains("<x:ClientData ObjectType=\"Checkbox\">", vml);
            // FmlaLink ties the box to C2 and Checked 1 marks it ticked; the next asserts read the
            // same state back from C2 in both formats.
            Assert.Contains("<x:FmlaLink>$C$2</x:FmlaLink><x:Checked>1</x:Checked>", vml);
            Assert.Contains(">Click Here</font>", vml);
            Assert.True(First(file).Cell("C2").GetBoolean());
            // The binary format gets the plainest part: the state in the linked cell.
            Assert.True(ReadXls(Generate<Adding_Checkbox>(97).OutputFile + ".xls").GetSheetAt(0).GetRow(1).GetCell(2).BooleanCellValue);
        }

        [Fact]
        public void ComboboxListsItsFillRange()
        {
            string file = Generate<Adding_ComboBox>(2010).OutputFile + ".xlsx";
            string vml = Controls(file);
            Assert.Contains("<x:ClientData ObjectType=\"Drop\">", vml);
            // FmlaRange names seven list cells, A2 to A8, whose last entry is checked below;
            // DropLines sets how many rows the open list shows.
            Assert.Contains("<x:FmlaLink>$A$1</x:FmlaLink><x:FmlaRange>$A$2:$A$8</x:FmlaRange><x:DropStyle>Combo</x:DropStyle><x:DropLines>5</x:DropLines>", vml);
            Assert.Equal("Cisco", First(file).Cell("A8").GetString());
            Assert.True(First(file).Cell("B2").Style.Font.Bold);
        }

        [Fact]
        public void RadioButtonsShareTheirLinkedCell()
        {
            string vml = Controls(Generate<Adding_RadioButton>(2007).OutputFile + ".xlsx");
            // Splitting on the marker yields one more piece than there are matches, so Length - 1
            // counts the radio shapes: exactly two.
            Assert.Equal(2, vml.Split(new[] { "ObjectType=\"Radio\"" }, StringSplitOptions.None).Length - 1);
            // Only the first button of the group carries FirstButton and the link to A2, which the
            // whole group shares.
            Assert.Contains("<x:FmlaLink>$A$2</x:FmlaLink><x:FirstButton/>", vml);
            Assert.Contains(">Female</font>", vml);
        }

        [Fact]
        public void TextboxHoldsItsText()
        {
            string file = Generate<Adding_Textbox>(2007).OutputFile + ".xlsx";
            Assert.Contains("Type your message here", Part(file, "xl/drawings/drawing1.xml"));
            // The .xls side goes through NPOI's drawing patriarch; Single also requires the sheet
            // to hold exactly one shape.
            var binary = (HSSFPatriarch)ReadXls(Generate<Adding_Textbox>(97).OutputFile + ".xls").GetSheetAt(0).DrawingPatriarch;
            Assert.Equal("Type your message here", ((HSSFTextbox)binary.Children.Single()).String.String);
        }

        [Fact]
        public void DataFilterSetsTheFilterAndTheCountFormula()
        {
            IXLWorksheet sheet = First(Generate<Data_Filter>(2007).OutputFile + ".xlsx");
            // The filter covers the header row plus six data rows in columns A and B.
            Assert.Equal("A1:B7", sheet.AutoFilter.Range.RangeAddress.ToString());
            // SUBTOTAL with function 2 counts the numeric cells in the range, and counts only
            // visible rows once the filter hides some.
            Assert.Equal("SUBTOTAL(2,B1:B7)", sheet.Cell("E1").FormulaA1);
            Assert.Equal(2000, sheet.Cell("B2").GetDouble());
        }

        [Fact]
        public void ExportingDataFillsTheGridFromTheFile()
        {
            // Pressed in the explorer's window as a user presses it: the focus goes to the button (Return presses the
            // focused one), then the click. Mono's DataGrid fails when the focus leaves it empty.
            DataTable table = null;
            // The table is captured in the closure so the assertions can run after the UI work
            // returns.
            OnUiThread(() =>
            {
                var page = new Exporting_Data();
                using (var window = new ExcelExampleExplorer.MainForm(page))
                {
                    window.Show();
                    // DoEvents processes the pending show and focus messages before the test
                    // checks which control is active.
                    System.Windows.Forms.Application.DoEvents();
                    var load = (System.Windows.Forms.Button)window.AcceptButton;
                    // The accept button must already hold focus when the window opens; the test
                    // then focuses and clicks it as a user would.
                    Assert.Same(load, window.ActiveControl);
                    load.Focus();
                    load.PerformClick();
                    // Field reads the page's non-public grid by name; its DataSource is the table
                    // loaded from the file.
                    table = (DataTable)((System.Windows.Forms.DataGrid)Field(page, "dataGrid")).DataSource;
                }
            });
            // Ten rows with "Product Name" in row 0 show that the file's header line came in as
            // data, so the first product, Chai, sits at row 1.
            Assert.Equal(3, table.Columns.Count);
            Assert.Equal(10, table.Rows.Count);
            Assert.Equal("Product Name", table.Rows[0][1]);
            Assert.Equal("Chai", table.Rows[1][1]);
        }

        [Fact]
        public void FindAndReplaceFindsFormulasNumbersAndTextsThenReplaces()
        {
            IXLWorksheet sheet = First(Generate<Find_and_Replace>(2007).OutputFile + ".xlsx");
            // Rows A10 to A14 each hold one find result ending in the address of the cell found,
            // in the order the page searched.
            Assert.EndsWith(": C7", sheet.Cell("A10").GetString());
            Assert.EndsWith(": A5", sheet.Cell("A11").GetString());
            Assert.EndsWith(": B3", sheet.Cell("A12").GetString());
            Assert.EndsWith(": B5", sheet.Cell("A13").GetString());
            Assert.EndsWith(": A1", sheet.Cell("A14").GetString());
            Assert.Equal("Sum:", sheet.Cell("B7").GetString());
        }

        [Fact]
        public void FormulaPutsTheTextsOfColumnCIntoColumnDAsFormulas()
        {
            IXLWorksheet sheet = First(Generate<Formula>(2007).OutputFile + ".xlsx");
            foreach (int row in new[] { 19, 20, 152 })
            {
                // Column C holds the formula as text and column D the live formula; ClosedXML's
                // FormulaA1 has no leading '=', so it is trimmed from the text before comparing.
                Assert.Equal(sheet.Cell(row, 3).GetString().TrimStart('='), sheet.Cell(row, 4).FormulaA1);
            }
        }

        [Fact]
        public void ImportingDataWritesTheDataTableChosen()
        {
            // The page action runs before the page writes; index 3 selects the data source whose
            // output is titled "Import DataTable".
            var page = Generate<Importing_Data>(2007, p => ((System.Windows.Forms.ComboBox)Field(p, "cbxDataSource")).SelectedIndex = 3);
            IXLWorksheet sheet = First(page.OutputFile + ".xlsx");
            Assert.Equal("Import DataTable", sheet.Cell("A1").GetString());
            Assert.Equal("Product ID", sheet.Cell("A2").GetString());
            Assert.Equal("Aniseed Syrup", sheet.Cell("B3").GetString());
            Assert.Equal(123, sheet.Cell("C4").GetDouble());
        }

        [Fact]
        public void CommentIsAddedToTheCell()
        {
            // The comment is read with NPOI from cell B2 of the first sheet.
            Assert.Equal("This is a comment", Comment(Generate<Comments>(2007).OutputFile + ".xlsx", "B2"));
        }

        [Fact]
        public void ExtractingOleObjectOpensTheFileWithItsObjectAndAddsTheComment()
        {
            string file = Generate<Extracting_OLE_Object>(2007).OutputFile + ".xlsx";
            Assert.StartsWith("The sheet holds", First(file).Cell("A1").GetString());
            // The Package prog id marks an embedded package object in the sheet XML.
            Assert.Contains("<oleObject progId=\"Package\"", Part(file, "xl/worksheets/sheet1.xml"));
            Assert.Equal("This is a comment", Comment(file, "B2"));
        }

        [Fact]
        public void HyperlinksPointAtTheWebMailFilesAndACell()
        {
            IXLWorksheet sheet = First(Generate<Hyperlinks>(2007).OutputFile + ".xlsx");
            // External targets compare as Uri strings, so the trailing slash is part of the
            // expected value.
            Assert.Equal("http://www.productsite.example/", sheet.Cell("C5").GetHyperlink().ExternalAddress.ToString());
            Assert.Equal("mailto:test@mail.example", sheet.Cell("C7").GetHyperlink().ExternalAddress.ToString());
            Assert.Equal("Hyperlink to cell A15", sheet.Cell("C13").GetString());
            // The cell link is internal: a sheet-qualified address rather than a Uri.
            Assert.Equal("Sheet1!A15", sheet.Cell("C13").GetHyperlink().InternalAddress);
        }

        [Fact]
        public void OleObjectEmbedsTheFileInBothFormats()
        {
            // In both formats, the embedded payload must equal this source file byte for byte.
            byte[] pdf = File.ReadAllBytes(TreePath("build/SampleFramework/ExcelCommonData/Images.pdf"));
            var patriarch = (HSSFPatriarch)ReadXls(Generate<Inserting_OLE_Object>(97).OutputFile + ".xls").GetSheetAt(0).DrawingPatriarch;
            HSSFObjectData data = patriarch.Children.OfType<HSSFObjectData>().Single();
            // In .xls the object lives in its own OLE directory, and Ole10Native unwraps its
            // native data stream to recover the original bytes.
            Assert.Equal(pdf, NPOI.POIFS.FileSystem.Ole10Native.CreateFromEmbeddedOleObject((NPOI.POIFS.FileSystem.DirectoryNode)data.GetDirectory()).DataBuffer);

            string file = Generate<Inserting_OLE_Object>(2007).OutputFile + ".xlsx";
            // The icon aspect and the shape id must match exactly, while the relationship id may
            // be any number.
            Assert.Matches("<oleObject progId=\"Package\" dvAspect=\"DVASPECT_ICON\"[^>]* shapeId=\"2049\" r:id=\"rId\\d+\"", Part(file, "xl/worksheets/sheet1.xml"));
            // In .xlsx the object is a separate compound file under xl/embeddings; it is read
            // straight out of the zip and parsed with POIFS.
            using (var zip = System.IO.Compression.ZipFile.OpenRead(file))
            using (var stream = zip.GetEntry("xl/embeddings/oleObject1.bin").Open())
            {
                var package = new NPOI.POIFS.FileSystem.POIFSFileSystem(stream);
                Assert.Equal(pdf, NPOI.POIFS.FileSystem.Ole10Native.CreateFromEmbeddedOleObject(package).DataBuffer);
            }
            // The object's icon is drawn as a VML picture shape in its own drawing part.
            Assert.Contains("<x:ClientData ObjectType=\"Pict\">", Part(file, "xl/drawings/vmlDrawingOle1.vml"));
        }

        [Fact]
        public void PicturesArePlaced()
        {
            IXLWorksheet sheet = First(Generate<Inserting_Picture>(2007).OutputFile + ".xlsx");
            // Both pictures the page inserts must be anchored on the first sheet.
            Assert.Equal(2, sheet.Pictures.Count);
        }

        [Fact]
        public void WebImageIsFetchedThroughTheLocalServer()
        {
            byte[] png = File.ReadAllBytes(TreePath("build/SampleFramework/ExcelCommonData/PdfLogo.png"));
            // The listener's port must match the one in the proxy address set below, so the two
            // must change together.
            var listener = new TcpListener(IPAddress.Loopback, 16300);
            listener.Start();
            string request = null;
            // The thread serves exactly one connection; a second request from the page would find
            // no listener answering.
            var server = new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    request = reader.ReadLine();
                    // This skips the headers up to the blank line; a null from a closed stream
                    // also ends the loop.
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    // Content-Length and Connection: close let the client read the body and know
                    // the response is complete.
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: image/png\r\nContent-Length: " + png.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(png, 0, png.Length);
                }
            });
            server.Start();
            // DefaultWebProxy is static for the process, so the old value is kept and restored in
            // finally; otherwise later tests would route through a dead port.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            try
            {
                // The setting the explorer's App.config makes: web requests go through the local server.
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:16300");
                IXLWorksheet sheet = First(Generate<Inserting_Web_Image>(2007).OutputFile + ".xlsx");
                Assert.Single(sheet.Pictures);
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
                // The join is bounded at 5000 ms so that, normally, the request line is set before
                // the final assert reads it.
                server.Join(5000);
                listener.Stop();
            }
            // A request sent through a proxy carries the absolute URI in its request line, which
            // is why the whole address appears here.
            Assert.Equal("GET http://www.productsite.example/images/logo.png HTTP/1.1", request);
        }
    
        [Fact]
        public void PartsTheStandInWritesItselfAreValidInTheFormat()
        {
            // The pivot table and chart, header picture, form controls, OLE object, gradient fill and ARGB fonts.
            string[] files =
            {
                Execute(CreateExample("PageSetupHeadersandFooters", NewFolder()), ExcelVersion.Excel2007),
                Execute(CreateExample("PivotChart", NewFolder()), ExcelVersion.Excel2007),
                Generate<Adding_Checkbox>(2007).OutputFile + ".xlsx",
                Generate<Adding_ComboBox>(2007).OutputFile + ".xlsx",
                Generate<Inserting_OLE_Object>(2007).OutputFile + ".xlsx",
                Generate<ExcelExampleExplorer.Examples.Formatting.Gradient_Fill>(2007).OutputFile + ".xlsx",
                Generate<ExcelExampleExplorer.Examples.Formatting.Rich_text_Formatting>(2007).OutputFile + ".xlsx",
            };
            // Each workbook is checked against the Office 2010 schema; every error is turned into
            // its file name, part URI and description, so a failure points at the broken part.
            var validator = new DocumentFormat.OpenXml.Validation.OpenXmlValidator(DocumentFormat.OpenXml.FileFormatVersions.Office2010);
            foreach (string file in files)
            {
                // The documents are opened read-only (false), so validating never rewrites the
                // files.
                using (var document = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(file, false))
                {
                    Assert.Empty(validator.Validate(document).Select(e => Path.GetFileName(file) + " " + e.Part.Uri + ": " + e.Description));
                }
            }
        }
    }
}
