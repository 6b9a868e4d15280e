using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading.Tasks;
using ComponentPro.Licensing.Word;
using Xunit;

namespace ComponentPro.Word.Tests
{
    // Formats, section and table settings as the unit's writers save them and its readers read them back.
    public class FormatAndTableRulesTests : IDisposable
    {
        // Behind the licence check (LicenseTests): the manager's cached result set to licensed, put back by Dispose.
        private static readonly FieldInfo LicenceState =
            typeof(UltimateLicenseManager).GetField("s_state", BindingFlags.NonPublic | BindingFlags.Static);
        private readonly object savedState = LicenceState.GetValue(null);
        private readonly string dir = Path.Combine(Path.GetTempPath(), "word-rules-" + Guid.NewGuid().ToString("N"));

        public FormatAndTableRulesTests()
        {
            LicenceState.SetValue(null, 1);
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            LicenceState.SetValue(null, savedState);
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private string Save(WordDocument doc, string name, WordDocumentFormat format)
        {
            string file = Path.Combine(dir, name);
            doc.Save(file, format);
            return file;
        }

        private static string Part(string docx, string name)
        {
            using (ZipArchive zip = ZipFile.OpenRead(docx))
            using (StreamReader reader = new StreamReader(zip.GetEntry(name).Open()))
                return reader.ReadToEnd();
        }

        // A .docx whose section has an empty <w:footnotePr/> opens (the reader looked for its end tag for ever), and
        // its paragraph's before-autospacing is read as before, not after.
        [Fact]
        public void DocxWithEmptyFootnotePropertiesOpensWithItsAutoSpacing()
        {
            string file = Path.Combine(dir, "notes.docx");
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                string[] parts = {
                    "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>",
                    "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>",
                    "word/_rels/document.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"/>",
                    "word/document.xml", "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:pPr><w:spacing w:beforeAutospacing=\"1\"/></w:pPr><w:r><w:t>Text</w:t></w:r></w:p><w:sectPr><w:footnotePr/><w:pgSz w:w=\"11906\" w:h=\"16838\"/></w:sectPr></w:body></w:document>" };
                for (int i = 0; i < parts.Length; i += 2)
                    using (StreamWriter part = new StreamWriter(zip.CreateEntry(parts[i]).Open()))
                        part.Write(parts[i + 1]);
            }
            Task<WordDocument> open = Task.Run(() => new WordDocument(file));
            Assert.True(open.Wait(30000), "opening did not finish");
            ParagraphFormat format = open.Result.Sections[0].Paragraphs[0].ParagraphFormat;
            Assert.True(format.SpaceBeforeAuto);
            Assert.False(format.SpaceAfterAuto);
        }

        // A border's space is in points in the model and in w:space: a .docx keeps it (it was written twenty times
        // over, and grew so at each save and open).
        [Fact]
        public void BorderSpaceSurvivesDocxSaveAndOpen()
        {
            WordDocument doc = new WordDocument();
            Section section = doc.AddSection();
            section.AddParagraph().AppendText("Framed");
            section.PageSetup.Borders.BorderLineStyle = BorderStyle.Single;
            section.PageSetup.Borders.Top.Space = 4;
            Border top = new WordDocument(Save(doc, "border.docx", WordDocumentFormat.Docx)).Sections[0].PageSetup.Borders.Top;
            Assert.Equal(BorderStyle.Single, top.BorderType);
            Assert.Equal(4f, top.Space);
        }

        // A .doc keeps whether a section is protected for forms: its flag means unlocked, as the reader takes it.
        [Fact]
        public void SectionFormProtectionSurvivesDocSaveAndOpen()
        {
            WordDocument doc = new WordDocument();
            doc.AddSection().AddParagraph().AppendText("Form");
            Assert.True(new WordDocument(Save(doc, "locked.doc", WordDocumentFormat.Doc)).Sections[0].ProtectedForForms);
            doc.Sections[0].ProtectedForForms = false;
            Assert.False(new WordDocument(Save(doc, "unlocked.doc", WordDocumentFormat.Doc)).Sections[0].ProtectedForForms);
        }

        // The unit's XML format keeps a row that may not break across pages (only the default, true, may be left out).
        [Fact]
        public void RowKeptFromBreakingAcrossPagesSurvivesXmlSaveAndOpen()
        {
            WordDocument doc = new WordDocument();
            Section section = doc.AddSection();
            section.AddParagraph().AppendText("Before");
            Table table = section.Body.AddTable();
            table.ResetCells(1, 1);
            table.Rows[0].Cells[0].AddParagraph().AppendText("A1");
            table.Rows[0].RowFormat.IsBreakAcrossPages = false;
            WordDocument back = new WordDocument(Save(doc, "row.xml", WordDocumentFormat.Xml));
            Assert.False(back.Sections[0].Tables[0].Rows[0].RowFormat.IsBreakAcrossPages);
        }

        // Table entry fields chosen on a table of contents are written into its field code (\f and the table id).
        [Fact]
        public void TableOfContentsKeepsItsEntryFieldsSwitch()
        {
            WordDocument doc = new WordDocument();
            TableOfContent toc = new TableOfContent(doc, "\\o \"1-3\" \\h");
            doc.AddSection().AddParagraph().Items.Add(toc);
            toc.UseTableEntryFields = true;
            toc.TableID = "A";
            Assert.Contains("\\f A", Part(Save(doc, "toc.docx", WordDocumentFormat.Docx), "word/document.xml"));
        }

        // The watermark may be set to null: the document still clones and saves in the unit's XML format.
        [Fact]
        public void DocumentWithoutWatermarkClonesAndSaves()
        {
            WordDocument doc = new WordDocument();
            doc.AddSection().AddParagraph().AppendText("Plain");
            doc.Watermark = null;
            Assert.Equal("Plain", doc.Clone().Sections[0].Paragraphs[0].Text);
            Assert.Equal("Plain", new WordDocument(Save(doc, "plain.xml", WordDocumentFormat.Xml)).Sections[0].Paragraphs[0].Text);
        }

        // A text box centred on the margin is laid out on the page height less the header and footer distances
        // (792 - (36 + 36) - 100 over 2), as the layouter's stand-in table places it.
        [Fact]
        public void MarginCentredTextBoxLeavesOutHeaderAndFooterDistances()
        {
            WordDocument doc = new WordDocument();
            TextBox box = new TextBox(doc);
            doc.AddSection().AddParagraph().Items.Add(box);
            box.TextBoxFormat.VerticalOrigin = VerticalOrigin.Margin;
            box.TextBoxFormat.VerticalAlignment = WordVerticalAlignment.Center;
            box.TextBoxFormat.Height = 100;
            Assert.Equal(310f, box.ConvertToTable().TableFormat.Positioning.VertPosition);
        }
    }
}
