/*
 * Runs the example classes of three sample programs by reflection through PdfTestSupport, then
 * checks the file each one writes. Page settings are read in two ways. PdfPig gives the page
 * count, rotations, sizes and letters, and the QDF text shows page labels, transitions and viewer
 * preferences as dictionary entries. The stamped and extracted results are compared with the
 * source document as PdfPig or pdftotext reads it.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using Reader = UglyToad.PdfPig.PdfDocument;

namespace ComponentPro.Pdf.Tests
{
    /// <summary>
    /// The jobs of the sample programs 129, 136 and 137, run through their examples as their forms
    /// run them, with the written files checked by qpdf and read back.
    /// </summary>
    public class SampleProgramTests
    {
        public SampleProgramTests()
        {
            PdfTestSupport.Accept();
        }

        private static string Normalized(string file)
        {
            PdfTestSupport.Run("qpdf", "--check", file);
            string qdf = file + ".qdf";
            // QDF with object streams off writes every object as plain text, so its dictionaries
            // can be searched; ISO-8859-1 keeps one character per byte.
            PdfTestSupport.Run("qpdf", "--qdf", "--object-streams=disable", file, qdf);
            return Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(qdf));
        }

        private static string LettersLeftToRight(UglyToad.PdfPig.Content.Page page)
        {
            // Ordering by baseline X puts the letters of one horizontal line in reading order,
            // whatever order they were drawn in; removing whitespace stops spacing from mattering.
            return Regex.Replace(string.Concat(page.Letters.OrderBy(l => l.StartBaseLine.X).Select(l => l.Value)), @"\s", "");
        }

        [Fact]
        public void PageSettingsWritesSectionsWithLabelsRotationsTransitionsAndPageNumbers()
        {
            object example = PdfTestSupport.CreateExample("PageSettings", PdfTestSupport.NewFolder());
            string file = (string)PdfTestSupport.Call(example, "Execute");

            string qdf = Normalized(file);
            using (Reader document = Reader.Open(file))
            {
                Assert.Equal(5, document.NumberOfPages);
                // One page for each rotation from 0 to 270 in steps of 90, and the last page back
                // at 0.
                int[] rotations = document.GetPages().Select(p => p.Rotation.Value).ToArray();
                Assert.Equal(new[] { 0, 90, 180, 270, 0 }, rotations);
                // The document is landscape A6; the last section is portrait.
                Assert.True(document.GetPage(1).MediaBox.Bounds.Width > document.GetPage(1).MediaBox.Bounds.Height);
                Assert.True(document.GetPage(5).MediaBox.Bounds.Width < document.GetPage(5).MediaBox.Bounds.Height);
                // The stamp's fields show each page's number and the page count.
                Assert.Equal("Page:1of5", LettersLeftToRight(document.GetPage(1)));
                // Page 4 is turned, so only its letters are compared.
                Assert.Equal("Page:4of5".OrderBy(c => c), LettersLeftToRight(document.GetPage(4)).OrderBy(c => c));
            }
            // Each of the five labels carries its own prefix, Sec0- to Sec4-.
            for (int i = 0; i < 5; i++)
            {
                Assert.Contains("/P (Sec" + i + "-)", qdf);
            }
            // One Blinds transition of 1 second on each of the five pages.
            Assert.Equal(5, Regex.Matches(qdf, @"/S /Blinds").Count);
            Assert.Equal(5, Regex.Matches(qdf, @"/Dur 1").Count);
            Assert.Contains("/PageMode /FullScreen", qdf);
            Assert.Contains("/HideToolbar true", qdf);
        }

        [Fact]
        public void StampAndWatermarkDrawsTheTextOnEveryPageOfTheSource()
        {
            object example = PdfTestSupport.CreateExample("StampAndWatermark", PdfTestSupport.NewFolder());
            string source = PdfTestSupport.TreePath("build/SampleFramework/PdfCommonData/PDF/Technical Specification.pdf");
            PdfTestSupport.Set(example, "SourcePdf", source);
            PdfTestSupport.Set(example, "WatermarkText", "Confidential");
            string file = (string)PdfTestSupport.Call(example, "Execute");

            Normalized(file);
            using (Reader original = Reader.Open(source))
            using (Reader stamped = Reader.Open(file))
            {
                Assert.Equal(original.NumberOfPages, stamped.NumberOfPages);
                for (int i = 1; i <= stamped.NumberOfPages; i++)
                {
                    // Only the first character of each letter is taken, so the page text becomes a
                    // plain string in drawing order.
                    string text = new string(stamped.GetPage(i).Letters.Select(l => l.Value[0]).ToArray());
                    // The page keeps its own text, and the watermark's letters are added.
                    Assert.StartsWith(new string(original.GetPage(i).Letters.Select(l => l.Value[0]).ToArray()), text);
                    Assert.EndsWith("Confidential", text);
                }
            }
        }

        [Fact]
        public void TextExtractorWritesThePagesTextInOrderAsUtf16()
        {
            object example = PdfTestSupport.CreateExample("TextExtractor", PdfTestSupport.NewFolder());
            PdfTestSupport.Set(example, "SourcePdf", PdfTestSupport.TreePath("build/SampleFramework/PdfCommonData/PDF/Technical Specification.pdf"));
            string file = (string)PdfTestSupport.Call(example, "Execute");

            // Encoding.Unicode is UTF-16 little endian, which the example's output has to use, and
            // its lines end with CRLF.
            string text = Encoding.Unicode.GetString(File.ReadAllBytes(file));
            string[] lines = text.Split(new[] { "\r\n" }, System.StringSplitOptions.None);
            Assert.Equal("Technical Specification", lines[0]);
            Assert.Equal("1 Scope", lines[1]);
            // Page 2 follows page 1 with no separator.
            Assert.True(text.IndexOf("2 File layout") < text.IndexOf("3 Record types"));
            Assert.EndsWith("before the creation date.\r\n", text);
            // The same text as poppler reads, but for the line breaks.
            string poppler = PdfTestSupport.Run("pdftotext", PdfTestSupport.TreePath("build/SampleFramework/PdfCommonData/PDF/Technical Specification.pdf"), "-");
            // Folding every run of whitespace to one space and trimming leaves only the words and
            // their order to compare.
            Assert.Equal(Regex.Replace(poppler, @"\s+", " ").Trim(), Regex.Replace(text, @"\s+", " ").Trim());
        }
    }
}
