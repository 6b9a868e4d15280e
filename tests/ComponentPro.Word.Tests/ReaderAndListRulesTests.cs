using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text.RegularExpressions;
using ComponentPro.Licensing.Word;
using Xunit;

namespace ComponentPro.Word.Tests
{
    // The DOCX reader's custom properties, the single-line search over several paragraphs and a merge value's
    // thousands separators, each through the document's own calls (the licence manager put into its licensed
    // state, as JobTests does).
    public class ReaderAndListRulesTests : IDisposable
    {
        private static readonly FieldInfo LicenceState =
            typeof(UltimateLicenseManager).GetField("s_state", BindingFlags.NonPublic | BindingFlags.Static);
        private readonly object savedState;
        private readonly string dir;

        public ReaderAndListRulesTests()
        {
            savedState = LicenceState.GetValue(null);
            LicenceState.SetValue(null, 1);
            dir = Path.Combine(Path.GetTempPath(), "word-rules-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            LicenceState.SetValue(null, savedState);
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        // Each custom property of a .docx is read, not only the first (DocxDocumentReader.2.cs).
        [Fact]
        public void EveryCustomPropertySurvivesADocxSave()
        {
            string file = Path.Combine(dir, "props.docx");
            WordDocument document = new WordDocument();
            document.AddSection().AddParagraph().AppendText("x");
            document.CustomDocumentProperties.Add("Client", "Ann");
            document.CustomDocumentProperties.Add("Project", "Bee");
            document.Save(file, WordDocumentFormat.Docx);
            document.Close();

            document = new WordDocument(file);
            Assert.Equal(2, document.CustomDocumentProperties.Count);
            Assert.Equal("Bee", document.CustomDocumentProperties["Project"].Value);
            document.Close();
        }

        // A single-line search whose match is the whole text of two paragraphs selects both (048's TextFinder).
        [Fact]
        public void SingleLineSearchFindsAMatchCoveringTwoWholeParagraphs()
        {
            TextFinder.Instance.PendingParagraphs.Clear();
            WordDocument document = new WordDocument();
            Section section = document.AddSection();
            section.AddParagraph().AppendText("abc");
            section.AddParagraph().AppendText("def");

            TextSelection[] found = document.FindSingleLine(new Regex("abcdef"));
            Assert.NotNull(found);
            Assert.Equal(new[] { "abc", "def" }, Array.ConvertAll(found, s => s.SelectedText));
            document.Close();
        }

        // A merge value with a thousands separator is formatted as the number it names, not as a tenth of it.
        [Fact]
        public void MergeValueWithThousandsSeparatorKeepsItsSize()
        {
            WordDocument document = new WordDocument();
            Paragraph paragraph = document.AddSection().AddParagraph();
            MergeField total = (MergeField)paragraph.AppendField("\u00ABTotal\u00BB", FieldType.FieldMergeField);
            total.FieldName = "Total";
            total.NumberFormat = "0.00";
            DataTable table = new DataTable();
            table.Columns.Add("Total", typeof(string));
            table.Rows.Add("12,500");
            document.MailMerge.Execute(table.Rows[0]);
            string file = Path.Combine(dir, "merged.docx");
            document.Save(file, WordDocumentFormat.Docx);
            document.Close();

            using (ZipArchive zip = ZipFile.OpenRead(file))
            using (StreamReader reader = new StreamReader(zip.GetEntry("word/document.xml").Open()))
                Assert.Contains(">12500.00<", reader.ReadToEnd());
        }

        // An RTF hex character takes the Unicode value only from a \u word just before it: after \ul or \uc1 it is
        // the character it names; a negative \u value (its fallback a hex character or a plain '?') counts down from 65536.
        // Written in lower case, as word processors write it, it names the same letter as in upper case; and a \u word's
        // character stands in place of its hex fallback whatever letter the fallback names.
        [Theory]
        [InlineData("{\\ul\\'84Hi\\'93} \\uc1\\'80 \\u-223\\'3f \\u-223?", "\u201EHi\u201C \u20AC \uFF21 \uFF21")]
        [InlineData("\\'8aa\\'9ce", "\u0160a\u0153e")]
        [InlineData("\\uc1\\u1080\\'e8\\u1082\\'ea", "\u0438\u043A")]
        public void RtfHexCharacterKeepsTheCharacterItOrItsUnicodeWordNames(string text, string expected)
        {
            string rtf = "{\\rtf1\\ansi\\ansicpg1252{\\fonttbl{\\f0 Arial;}}\\pard\\plain\\f0 " + text + "\\par}";
            WordDocument document = new WordDocument(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(rtf)));
            Assert.Equal(expected, document.Sections[0].Paragraphs[0].Text);
            document.Close();
        }
    }
}
