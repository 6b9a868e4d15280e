using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using ComponentPro.Licensing.Word;
using Xunit;

namespace ComponentPro.Word.Tests
{
    // The Word jobs, each called as its sample (077, 116, 117, 118, 122, 123, 125, 127, 128) calls the
    // library, on the samples' data (build/SampleFramework/WordCommonData), with LibreOffice (and msoffcrypto-tool for
    // the encrypted .doc) reading what the unit wrote. Not here: saving as PDF (118's list names it; part 113).
    public class JobTests : IDisposable
    {
        // Every WordDocument constructor calls UltimateLicenseManager.c_DNF, which refuses the blank key (LicenseTests).
        // Each test puts the manager into its licensed state (its cached result, 1) and Dispose puts back what it found.
        private static readonly FieldInfo LicenceState =
            typeof(UltimateLicenseManager).GetField("s_state", BindingFlags.NonPublic | BindingFlags.Static);
        private readonly object savedState;
        private readonly string dir;

        private static readonly string CommonData = FindCommonData();
        private static readonly string Profile = Path.Combine(Path.GetTempPath(), "word-jobs-profile-" + Guid.NewGuid().ToString("N"));

        public JobTests()
        {
            savedState = LicenceState.GetValue(null);
            LicenceState.SetValue(null, 1);
            dir = Path.Combine(Path.GetTempPath(), "word-jobs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            LicenceState.SetValue(null, savedState);
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private static string FindCommonData()
        {
            for (string d = AppDomain.CurrentDomain.BaseDirectory; d != null; d = Path.GetDirectoryName(d.TrimEnd('/')))
            {
                string data = Path.Combine(d, "build/SampleFramework/WordCommonData");
                if (Directory.Exists(data))
                    return data;
            }
            throw new DirectoryNotFoundException("build/SampleFramework/WordCommonData");
        }

        private static string Data(string name) { return Path.Combine(CommonData, name); }
        private string Out(string name) { return Path.Combine(dir, name); }

        private static void Run(string program, string arguments)
        {
            using (Process p = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false }))
            {
                Assert.True(p.WaitForExit(180000), program + " did not finish");
                Assert.Equal(0, p.ExitCode);
            }
        }

        // What LibreOffice makes of a file: its text (lines joined by \n) or, with filter "html", its HTML.
        private string Convert(string file, string filter = "txt:Text")
        {
            string outDir = Path.Combine(dir, "lo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(outDir);
            Run("soffice", "-env:UserInstallation=file://" + Profile + " --headless --convert-to " + filter
                + " --outdir \"" + outDir + "\" \"" + file + "\"");
            // The one file of the filter's extension (an HTML page's pictures are written beside it).
            string result = Directory.GetFiles(outDir, "*." + filter.Split(':')[0]).Single();
            return File.ReadAllText(result).Trim('\uFEFF', '\r', '\n').Replace("\r\n", "\n");
        }

        // Each part found in the text after the one before it.
        private static void AssertInOrder(string text, params string[] parts)
        {
            int at = 0;
            foreach (string part in parts)
            {
                int found = text.IndexOf(part, at, StringComparison.Ordinal);
                Assert.True(found >= 0, "\"" + part + "\" missing (in order) from:\n" + text);
                at = found + part.Length;
            }
        }

        // 077: the second document's content goes at the end of the first, and only the first is saved.
        [Fact]
        public void AppendDocumentPutsTheSecondDocumentAfterTheFirst()
        {
            WordDocument firstDoc = new WordDocument(Data("Test Document.doc"));
            WordDocument secondDoc = new WordDocument(Data("Test Document 2.docx"));
            firstDoc.AppendDocument(secondDoc, false);
            string output = Out("append.docx");
            firstDoc.Save(output, WordDocumentFormat.Docx);
            firstDoc.Close();

            AssertInOrder(Convert(output), Convert(Data("Test Document.doc")), Convert(Data("Test Document 2.docx")));
        }

        // 116: a document encrypted with a password (the .doc writer's RC4 encryption) opens with that password only,
        // in the library and in another implementation (msoffcrypto-tool). Opened with it, a note added, it is saved
        // in the sample's first format, .doc, as the sample's decrypt mode saves it (no RemoveEncryption call): the
        // reader keeps the FIB's encrypted flag and Open keeps the password (WordDocument.c_YTD, c_HNL), so the .doc
        // writer encrypts the copy again with the same password; only RemoveEncryption gives a plain copy.
        [Fact]
        public void EncryptedDocumentOpensWithItsPasswordOnly()
        {
            WordDocument document = new WordDocument(Data("Test Document.doc"));
            TextRange tr = document.LastSection.AddParagraph().AppendText("Ultimate Word - This document is password protected.");
            tr.CharacterFormat.FontSize = 15;
            tr.CharacterFormat.FontName = "Tahoma";
            document.Encrypt("secret");
            string encrypted = Out("encrypted.doc");
            document.Save(encrypted, WordDocumentFormat.Doc);
            document.Close();

            string original = Convert(Data("Test Document.doc"));
            Run("msoffcrypto-tool", "-p secret \"" + encrypted + "\" \"" + Out("plain.doc") + "\"");
            AssertInOrder(Convert(Out("plain.doc")), original, "Ultimate Word - This document is password protected.");

            Assert.ThrowsAny<Exception>(() => new WordDocument(encrypted, "Secret"));
            Assert.ThrowsAny<Exception>(() => new WordDocument(encrypted));

            document = new WordDocument(encrypted, "secret");
            document.LastSection.AddParagraph().AppendText("Ultimate Word - This document has been decrypted.");
            string decrypted = Out("decrypted.doc");
            document.Save(decrypted, WordDocumentFormat.Doc);
            document.Close();
            using (FileStream file = File.OpenRead(decrypted))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            using (Stream main = compound.c_YUV.c_ZUV("WordDocument"))
            {
                Fib fib = new Fib();
                fib.c_TYB(main);
                Assert.True(fib.c_T57, "the document opened with its password was saved unencrypted");
            }
            Run("msoffcrypto-tool", "-p secret \"" + decrypted + "\" \"" + Out("plain2.doc") + "\"");
            AssertInOrder(Convert(Out("plain2.doc")), original, "password protected.", "has been decrypted.");
        }

        // 117: every cell of each table scaled by one factor so the widest row fills the printable page width.
        // Test Document 2.docx: an A4 page with 1134 and 567 twip margins (10205 twips between them); its table is
        // 1492 + 1562 + 1446 twips wide and holds a nested table in a cell of its second row.
        [Fact]
        public void TableIsFittedToThePageWidth()
        {
            WordDocument doc = new WordDocument(Data("Test Document 2.docx"));
            foreach (Section currentSection in doc.Sections)
                foreach (Table table in currentSection.Tables)
                {
                    float tableGridWidth = 0;
                    foreach (TableRow row in table.Rows)
                    {
                        float rowGridWidth = 0;
                        foreach (TableCell cell in row.Cells)
                            tableGridWidth = Math.Max(tableGridWidth, rowGridWidth += cell.Width);
                    }
                    TableCell parentCell = (TableCell)table.GetAncestor(NodeType.TableCell);
                    Section section = (Section)table.GetAncestor(NodeType.Section);
                    float availableWidth = parentCell != null ? parentCell.Width
                        : section.PageSetup.PageSize.Width - (section.PageSetup.Margins.Left + section.PageSetup.Margins.Right);
                    foreach (TableRow row in table.Rows)
                        foreach (TableCell cell in row.Cells)
                            cell.Width = cell.Width / tableGridWidth * availableWidth;
                }
            string output = Out("fitted.docx");
            doc.Save(output, WordDocumentFormat.Docx);
            doc.Close();

            // The first row's cell widths as written (w:tcW, twips): they fill the 10205 twips and keep their ratios.
            string xml;
            using (ZipArchive zip = ZipFile.OpenRead(output))
            using (StreamReader reader = new StreamReader(zip.GetEntry("word/document.xml").Open()))
                xml = reader.ReadToEnd();
            string firstRow = Regex.Match(xml, "<w:tr[ >].*?</w:tr>", RegexOptions.Singleline).Value;
            double[] widths = Regex.Matches(firstRow, "<w:tcW [^>]*w:w=\"(\\d+)\"").Cast<Match>()
                .Select(m => double.Parse(m.Groups[1].Value)).ToArray();
            Assert.Equal(3, widths.Length);
            Assert.InRange(widths.Sum(), 10205 - 3, 10205 + 3);
            Assert.InRange(widths[0] / widths[2], 1492.0 / 1446 - 0.01, 1492.0 / 1446 + 0.01);
            // The table's grid (w:tblGrid, by which LibreOffice lays the table out) is the fitted cells', not the one read.
            double[] grid = Regex.Matches(Regex.Match(xml, "<w:tblGrid>.*?</w:tblGrid>").Value, "<w:gridCol [^>]*w:w=\"(\\d+)\"").Cast<Match>()
                .Select(m => double.Parse(m.Groups[1].Value)).ToArray();
            Assert.Equal(widths, grid);
            AssertInOrder(Convert(output), "Product", "Paper", "Net", "Tax", "Pens", "The last paragraph");
        }

        // 117, the program's own example: a table whose cells have no widths (as ResetCells makes them) leaves the grid
        // width 0; its cells keep their widths, where 0 / 0 wrote NaN into every one.
        [Fact]
        public void TableWithoutCellWidthsIsLeftAsItIs()
        {
            WordDocument doc = new WordDocument();
            Section section = doc.AddSection();
            Table table = section.Body.AddTable();
            table.ResetCells(1, 2);
            string exe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(JobTests).Assembly.Location),
                "../../../../../build/FitTabletoPageWidth/bin/Debug/net48/FitTabletoPageWidth.exe"));
            Assembly.LoadFrom(exe).GetType("ComponentPro.Samples.FitTabletoPageWidthExample")
                .GetMethod("CalculateAndFitTableToPageWidth", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { table });
            Assert.Equal(new float[] { 0, 0 }, table.Rows[0].Cells.Cast<TableCell>().Select(cell => cell.Width).ToArray());
            doc.Close();
        }

        // 118: a protected form made as the sample makes it (text, date and drop-down form fields in a table cell,
        // a picture, a gradient background), saved, opened again, filled by index and by name, and saved.
        [Fact]
        public void FormFieldsAreFilledAndSaved()
        {
            WordDocument document = Form();
            string form = Out("form.doc");
            document.Save(form, WordDocumentFormat.Doc);
            document.Close();

            document = new WordDocument(form);
            Fill(document);
            string filled = Out("filled.doc");
            document.Save(filled, WordDocumentFormat.Doc);
            document.Close();

            AssertInOrder(Convert(filled), "Registration Information", "Full Name:", "John Smith", "Birth Date:",
                "June 15th, 1984", "Phone:", "(555) 123 3344", "Email:", "john@sample.example", "Job Title:");
            document = new WordDocument(filled);
            Assert.Equal(ProtectionType.AllowOnlyFormFields, document.ProtectionType);
            Assert.Equal(2, ((DropDownFormField)document.LastSection.Body.FormFields[4]).DropDownSelectedIndex);
            // 118 also saves as PDF (113's renderer), read back by pdftotext.
            string pdf = SaveAsPdf(document, "filled.pdf");
            Run("pdftotext", "\"" + pdf + "\" \"" + pdf + ".txt\"");
            AssertInOrder(File.ReadAllText(pdf + ".txt"), "Registration Information", "Full Name:", "John Smith");
        }

        // Saves and closes the document as PDF (113's renderer) in the output folder. The PDF unit's licence check
        // stands in front of it too: its manager is put into the licensed state by reflection for the save, and back.
        private string SaveAsPdf(WordDocument document, string name)
        {
            FieldInfo pdfKey = typeof(ComponentPro.Licensing.Pdf.LicenseManager).GetField("licenseKey", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo pdfValid = typeof(ComponentPro.Licensing.Pdf.LicenseManager).GetField("isValid", BindingFlags.NonPublic | BindingFlags.Static);
            object oldKey = pdfKey.GetValue(null), oldValid = pdfValid.GetValue(null);
            string pdf = Out(name);
            try
            {
                pdfKey.SetValue(null, "test");
                pdfValid.SetValue(null, 1);
                document.Save(pdf, WordDocumentFormat.Pdf);
            }
            finally
            {
                pdfKey.SetValue(null, oldKey);
                pdfValid.SetValue(null, oldValid);
            }
            document.Close();
            return pdf;
        }

        // 118's labels and fields are set in Arial (CharacterFormat.FontName): saved as .docx, LibreOffice shows them in
        // Arial (the writer's w:ascii and w:hAnsi are the run's fonts apart from its FontName).
        [Fact]
        public void RunFontNameIsWrittenForEveryScript()
        {
            WordDocument document = new WordDocument();
            document.AddSection().AddParagraph().AppendText("Full Name:").CharacterFormat.FontName = "Arial";
            document.Save(Out("font.docx"), WordDocumentFormat.Docx);
            document.Close();
            AssertInOrder(Convert(Out("font.docx"), "html"), "<font face=\"Arial", "Full Name:");
        }

        // Save as PDF (113's renderer on its layout): text with no size or weight of its own takes its paragraph
        // style's. Data/styles.doc (LibreOffice's, from styles.fodt beside it): a Heading 1 at 18 pt bold, Text Body
        // at 12 pt from its base style, a run set at 20 pt; pdftotext gives the words' heights, pdffonts the faces.
        [Fact]
        public void PdfTextTakesItsParagraphStylesSizeAndBold()
        {
            WordDocument document = new WordDocument(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "styles.doc"));
            string pdf = SaveAsPdf(document, "styles.pdf");

            Run("pdftotext", "-bbox \"" + pdf + "\" \"" + pdf + ".html\"");
            string boxes = File.ReadAllText(pdf + ".html");
            Func<string, double> height = word =>
            {
                Match box = Regex.Match(boxes, "yMin=\"([\\d.]+)\" xMax=\"[\\d.]+\" yMax=\"([\\d.]+)\">" + word + "<");
                return double.Parse(box.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture)
                    - double.Parse(box.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            };
            Assert.InRange(height("Styled") / height("twenty"), 18 / 20.0 - 0.03, 18 / 20.0 + 0.03);
            Assert.InRange(height("Body") / height("twenty"), 12 / 20.0 - 0.03, 12 / 20.0 + 0.03);
            Run("sh", "-c \"pdffonts '" + pdf + "' > '" + pdf + ".fonts'\"");
            Assert.Contains(",Bold", File.ReadAllText(pdf + ".fonts"));
        }

        // Save as PDF (113's renderer): a cell, frame, text box or shape is clipped to its overlap with the clip around
        // it. Where that clip begins right of it and ends far right, the overlap keeps the cell's right edge.
        [Fact]
        public void PdfClipIsTheOverlapOfTheInnerAndOuterRectangles()
        {
            RectangleF clip = new WordPdfRenderer().IntersectClipRectangle(new RectangleF(10, 10, 100, 50), new RectangleF(30, 0, 200, 100));
            Assert.Equal(new RectangleF(30, 10, 80, 50), clip);
        }

        // 118's form created as .docx: its labels ("Full Name:" and the others, each a run beginning with a line
        // break that other items follow) are written with their text, as LibreOffice reads them.
        [Fact]
        public void FormCreatedAsDocxKeepsItsLabels()
        {
            WordDocument document = Form();
            string form = Out("form.docx");
            document.Save(form, WordDocumentFormat.Docx);
            document.Close();

            AssertInOrder(Convert(form), "Registration Information", "Full Name:", "Birth Date:", "Phone:", "Email:", "Job Title:");
        }

        // 118 filled into RTF, the form made as .doc or as RTF (the sample fills the file it made last): the filled
        // copy holds the values, as LibreOffice reads it and as the unit reads it back (its fields by index and name).
        [Theory]
        [InlineData(WordDocumentFormat.Doc, ".doc")]
        [InlineData(WordDocumentFormat.Rtf, ".rtf")]
        public void FormIsFilledIntoRtf(WordDocumentFormat created, string extension)
        {
            WordDocument document = Form();
            string form = Out("form" + extension);
            document.Save(form, created);
            document.Close();
            document = new WordDocument(form);
            Fill(document);
            string filled = Out("filled.rtf");
            document.Save(filled, WordDocumentFormat.Rtf);
            document.Close();

            AssertInOrder(Convert(filled), "Registration Information", "Full Name:", "John Smith", "Birth Date:",
                "June 15th, 1984", "Phone:", "(555) 123 3344", "Email:", "john@sample.example", "Job Title:");
            document = new WordDocument(filled);
            FormFieldCollection fields = document.LastSection.Body.FormFields;
            Assert.Equal("June 15th, 1984", ((TextFormField)fields["BirthDayField"]).TextRange.Text);
            Assert.Equal(2, ((DropDownFormField)fields[4]).DropDownSelectedIndex);
            document.Close();
        }

        // 118 filled into the unit's XML (what "Word ML" saves), the form made as .doc or as that XML: the filled copy
        // read back holds the values in its fields (by index and name).
        [Theory]
        [InlineData(WordDocumentFormat.Doc, ".doc")]
        [InlineData(WordDocumentFormat.Xml, ".xml")]
        public void FormIsFilledIntoXml(WordDocumentFormat created, string extension)
        {
            WordDocument document = Form();
            string form = Out("form" + extension);
            document.Save(form, created);
            document.Close();
            document = new WordDocument(form, created);
            Fill(document);
            string filled = Out("filled.xml");
            document.Save(filled, WordDocumentFormat.Xml);
            document.Close();

            document = new WordDocument(filled, WordDocumentFormat.Xml);
            FormFieldCollection fields = document.LastSection.Body.FormFields;
            Assert.Equal("John Smith", ((TextFormField)fields[0]).TextRange.Text);
            Assert.Equal("June 15th, 1984", ((TextFormField)fields["BirthDayField"]).TextRange.Text);
            Assert.Equal(new[] { "Manager", "Accountant", "Developer", "QA" },
                Enumerable.Range(0, 4).Select(i => ((DropDownFormField)fields[4]).DropDownItems[i].Text));
            Assert.Equal(2, ((DropDownFormField)fields[4]).DropDownSelectedIndex);
            document.Close();
        }

        // The form 118 creates (its picture, title and labels, each field after its label, in a table cell).
        private static WordDocument Form()
        {
            WordDocument document = new WordDocument();
            Section section = document.AddSection();
            section.AddParagraph();
            document.Background.Gradient.Color1 = Color.FromArgb(232, 232, 232);
            document.Background.Gradient.Color2 = Color.FromArgb(255, 255, 255);
            document.Background.Type = BackgroundType.Gradient;
            section.PageSetup.Margins.All = 30;
            section.PageSetup.PageSize = new SizeF(600, 600);

            Table table = section.Body.AddTable();
            table.ResetCells(1, 2);
            Picture picture = table.Rows[0].Cells[0].AddParagraph().AppendPicture(Image.FromFile(Data("Logo.gif")));
            picture.Height = 29;
            picture.Width = 137;
            TextRange title = table.Rows[0].Cells[1].AddParagraph().AppendText("Registration Information");
            title.CharacterFormat.Bold = true;
            table.Rows[0].Cells[0].Width = 200;
            table.Rows[0].Cells[1].Width = 300;

            section.AddParagraph();
            table = section.Body.AddTable();
            table.ResetCells(1, 1);
            Paragraph para = table.Rows[0].Cells[0].AddParagraph();
            para.AppendText("\n Full Name:\t\t\t\t");
            para.AppendTextFormField(null);
            para.AppendText("\n\n Birth Date:\t\t\t\t");
            TextFormField date = para.AppendTextFormField("BirthDayField", DateTime.Now.ToString("M/d/yyyy"));
            date.StringFormat = "M/d/yyyy";
            date.Type = TextFormFieldType.Date;
            para.AppendText("\n\n Phone:\t\t\t\t");
            para.AppendTextFormField(null);
            para.AppendText("\n\n Email:\t\t\t\t\t");
            para.AppendTextFormField(null);
            para.AppendText("\n Job Title:\t\t\t\t");
            DropDownFormField dropDown = para.AppendDropDownFormField();
            foreach (string item in new[] { "Manager", "Accountant", "Developer", "QA" })
                dropDown.DropDownItems.Add(item);
            document.ProtectionType = ProtectionType.AllowOnlyFormFields;
            return document;
        }

        // 118's fill: its fields by index and by name, as the sample fills them.
        private static void Fill(WordDocument document)
        {
            FormFieldCollection fields = document.LastSection.Body.FormFields;
            ((TextFormField)fields[0]).TextRange.Text = "John Smith";
            ((TextFormField)fields["BirthDayField"]).TextRange.Text = "June 15th, 1984";
            ((TextFormField)fields[2]).TextRange.Text = "(555) 123 3344";
            ((TextFormField)fields[3]).TextRange.Text = "john@sample.example";
            ((DropDownFormField)fields[4]).DropDownSelectedIndex = 2;
            document.ProtectionType = ProtectionType.AllowOnlyFormFields;
        }

        // 122: the format a document was read in (the sample's default file). The sample names the property
        // ActualWordDocumentFormat; the unit's is ActualFormatType.
        [Fact]
        public void DocumentFormatIsDetected()
        {
            WordDocument wd1 = new WordDocument(Data("InvoiceTemplate.docx"));
            Assert.Equal(WordDocumentFormat.Docx, wd1.ActualFormatType);
            wd1.Close();
        }

        // The rules under 122: a file without an extension is tried as .doc, then as .docx (a failed .doc read must
        // leave nothing behind); a memory stream goes by its signature ("PK" a .docx, "{\rtf" RTF, else .doc); an
        // unknown extension and a missing file are refused.
        [Fact]
        public void FormatOfAFileWithoutExtensionOrOfAStreamIsFoundFromItsContent()
        {
            File.Copy(Data("Test Document 2.docx"), Out("docx-content"));
            File.Copy(Data("Test Document.doc"), Out("doc-content"));
            WordDocument docx = new WordDocument(Out("docx-content"));
            Assert.Equal(WordDocumentFormat.Docx, docx.ActualFormatType);
            docx.Save(Out("from-docx-content.docx"), WordDocumentFormat.Docx);
            Assert.Equal(Convert(Data("Test Document 2.docx")), Convert(Out("from-docx-content.docx")));
            Assert.Equal(WordDocumentFormat.Doc, new WordDocument(Out("doc-content")).ActualFormatType);

            Assert.Equal(WordDocumentFormat.Docx, new WordDocument(new MemoryStream(File.ReadAllBytes(Data("InvoiceTemplate.docx")))).ActualFormatType);
            Assert.Equal(WordDocumentFormat.Rtf, new WordDocument(new MemoryStream(File.ReadAllBytes(Data("Source/FollowUp.rtf")))).ActualFormatType);
            Assert.Equal(WordDocumentFormat.Doc, new WordDocument(new MemoryStream(File.ReadAllBytes(Data("FollowUp.doc")))).ActualFormatType);

            File.Copy(Data("Test Document.doc"), Out("document.odt"));
            Assert.ThrowsAny<Exception>(() => new WordDocument(Out("document.odt")));
            Assert.ThrowsAny<Exception>(() => new WordDocument(Out("missing.doc")));
        }

        // 123: well-formed XHTML checked, then inserted into a new document's body, which is saved as .doc.
        [Fact]
        public void HtmlIsConvertedToADoc()
        {
            string content = File.ReadAllText(Data("Sample.html"));
            WordDocument doc = new WordDocument();
            Section section = doc.AddSection();
            section.AddParagraph();
            string msg;
            // The sample asks for XHTMLValidationType.Lenient, which the unit's enum lacks; Transitional is the
            // lenient one it has (well-formed XML, no schema).
            Assert.True(section.Body.IsValidXHTML(content, XHTMLValidationType.Transitional, out msg), msg);
            doc.XHTMLValidateOption = XHTMLValidationType.Transitional;
            section.Body.InsertXHTML(content);
            string output = Out("html.doc");
            doc.Save(output, WordDocumentFormat.Doc);
            doc.Close();

            AssertInOrder(Convert(output), "HTML to DOC", "This page is well-formed XHTML, as the HTML to DOC sample reads it.",
                "A paragraph with bold and italic text.", "Cell 1", "Cell 2", "Cell 3", "Cell 4");
        }

        // 123's error path: markup that is not well-formed is refused, with the parser's message for the sample to show.
        [Fact]
        public void MalformedHtmlIsRefusedWithAMessage()
        {
            WordDocument doc = new WordDocument();
            Section section = doc.AddSection();
            section.AddParagraph();
            string msg;
            Assert.False(section.Body.IsValidXHTML("<html><body><p>open<b>bold</p></body></html>", XHTMLValidationType.Transitional, out msg));
            Assert.False(string.IsNullOrEmpty(msg));
            doc.Close();
        }

        // 125: web, e-mail, picture, file and bookmark hyperlinks, saved as .docx; LibreOffice reads the links' texts,
        // and its HTML of the document holds each link's target and the bookmark a link points at.
        [Fact]
        public void HyperlinksPointAtTheirTargets()
        {
            WordDocument wd = Hyperlinks();
            string file = Out("links.docx");
            wd.Save(file, WordDocumentFormat.Docx);
            wd.Close();

            AssertInOrder(Convert(file), "Hyperlinks", "Brightline Software", "Brightline Software Sales Team", "FileLink",
                "About Brightline Software", "About Brightline Software");
            AssertInOrder(Convert(file, "html"), "href=\"http://www.brightline.example/\"", "href=\"mailto:sales@brightline.example\"",
                "href=\"http://www.brightline.example/logo\"", "<img", "EULA.txt\"", "name=\"AboutUs\"", "href=\"#AboutUs\"");
        }

        // 125 saved as HTML: the page holds the links, the picture and the bookmark; saved as RTF, the picture in its link
        // and the bookmark a link points at are there too, as LibreOffice reads each.
        [Fact]
        public void HyperlinksSavedAsHtmlAndRtfKeepTheirTargets()
        {
            WordDocument wd = Hyperlinks();
            wd.Save(Out("links.html"), WordDocumentFormat.Html);
            wd.Save(Out("links.rtf"), WordDocumentFormat.Rtf);
            wd.Close();

            AssertInOrder(Convert(Out("links.html"), "html"), "href=\"http://www.brightline.example/\"", "href=\"mailto:sales@brightline.example\"",
                "href=\"http://www.brightline.example/logo\"", "<img", "EULA.txt\"", "name=\"AboutUs\"", "href=\"#AboutUs\"");
            AssertInOrder(Convert(Out("links.rtf"), "html"), "href=\"http://www.brightline.example/logo\"", "<img", "name=\"AboutUs\"",
                "href=\"#AboutUs\"");
        }

        // The document 125 builds (its links, the picture link and a bookmark with a link to it).
        private static WordDocument Hyperlinks()
        {
            WordDocument wd = new WordDocument();
            Section s = wd.AddSection();
            Paragraph p = s.AddParagraph();
            p.AppendText("Hyperlinks");
            p.ApplyStyle(StyleIdentifier.Title);

            p = s.AddParagraph();
            Hyperlink h = new Hyperlink(p.AppendField("Brightline Software", FieldType.FieldHyperlink));
            p.ApplyStyle(StyleIdentifier.Hyperlink);
            h.Type = HyperlinkType.WebUri;
            h.Uri = "http://www.brightline.example";

            p = s.AddParagraph();
            h = new Hyperlink(p.AppendField("Brightline Software Sales Team", FieldType.FieldHyperlink));
            h.Type = HyperlinkType.Email;
            h.Uri = "mailto:sales@brightline.example";

            p = s.AddParagraph();
            Picture pp = new Picture(wd);
            pp.LoadImage(Image.FromFile(Data("Logo.gif")));
            h = new Hyperlink(p.AppendField("ImageLink", FieldType.FieldHyperlink));
            h.Type = HyperlinkType.WebUri;
            h.Uri = "http://www.brightline.example/logo";
            h.PictureToDisplay = pp;

            p = s.AddParagraph();
            h = new Hyperlink(p.AppendField("FileLink", FieldType.FieldHyperlink));
            h.Type = HyperlinkType.File;
            h.FilePath = Data("EULA.txt");

            p = s.AddParagraph();
            p.AppendBookmarkStart("AboutUs");
            p.AppendText("About Brightline Software");
            p.ApplyStyle(StyleIdentifier.Heading2);
            p.AppendBookmarkEnd("AboutUs");
            p.AppendText(File.ReadAllText(Data("About.txt")));

            p = s.AddParagraph();
            h = new Hyperlink(p.AppendField("About Brightline Software", FieldType.FieldHyperlink));
            h.Type = HyperlinkType.Bookmark;
            h.BookmarkName = "AboutUs";

            return wd;
        }

        // The .doc writer's special characters: FollowUp.doc's merge fields with a hyperlink appended, and the
        // footnotes of a LibreOffice .doc (Data/notes.doc), saved as .doc, read in LibreOffice as fields with
        // their codes and as notes with their texts.
        [Fact]
        public void FieldsAndNotesSavedAsDocKeepTheirCodesAndTexts()
        {
            WordDocument document = new WordDocument(Data("FollowUp.doc"));
            Hyperlink h = new Hyperlink(document.LastSection.AddParagraph().AppendField("Brightline Software", FieldType.FieldHyperlink));
            h.Type = HyperlinkType.WebUri;
            h.Uri = "http://www.brightline.example";
            string fields = Out("fields.doc");
            document.Save(fields, WordDocumentFormat.Doc);
            document.Close();
            document = new WordDocument(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "notes.doc"));
            string notes = Out("notes.doc");
            document.Save(notes, WordDocumentFormat.Doc);
            document.Close();

            AssertInOrder(LibreOfficeDocx(fields, "word/document.xml"), "<w:instrText", " MERGEFIELD &quot;Contact Name&quot; ",
                "«Contact Name»", " MERGEFIELD Country ", "«Country»", "<w:hyperlink", "Brightline Software</w:t></w:r></w:hyperlink>");
            Assert.Contains("Target=\"http://www.brightline.example/\"", LibreOfficeDocx(fields, "word/_rels/document.xml.rels"));
            Assert.Equal(2, Regex.Matches(LibreOfficeDocx(notes, "word/document.xml"), "<w:footnoteReference ").Count);
            AssertInOrder(LibreOfficeDocx(notes, "word/footnotes.xml"), "First note.", "Second note.");
        }

        // A part of the .docx LibreOffice makes of a file.
        private string LibreOfficeDocx(string file, string part)
        {
            string outDir = Path.Combine(dir, "lo-" + Guid.NewGuid().ToString("N"));
            Run("soffice", "-env:UserInstallation=file://" + Profile + " --headless --convert-to docx --outdir \"" + outDir + "\" \"" + file + "\"");
            using (ZipArchive zip = ZipFile.OpenRead(Directory.GetFiles(outDir, "*.docx").Single()))
            using (StreamReader reader = new StreamReader(zip.GetEntry(part).Open()))
                return reader.ReadToEnd();
        }

        private static DataRow Customer(params string[] columns)
        {
            DataTable table = new DataTable();
            foreach (string column in columns)
                table.Columns.Add(column, typeof(string));
            table.Rows.Add(columns.Select(c => (object)("<" + c + ">")).ToArray());
            return table.Rows[0];
        }

        // 127's merge of one customer row into a FollowUp template (the two tests below), saved as DOCX: the saved
        // document's text.
        private string MergeFollowUp(string template, string outputName)
        {
            WordDocument document = new WordDocument(Data(template));
            document.MailMerge.RemoveEmptyParagraphs = true;
            document.MailMerge.ClearFields = true;
            document.MailMerge.MappedFields.Clear();
            document.MailMerge.MappedFields.Add("Contact Name", "ContactName");
            document.MailMerge.MappedFields.Add("Company Name", "CompanyName");
            document.MailMerge.Execute(Customer("CustomerID", "CompanyName", "ContactName", "Address", "City", "PostalCode", "Country"));
            string output = Out(outputName);
            document.Save(output, WordDocumentFormat.Docx);
            document.Close();
            return Convert(output);
        }

        // 127: one row merged into FollowUp.doc, whose "Contact Name" and "Company Name" fields are mapped to the
        // row's ContactName and CompanyName columns, the other fields taken by their own names.
        [Fact]
        public void MailMergeFillsMappedFieldsFromARow()
        {
            Assert.Equal("Follow-up\n<ContactName>\n<CompanyName>\n<Address>\n<PostalCode> <City>\n<Country>\n\n"
                + "Dear <ContactName>,\n\nThank you for your recent order. We would like to know whether <CompanyName> is "
                + "satisfied with our products and service, and whether we can help with anything else.\n\n"
                + "Sincerely,\nSales Department", MergeFollowUp("FollowUp.doc", "followup.docx"));
        }

        // 127 on the RTF template: its merge fields hold their result as their own text, as the .doc reader's do, so
        // each merged value shows once (no «Contact Name» left beside it).
        [Fact]
        public void MailMergeIntoTheRtfTemplateGivesEachValueOnce()
        {
            string text = MergeFollowUp("Source/FollowUp.rtf", "followup-rtf.docx");
            AssertInOrder(text, "Follow-up\n<ContactName>\n<CompanyName>\n<Address>\n<PostalCode> <City>\n<Country>\n",
                "Dear <ContactName>,\n", "whether <CompanyName> is satisfied");
            Assert.DoesNotContain("\u00AB", text);
        }

        // The merge's clearing rules: a field the row has no column for is cleared (ClearFields), and a paragraph
        // left empty by it is removed (RemoveEmptyParagraphs); an unmapped field with a space in its name finds no
        // column.
        [Fact]
        public void FieldsWithoutDataAreClearedAndTheirEmptyParagraphsRemoved()
        {
            WordDocument document = new WordDocument(Data("FollowUp.doc"));
            document.MailMerge.RemoveEmptyParagraphs = true;
            document.MailMerge.ClearFields = true;
            document.MailMerge.Execute(Customer("ContactName", "City", "PostalCode"));
            string output = Out("cleared.docx");
            document.Save(output, WordDocumentFormat.Docx);
            document.Close();

            // (LibreOffice gives the two spaces a cleared field leaves between words as other space characters.)
            Assert.Equal("Follow-up\n<PostalCode> <City>\n\nDear ,\n\nThank you for your recent order. We would like to know "
                + "whether is satisfied with our products and service, and whether we can help with anything else.\n\n"
                + "Sincerely,\nSales Department", Regex.Replace(Convert(output), "[ \u2000-\u200A]+", " "));
        }

        // 127 saved in the other formats its list offers: the RTF, text and HTML writers leave out the paragraphs the
        // merge removed (RemoveEmptyParagraphs), as the .doc and .docx writers do.
        [Fact]
        public void ParagraphsRemovedByTheMergeAreLeftOutOfRtfTextAndHtml()
        {
            WordDocument document = new WordDocument(Data("FollowUp.doc"));
            document.MailMerge.RemoveEmptyParagraphs = true;
            document.MailMerge.ClearFields = true;
            document.MailMerge.Execute(Customer("ContactName", "City", "PostalCode"));
            document.Save(Out("cleared.rtf"), WordDocumentFormat.Rtf);
            document.Save(Out("cleared.txt"), WordDocumentFormat.Text);
            document.Save(Out("cleared.html"), WordDocumentFormat.Html);
            document.Close();

            const string start = "Follow-up\n<PostalCode> <City>\n\nDear ,";
            Assert.StartsWith(start, Regex.Replace(Convert(Out("cleared.rtf")), "[ \u2000-\u200A]+", " "));
            Assert.StartsWith(start, File.ReadAllText(Out("cleared.txt")).Trim('\uFEFF').Replace("\r\n", "\n"));
            // The page's paragraphs one a line (LibreOffice reads no empty p).
            string html = File.ReadAllText(Out("cleared.html"));
            Assert.StartsWith(start, WebUtility.HtmlDecode(string.Join("\n", Regex.Matches(html, "<p>(.*?)</p>").Cast<Match>()
                .Select(m => Regex.Replace(m.Groups[1].Value, "<[^>]+>", "")))));
        }

        // 128: the nested groups Employees > Orders > Customers, each group's rows chosen by its relation, in which
        // %Table.Column% stands for the current row of an enclosing group.
        [Fact]
        public void NestedGroupsMergeEachGroupsOwnRows()
        {
            DataSet data = new DataSet();
            DataTable employees = data.Tables.Add("Employees");
            foreach (string c in new[] { "EmployeeID", "FirstName", "LastName", "Extension", "Title", "Address", "City", "Country" })
                employees.Columns.Add(c, c == "EmployeeID" ? typeof(int) : typeof(string));
            employees.Rows.Add(1000, "Maria", "Anders", "123", "Ms.", "Obere Str. 57", "Berlin", "Germany");
            employees.Rows.Add(1002, "Hanna", "Moos", "125", "Ms.", "Forsterstr. 57", "Mannheim", "Germany");
            employees.Rows.Add(1001, "Thomas", "Hardy", "124", "Mr.", "120 Hanover Sq.", "London", "UK");
            DataTable customers = data.Tables.Add("Customers");
            foreach (string c in new[] { "CustomerID", "CustomerName", "ContactName", "City", "Country" })
                customers.Columns.Add(c, c == "CustomerID" ? typeof(int) : typeof(string));
            customers.Rows.Add(2000, "Ernst Handel", "Roland Mendel", "Graz", "Austria");
            customers.Rows.Add(2001, "Island Trading", "Helen Bennett", "Cowes", "UK");
            DataTable orders = data.Tables.Add("Orders");
            orders.Columns.Add("OrderID", typeof(int));
            orders.Columns.Add("CustomerID", typeof(int));
            orders.Columns.Add("EmployeeID", typeof(int));
            foreach (string c in new[] { "OrderDate", "ShipDate", "RequiredDate" })
                orders.Columns.Add(c, typeof(DateTime));
            DateTime day = new DateTime(2026, 1, 5);
            orders.Rows.Add(5001, 2000, 1000, day, day, day);
            orders.Rows.Add(5002, 2001, 1001, day, day, day);
            orders.Rows.Add(5003, 2001, 1000, day, day, day);

            WordDocument doc = new WordDocument(Data("Nested Group Report Template.doc"));
            ArrayList commands = new ArrayList
            {
                new DictionaryEntry("Employees", ""),
                new DictionaryEntry("Orders", "EmployeeID = %Employees.EmployeeID% AND CustomerID = %Customers.CustomerID%"),
                new DictionaryEntry("Customers", "CustomerID = %Orders.CustomerID% AND %Orders.EmployeeID% = %Employees.EmployeeID%"),
            };
            doc.MailMerge.ExecuteNestedGroup(data, commands);
            string path = Out("nested.docx");
            doc.Save(path, WordDocumentFormat.Docx);
            doc.Close();

            // Each employee lists their own orders, each order its customer (the Orders relation's condition on
            // Customers, a group inside it with no current row there, is left out); an employee with no orders
            // lists none (the group's text stays once, its fields cleared), and the employee after it its own.
            string text = Convert(path);
            Assert.DoesNotContain("Table", text);
            Assert.DoesNotContain("Group:", text);
            string[] perEmployee = text.Split(new[] { "Employee: " }, StringSplitOptions.None);
            Assert.Equal(4, perEmployee.Length);
            Func<string, string[]> lines = part => Regex.Matches(part, "Order \\d+|Customer \\d+: [^\\n]*").Cast<Match>().Select(m => m.Value).ToArray();
            Assert.StartsWith("Maria Anders (1000)", perEmployee[1]);
            Assert.Equal(new[] { "Order 5001", "Customer 2000: Ernst Handel, contact Roland Mendel, Graz, Austria",
                "Order 5003", "Customer 2001: Island Trading, contact Helen Bennett, Cowes, UK" }, lines(perEmployee[1]));
            Assert.StartsWith("Hanna Moos (1002)", perEmployee[2]);
            Assert.Empty(lines(perEmployee[2]));
            Assert.StartsWith("Thomas Hardy (1001)", perEmployee[3]);
            Assert.Equal(new[] { "Order 5002", "Customer 2001: Island Trading, contact Helen Bennett, Cowes, UK" }, lines(perEmployee[3]));
        }

        // Open and save in each binary or markup format the samples offer: the document read and written again in
        // its own format reads in LibreOffice as the original does.
        [Theory]
        [InlineData("Test Document.doc", WordDocumentFormat.Doc, ".doc")]
        [InlineData("Test Document 2.docx", WordDocumentFormat.Docx, ".docx")]
        [InlineData("Source/FollowUp.rtf", WordDocumentFormat.Rtf, ".rtf")]
        public void DocumentSavedInItsOwnFormatKeepsItsText(string input, WordDocumentFormat format, string extension)
        {
            WordDocument document = new WordDocument(Data(input));
            string output = Out("resaved" + extension);
            document.Save(output, format);
            document.Close();
            Assert.Equal(Convert(Data(input)), Convert(output));
        }

        // Text: a .doc saved as text gives the lines LibreOffice reads from it; a text file opened gives a document
        // of its lines.
        [Fact]
        public void TextIsSavedAndOpened()
        {
            WordDocument document = new WordDocument(Data("Test Document.doc"));
            document.Save(Out("document.txt"), WordDocumentFormat.Txt);
            document.Close();
            Assert.Equal(Convert(Data("Test Document.doc")), File.ReadAllText(Out("document.txt")).Trim('\uFEFF', '\r', '\n').Replace("\r\n", "\n"));

            document = new WordDocument(Data("About.txt"));
            document.Save(Out("about.docx"), WordDocumentFormat.Docx);
            document.Close();
            Assert.Equal(File.ReadAllText(Data("About.txt")).Trim('\r', '\n').Replace("\r\n", "\n"), Convert(Out("about.docx")));
        }

        // The unit's own XML (WordDocumentFormat.Xml): a .doc saved as XML and read back is the same document.
        [Fact]
        public void XmlIsSavedAndReadBack()
        {
            WordDocument document = new WordDocument(Data("Test Document.doc"));
            document.Save(Out("document.xml"), WordDocumentFormat.Xml);
            document.Close();
            document = new WordDocument(Out("document.xml"), WordDocumentFormat.Xml);
            document.Save(Out("from-xml.docx"), WordDocumentFormat.Docx);
            document.Close();
            Assert.Equal(Convert(Data("Test Document.doc")), Convert(Out("from-xml.docx")));
        }

        // Line breaks in a paragraph (Break items, w:br): InvoiceTemplate.docx saved as RTF, HTML and text keeps each
        // broken line its own, as LibreOffice reads the RTF and the HTML, and in the text (a line end, no 0x0B); saved as
        // the unit's XML ("Word ML"), whose writer gives a line break as &#xB;, it opens again and saves as .docx alike.
        [Fact]
        public void LineBreaksAreWrittenToRtfHtmlTextAndXml()
        {
            WordDocument document = new WordDocument(Data("InvoiceTemplate.docx"));
            document.Save(Out("invoice.rtf"), WordDocumentFormat.Rtf);
            document.Save(Out("invoice.html"), WordDocumentFormat.Html);
            document.Save(Out("invoice.txt"), WordDocumentFormat.Txt);
            document.Save(Out("invoice.xml"), WordDocumentFormat.WordML);
            document.Close();
            document = new WordDocument(Out("invoice.xml"), WordDocumentFormat.Xml);
            document.Save(Out("invoice.docx"), WordDocumentFormat.Docx);
            document.Close();
            string[] lines = { "Invoice No.: 1001\nDate: 14 December 2026\n", "Bill to:\nMaria Anders\nAlfreds Futterkiste\n" };
            AssertInOrder(Convert(Out("invoice.rtf")), lines);
            AssertInOrder(Convert(Out("invoice.html")), lines);
            AssertInOrder(File.ReadAllText(Out("invoice.txt")).Replace("\r\n", "\n"), lines);
            AssertInOrder(Convert(Out("invoice.docx")), lines);
        }

        // The unit's XML as 118 saves it ("Word ML"): Data/xmlparts.doc (LibreOffice's, from xmlparts.fodt beside it: a
        // table, and runs of whitespace alone between formatted runs, in a cell too) saved and read back reads in
        // LibreOffice as the original. A Word 2003 XML file (LibreOffice's, Data/xmlparts-2003.xml), which is not the
        // unit's XML, is refused when opened (it was read as a document of nameless styles and no section, which no
        // writer could save).
        [Fact]
        public void XmlKeepsTablesAndWhitespaceRuns()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            WordDocument document = new WordDocument(Path.Combine(data, "xmlparts.doc"));
            document.Save(Out("parts.xml"), WordDocumentFormat.WordML);
            document.Close();
            document = new WordDocument(Out("parts.xml"), WordDocumentFormat.Xml);
            document.Save(Out("parts.docx"), WordDocumentFormat.Docx);
            document.Close();
            Assert.Equal(Convert(Path.Combine(data, "xmlparts.doc")), Convert(Out("parts.docx")));

            Assert.Throws<NotSupportedException>(() => new WordDocument(Path.Combine(data, "xmlparts-2003.xml"), WordDocumentFormat.Xml));
        }

        // A document built as the samples build one (a table of cells without widths, a header with a text watermark,
        // a footer, page borders), saved as .docx, opened by the unit and saved again: LibreOffice reads both copies
        // alike. The reader takes the writer's empty w:tcW, the header the reader marks as the watermark's stays the
        // section's own, and the page borders keep their width (w:sz, eighths of a point).
        [Fact]
        public void DocxWithTableHeaderAndFooterSurvivesSaveOpenSave()
        {
            WordDocument doc = new WordDocument();
            Section section = doc.AddSection();
            section.AddParagraph().AppendText("Before the table.");
            Table table = section.Body.AddTable();
            table.ResetCells(2, 2);
            table.Rows[0].Cells[0].AddParagraph().AppendText("A1");
            table.Rows[1].Cells[1].AddParagraph().AppendText("B2");
            section.AddParagraph().AppendText("After the table.");
            section.HeadersFooters.OddHeader.AddParagraph().AppendText("The header");
            section.HeadersFooters.OddFooter.AddParagraph().AppendText("The footer");
            section.PageSetup.Borders.BorderLineStyle = BorderStyle.Single;
            section.PageSetup.Borders.LineWidth = 0.75f;
            doc.Watermark = new TextWatermark(doc) { Text = "DRAFT" };
            section.HeadersFooters.OddHeader.c_MUW = true; // as the readers mark the header that holds a watermark
            string first = Out("first.docx");
            doc.Save(first, WordDocumentFormat.Docx);
            doc.Close();

            doc = new WordDocument(first);
            Assert.Equal("DRAFT", ((TextWatermark)doc.Watermark).Text);
            string second = Out("second.docx");
            doc.Save(second, WordDocumentFormat.Docx);
            doc.Close();

            string html = Convert(first, "html");
            AssertInOrder(Regex.Replace(html, "\\s+", " "), "The header", "Before the table.", "A1", "B2", "After the table.", "The footer");
            Assert.Equal(html, Convert(second, "html"));
        }

        // The samples' format lists name formats by other names (118 and 077: Text; 122: MSTxt, RawDoc, EBook, HTML),
        // each a value whose low byte is the format it means (WordDocumentFormat's own comment). Saved under such a
        // name, the document is written in that format.
        [Fact]
        public void FormatUnderAnotherNameIsSavedAsTheFormatItMeans()
        {
            WordDocument document = new WordDocument(Data("Test Document.doc"));
            document.Save(Out("named.txt"), WordDocumentFormat.Text);
            document.Close();
            Assert.True(File.Exists(Out("named.txt")), "nothing written for WordDocumentFormat.Text");
            Assert.Equal(Convert(Data("Test Document.doc")), File.ReadAllText(Out("named.txt")).Trim('\uFEFF', '\r', '\n').Replace("\r\n", "\n"));
        }

        // A .doc's title (from the file) and author (given) survive open-and-save twice, as LibreOffice reads them: the
        // summary information keeps each property under its own id.
        [Fact]
        public void DocPropertiesSurviveOpenAndSave()
        {
            WordDocument document = new WordDocument(Data("Test Document.doc"));
            document.BuiltinDocumentProperties.Author = "Ann Author";
            document.Save(Out("first.doc"), WordDocumentFormat.Doc);
            document.Close();
            document = new WordDocument(Out("first.doc"));
            document.Save(Out("second.doc"), WordDocumentFormat.Doc);
            document.Close();
            Run("soffice", "-env:UserInstallation=file://" + Profile + " --headless --convert-to odt --outdir \"" + dir + "\" \"" + Out("second.doc") + "\"");
            using (ZipArchive zip = ZipFile.OpenRead(Out("second.odt")))
            using (StreamReader reader = new StreamReader(zip.GetEntry("meta.xml").Open()))
                AssertInOrder(reader.ReadToEnd(), "<dc:title>Test Document</dc:title>", "<meta:initial-creator>Ann Author</meta:initial-creator>");
        }

        // A document built in code saved as RTF: its bold title stays bold and its plain paragraph plain, as LibreOffice
        // reads the file and as the unit reads it back (each run one text range).
        [Fact]
        public void BoldStaysOnItsOwnRunAfterAnRtfSave()
        {
            WordDocument document = new WordDocument();
            Section section = document.AddSection();
            section.AddParagraph().AppendText("Title").CharacterFormat.Bold = true;
            section.AddParagraph().AppendText("Body");
            document.Save(Out("built.rtf"), WordDocumentFormat.Rtf);
            document.Close();

            string html = Convert(Out("built.rtf"), "html");
            AssertInOrder(html, "<b>Title</b>", "Body");
            Assert.DoesNotContain("<b>Body", html);
            Paragraph plain = new WordDocument(Out("built.rtf")).Sections[0].Paragraphs[1];
            Assert.Equal(1, plain.ChildNodes.Count);
            Assert.False(((TextRange)plain.ChildNodes[0]).CharacterFormat.Bold);
        }

        // Pictures saved as RTF: a PNG (a bitmap made in code) is a \pict group of its bytes with its size in twips, and
        // it and 118's logo (Logo.gif, in its form's table cell) are read back by the unit with their bytes.
        [Fact]
        public void PicturesAreSavedAsRtf()
        {
            WordDocument document = new WordDocument();
            Picture png = document.AddSection().AddParagraph().AppendPicture(new Bitmap(60, 30));
            document.Save(Out("png.rtf"), WordDocumentFormat.Rtf);
            WordDocument form = Form();
            form.Save(Out("form.rtf"), WordDocumentFormat.Rtf);

            Assert.Contains("{\\pict\\pngblip\\picwgoal900\\pichgoal450", File.ReadAllText(Out("png.rtf")));
            Assert.Equal(png.ImageBytes, ((Picture)new WordDocument(Out("png.rtf")).Sections[0].Paragraphs[0].ChildNodes[0]).ImageBytes);
            Assert.Equal(((Picture)form.Sections[0].Body.Tables[0].Rows[0].Cells[0].Paragraphs[1].ChildNodes[0]).ImageBytes,
                ((Picture)new WordDocument(Out("form.rtf")).Sections[0].Body.Tables[0].Rows[0].Cells[0].Paragraphs[1].ChildNodes[0]).ImageBytes);
        }

        // RTF from LibreOffice: it ends a control word with a line break, so in "{\loch<newline> here.}" the space is
        // the text's own and stays.
        [Fact]
        public void RtfFromLibreOfficeKeepsTheSpaceAfterALineBreak()
        {
            File.WriteAllText(Out("words.html"), "<html><body><p>Some <b>bold words</b> here.</p></body></html>");
            Run("soffice", "-env:UserInstallation=file://" + Profile + " --headless --convert-to \"rtf:Rich Text Format\" --outdir \""
                + dir + "\" \"" + Out("words.html") + "\"");
            Assert.Contains("{\\loch\n here.}", File.ReadAllText(Out("words.rtf")));
            WordDocument document = new WordDocument(Out("words.rtf"));
            Assert.Equal("Some bold words here.", document.Sections[0].Paragraphs[0].Text);
            document.Close();
        }

        // Data/headerfooter.doc (LibreOffice, from headerfooter.rtf beside it): its header and footer are read into the
        // section and survive a save as .doc (the header story positions, PlcfHdd, written again), as LibreOffice reads them.
        [Fact]
        public void DocHeaderAndFooterSurviveOpenAndSave()
        {
            WordDocument document = new WordDocument(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "headerfooter.doc"));
            Assert.Equal("Head line", document.Sections[0].HeadersFooters.OddHeader.Paragraphs[0].Text);
            Assert.Equal("Foot line", document.Sections[0].HeadersFooters.OddFooter.Paragraphs[0].Text);
            document.Save(Out("headerfooter.doc"), WordDocumentFormat.Doc);
            document.Close();
            AssertInOrder(Convert(Out("headerfooter.doc"), "html"), "title=\"header\"", "Head line", "Body line", "title=\"footer\"", "Foot line");
        }

        // Replace: a match that ends where its text range ends is replaced in that range, and the bookmark that follows
        // it stays in the paragraph.
        [Fact]
        public void ReplaceKeepsTheBookmarkAfterAMatchEndingItsRun()
        {
            WordDocument document = new WordDocument();
            Paragraph paragraph = document.AddSection().AddParagraph();
            paragraph.AppendText("Hello world");
            paragraph.AppendBookmarkStart("mark");
            paragraph.AppendText(" and more");
            paragraph.AppendBookmarkEnd("mark");
            Assert.Equal(1, document.Replace("world", "there", true, false));
            Assert.Equal("Hello there and more", paragraph.Text);
            Assert.IsType<BookmarkStart>(paragraph.Items[1]);
        }

        // FindNext called again with the same start item goes on to the next match, here in a later run of the same
        // paragraph.
        [Fact]
        public void FindNextFindsTheNextMatchInALaterRunOfTheParagraph()
        {
            WordDocument document = new WordDocument();
            Section section = document.AddSection();
            Paragraph paragraph = section.AddParagraph();
            paragraph.AppendText("one cat");
            paragraph.AppendText(" and ");
            paragraph.AppendText("two cats");
            section.AddParagraph().AppendText("no match");
            TextSelection first = document.FindNext(paragraph, "cat", true, false);
            TextSelection second = document.FindNext(paragraph, "cat", true, false);
            Assert.Equal("cat", first.SelectedText);
            Assert.NotNull(second);
            Assert.Equal("two ", ((TextRange)second.GetRanges()[0].PreviousSibling).Text);
        }

        // A DATE field of a .docx (its old result in three runs) is given the date in its \@ pattern when opened: the
        // day name, then the day, in one run.
        [Fact]
        public void DateFieldTakesItsPatternWhenOpened()
        {
            string file = Out("date.docx");
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                foreach (string[] part in new[] {
                    new[] { "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>" },
                    new[] { "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>" },
                    new[] { "word/document.xml", "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p>"
                        + "<w:r><w:t xml:space=\"preserve\">Today: </w:t></w:r><w:r><w:fldChar w:fldCharType=\"begin\"/></w:r>"
                        + "<w:r><w:instrText xml:space=\"preserve\"> DATE \\@ \"dddd d\" </w:instrText></w:r><w:r><w:fldChar w:fldCharType=\"separate\"/></w:r>"
                        + "<w:r><w:t>Mon</w:t></w:r><w:r><w:t>day</w:t></w:r><w:r><w:t xml:space=\"preserve\"> 1</w:t></w:r>"
                        + "<w:r><w:fldChar w:fldCharType=\"end\"/></w:r><w:r><w:t xml:space=\"preserve\"> end</w:t></w:r></w:p><w:sectPr/></w:body></w:document>" } })
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(part[0]).Open()))
                        writer.Write(part[1]);
            }
            DateTime before = DateTime.Now;
            Paragraph paragraph = new WordDocument(file).Sections[0].Paragraphs[0];
            DateTime after = DateTime.Now;
            Assert.Contains(paragraph.Text, new[] { before, after }.Select(d => "Today: " + d.DayOfWeek + " " + d.Day + " end"));
        }

        // A line break in a document's last paragraph saved as .docx: the paragraph is split at the break, and the text
        // after it keeps its first character.
        [Fact]
        public void LastParagraphSplitAtALineBreakKeepsItsText()
        {
            WordDocument document = new WordDocument();
            Section section = document.AddSection();
            section.AddParagraph().AppendText("First");
            section.AddParagraph().AppendText("last\nline");
            document.Save(Out("break.docx"), WordDocumentFormat.Docx);
            document.Close();
            Assert.Equal("First\nlast\nline", Convert(Out("break.docx")));
        }

        // A .docx whose watermark shape gives its size in fractional inches ("width:1.5in", as VML often does) opens,
        // and the size is read in points (108 pt, kept in twentieths).
        [Fact]
        public void WatermarkSizeInFractionalInchesIsRead()
        {
            WordDocument doc = new WordDocument();
            Section section = doc.AddSection();
            section.AddParagraph().AppendText("Body");
            section.HeadersFooters.OddHeader.AddParagraph().AppendText("The header");
            doc.Watermark = new TextWatermark(doc) { Text = "DRAFT" };
            section.HeadersFooters.OddHeader.c_MUW = true;
            string file = Out("inches.docx");
            doc.Save(file, WordDocumentFormat.Docx);
            doc.Close();
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Update))
                foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.FullName.StartsWith("word/header")).ToList())
                {
                    string xml;
                    using (StreamReader reader = new StreamReader(entry.Open()))
                        xml = reader.ReadToEnd();
                    entry.Delete();
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry.FullName).Open()))
                        writer.Write(Regex.Replace(xml, "width:[0-9.]+pt", "width:1.5in"));
                }

            doc = new WordDocument(file);
            Assert.Equal("DRAFT", ((TextWatermark)doc.Watermark).Text);
            Assert.Equal(108 * 20, ((TextWatermark)doc.Watermark).c_A4X);
            doc.Close();
        }

        // A merge value that a field's number format cannot read ("1,234.5": a thousands separator) is written as
        // it came, in .docx and in .doc alike; one it reads is formatted.
        [Fact]
        public void MergeValueThatIsNoNumberIsWrittenAsItCame()
        {
            WordDocument document = new WordDocument();
            Paragraph paragraph = document.AddSection().AddParagraph();
            MergeField total = (MergeField)paragraph.AppendField("\u00ABTotal\u00BB", FieldType.FieldMergeField);
            paragraph.AppendText(" ");
            MergeField rate = (MergeField)paragraph.AppendField("\u00ABRate\u00BB", FieldType.FieldMergeField);
            total.FieldName = "Total";
            rate.FieldName = "Rate";
            total.NumberFormat = rate.NumberFormat = "0.00";
            DataTable table = new DataTable();
            table.Columns.Add("Total", typeof(string));
            table.Columns.Add("Rate", typeof(string));
            table.Rows.Add("1,234.5", "2,5");
            document.MailMerge.Execute(table.Rows[0]);
            document.Save(Out("merged.docx"), WordDocumentFormat.Docx);
            document.Save(Out("merged.doc"), WordDocumentFormat.Doc);
            document.Close();

            Assert.Equal("1,234.5 2.50", Convert(Out("merged.docx")));
            Assert.Equal("1,234.5 2.50", Convert(Out("merged.doc")));
        }

        // A custom property whose name is not plain ASCII, added to a .doc from LibreOffice (hello.doc, which holds
        // none), survives a save as .doc: the name's length is counted in the bytes written (PropertyStreamHelper), and the code page
        // of the file read is not taken for a property (PropertySection).
        [Fact]
        public void CustomPropertyWithANonAsciiNameSurvivesADocSave()
        {
            WordDocument document = new WordDocument(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "hello.doc"));
            Assert.Equal(0, document.CustomDocumentProperties.Count);
            document.CustomDocumentProperties.Add("Größe", "groß");
            document.Save(Out("props.doc"), WordDocumentFormat.Doc);
            document.Close();
            document = new WordDocument(Out("props.doc"));
            Assert.Equal(1, document.CustomDocumentProperties.Count);
            Assert.Equal("groß", document.CustomDocumentProperties["Größe"].Value);
            document.Close();
        }

        // A .docx made of its main part, the package and document relationships and, where given, more parts.
        private string Docx(string name, string documentRelationships, string body, params string[] parts)
        {
            string file = Out(name);
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                string[] all = new[] {
                    "[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Default Extension=\"png\" ContentType=\"image/png\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>",
                    "_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>",
                    "word/_rels/document.xml.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"" + (documentRelationships == null ? "/>" : ">" + documentRelationships + "</Relationships>"),
                    "word/document.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><w:body>" + body + "</w:body></w:document>" }.Concat(parts).ToArray();
                for (int i = 0; i < all.Length; i += 2)
                    using (Stream part = zip.CreateEntry(all[i]).Open())
                    {
                        byte[] bytes = all[i + 1].StartsWith("base64:") ? System.Convert.FromBase64String(all[i + 1].Substring(7)) : System.Text.Encoding.UTF8.GetBytes(all[i + 1]);
                        part.Write(bytes, 0, bytes.Length);
                    }
            }
            return file;
        }

        // Opened on a thread of its own: a reader that loops for ever fails the test instead of stopping the run.
        private static WordDocument OpenWithin(string file)
        {
            System.Threading.Tasks.Task<WordDocument> open = System.Threading.Tasks.Task.Run(() => new WordDocument(file));
            Assert.True(open.Wait(30000), "opening " + Path.GetFileName(file) + " did not finish");
            return open.Result;
        }

        // A .docx whose main part has no relationships (an empty Relationships element) opens with its text.
        [Fact]
        public void DocxWithoutRelationshipsOpens()
        {
            string file = Docx("norels.docx", null, "<w:p><w:r><w:t>Plain words</w:t></w:r></w:p>");
            Assert.Equal("Plain words", OpenWithin(file).Sections[0].Paragraphs[0].Text);
        }

        // A .docx whose notes part is indented (a separator note followed by white space) opens with its footnote.
        [Fact]
        public void DocxWithAnIndentedNotesPartOpens()
        {
            const string w = "xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"";
            string file = Docx("notes.docx", null, "<w:p><w:r><w:t>Noted</w:t></w:r><w:r><w:footnoteReference w:id=\"1\"/></w:r></w:p>",
                "word/footnotes.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<w:footnotes " + w + ">\n"
                + "  <w:footnote w:type=\"separator\" w:id=\"-1\"><w:p><w:r><w:separator/></w:r></w:p></w:footnote>\n"
                + "  <w:footnote w:id=\"1\"><w:p><w:r><w:t>The note</w:t></w:r></w:p></w:footnote>\n</w:footnotes>");
            WordDocument document = OpenWithin(file);
            Assert.StartsWith("Noted", document.Sections[0].Paragraphs[0].Text);
        }

        // A picture watermark as Word writes it, its shape type before its shape, takes the size its shape's style gives.
        [Fact]
        public void PictureWatermarkTakesTheSizeOfItsShape()
        {
            byte[] png;
            using (Bitmap bitmap = new Bitmap(4, 4))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                png = stream.ToArray();
            }
            string file = Docx("watermark.docx",
                "<Relationship Id=\"rId7\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/header\" Target=\"header1.xml\"/>",
                "<w:p><w:r><w:t>Body</w:t></w:r></w:p><w:sectPr><w:headerReference w:type=\"default\" r:id=\"rId7\"/></w:sectPr>",
                "word/_rels/header1.xml.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/image\" Target=\"media/image1.png\"/></Relationships>",
                "word/media/image1.png", "base64:" + System.Convert.ToBase64String(png),
                "word/header1.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><w:hdr xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><w:p><w:r><w:pict>"
                + "<v:shapetype id=\"_x0000_t75\" coordsize=\"21600,21600\" o:spt=\"75\" path=\"m@4@5l@4@11@9@11@9@5xe\" filled=\"f\" stroked=\"f\"><v:stroke joinstyle=\"miter\"/><v:formulas><v:f eqn=\"if lineDrawn pixelLineWidth 0\"/></v:formulas><v:path o:connecttype=\"rect\"/><o:lock v:ext=\"edit\" aspectratio=\"t\"/></v:shapetype>"
                + "<v:shape id=\"WordPictureWatermark1\" type=\"#_x0000_t75\" style=\"position:absolute;margin-left:0;margin-top:0;width:200pt;height:100pt\" o:allowincell=\"f\"><v:imagedata r:id=\"rId1\" o:title=\"logo\"/></v:shape>"
                + "</w:pict></w:r></w:p></w:hdr>");
            WordDocument document = OpenWithin(file);
            Picture picture = ((PictureWatermark)document.Watermark).Picture;
            Assert.Equal(200f, picture.Width);
            Assert.Equal(100f, picture.Height);
        }

        // A DOCX whose table grid holds a tracked change (w:tblGridChange inside w:tblGrid, as Word writes it when a
        // column width changed with track changes on) opens with its table and the text after it.
        [Fact]
        public void DocxTableWithATrackedGridChangeOpens()
        {
            WordDocument doc = new WordDocument();
            Section section = doc.AddSection();
            Table table = section.Body.AddTable();
            table.ResetCells(1, 2);
            table.Rows[0].Cells[0].AddParagraph().AppendText("A1");
            table.Rows[0].Cells[1].AddParagraph().AppendText("B1");
            section.AddParagraph().AppendText("After the table.");
            doc.Save(Out("grid.docx"), WordDocumentFormat.Docx);
            doc.Close();

            File.Copy(Out("grid.docx"), Out("gridchange.docx"));
            using (ZipArchive zip = ZipFile.Open(Out("gridchange.docx"), ZipArchiveMode.Update))
            {
                ZipArchiveEntry entry = zip.GetEntry("word/document.xml");
                string xml;
                using (StreamReader reader = new StreamReader(entry.Open()))
                    xml = reader.ReadToEnd();
                entry.Delete();
                string changed = Regex.Replace(xml, "<w:tblGrid\\s*/>|<w:tblGrid>.*?</w:tblGrid>", "<w:tblGrid><w:gridCol w:w=\"2000\"/>"
                    + "<w:gridCol w:w=\"2000\"/><w:tblGridChange w:id=\"1\"><w:tblGrid><w:gridCol w:w=\"1500\"/><w:gridCol w:w=\"1500\"/>"
                    + "</w:tblGrid></w:tblGridChange></w:tblGrid>", RegexOptions.Singleline);
                Assert.Contains("tblGridChange", changed);
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("word/document.xml").Open()))
                    writer.Write(changed);
            }

            doc = new WordDocument(Out("gridchange.docx"));
            Body body = doc.Sections[0].Body;
            TableCell cell = body.Tables[0].Rows[0].Cells[1];
            Assert.Equal("B1", cell.Paragraphs[cell.Paragraphs.Count - 1].Text);
            Assert.Equal("After the table.", body.Paragraphs[body.Paragraphs.Count - 1].Text);
            doc.Close();
        }

        // A paragraph inserted into a body's paragraphs at an index goes to that place among the paragraphs, whatever
        // tables stand before them: after a table and one paragraph, index 1 is after that paragraph.
        [Fact]
        public void ParagraphInsertedAfterATableTakesItsPlaceAmongTheParagraphs()
        {
            WordDocument doc = new WordDocument();
            Section section = doc.AddSection();
            section.Body.AddTable().ResetCells(1, 1);
            section.AddParagraph().AppendText("First");
            Paragraph second = new Paragraph(doc);
            second.AppendText("Second");
            section.Body.Paragraphs.Insert(1, second);
            Assert.Same(second, section.Body.Paragraphs[1]);
            Assert.Equal("First", section.Body.Paragraphs[0].Text);
        }

        // An IF field whose operands and results hold the letters IF keeps them: only the field's keyword goes.
        [Fact]
        public void IfFieldKeepsTheLettersIfInItsOperandsAndResults()
        {
            IfField field = new IfField(new WordDocument());
            field.ParseFieldCode(" IF \"GIFT\" = \"GIFT\" \"IF YES\" \"no\" ");
            Assert.Equal("GIFT", field.LeftOperand.Text);
            Assert.Equal("GIFT", field.RightOperand.Text);
            Assert.Equal("IF YES", field.TrueResult.Text);
        }

        // A run language giving both an east-Asian and a bidirectional language keeps the east-Asian one as its far-east
        // locale; the bidirectional one does not take its place.
        [Fact]
        public void RunKeepsItsEastAsianLanguageBesideABidiLanguage()
        {
            string file = Docx("lang.docx", null, "<w:p><w:r><w:rPr><w:lang w:val=\"en-US\" w:eastAsia=\"ja-JP\" w:bidi=\"ar-SA\"/></w:rPr><w:t>Hi</w:t></w:r></w:p>");
            CharacterFormat format = ((TextRange)OpenWithin(file).Sections[0].Paragraphs[0].Items[0]).CharacterFormat;
            Assert.Equal(1033, format.LocaleIdASCII);
            Assert.Equal(1041, format.LocaleIdFarEast);
        }

        // A row indented past its table's grid (two columns of an inch, the row three inches in) counts the same columns
        // before it in every save, as .docx and as Word 2010: the grid takes the indent's edge as one more column once.
        [Fact]
        public void RowIndentedPastTheGridCountsTheSameColumnsInEverySave()
        {
            foreach (WordDocumentFormat format in new[] { WordDocumentFormat.Docx, WordDocumentFormat.Word2010 })
            {
                WordDocument document = OpenWithin(Docx(format + ".docx", null, "<w:tbl><w:tblGrid><w:gridCol w:w=\"1440\"/><w:gridCol w:w=\"1440\"/></w:tblGrid><w:tr>"
                    + "<w:tc><w:p><w:r><w:t>A</w:t></w:r></w:p></w:tc><w:tc><w:p><w:r><w:t>B</w:t></w:r></w:p></w:tc></w:tr></w:tbl><w:p/>"));
                document.Sections[0].Body.Tables[0].Rows[0].RowFormat.LeftIndent = 216;
                for (int save = 0; save < 2; save++)
                {
                    document.Save(Out("indent.docx"), format);
                    string xml;
                    using (ZipArchive zip = ZipFile.OpenRead(Out("indent.docx")))
                    using (StreamReader reader = new StreamReader(zip.GetEntry("word/document.xml").Open()))
                        xml = reader.ReadToEnd();
                    Assert.Equal(format == WordDocumentFormat.Word2010 ? 1 : 0, Regex.Matches(xml, "<w:gridBefore w:val=\"3\" />").Count);
                    Assert.Equal(save == 0 ? 2 : 3, Regex.Matches(xml, "<w:gridCol w:w=\"1440\" />").Count);
                    Assert.DoesNotContain("w:w=\"-", xml);
                }
                document.Close();
            }
        }

        // A section copied after its form fields were listed lists its own fields, not the source's.
        [Fact]
        public void CopiedSectionListsItsOwnFormFields()
        {
            WordDocument doc = new WordDocument();
            Section section = doc.AddSection();
            section.AddParagraph().AppendTextFormField("Name", "Ann");
            FormField source = section.Body.FormFields["Name"];
            Assert.NotNull(source);
            Section copy = section.Clone();
            FormField copied = copy.Body.FormFields["Name"];
            Assert.NotNull(copied);
            Assert.NotSame(source, copied);
            Assert.Same(copy.Body, copied.OwnerParagraph.OwnerBody);
        }
    }
}
