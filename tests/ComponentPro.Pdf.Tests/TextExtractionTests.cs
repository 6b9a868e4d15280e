using System.Drawing;
using System.IO;
using ComponentPro.Licensing.Pdf;
using ComponentPro.Pdf.Graphics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.Pdf.Tests
{
    /// <summary>
    /// The text of a loaded page comes in reading order whatever order it was drawn in; the
    /// documents stay behind the licence check.
    /// </summary>
    public class TextExtractionTests
    {
        public TextExtractionTests()
        {
            PdfTestSupport.Accept();
        }

        [Fact]
        public void TextComesTopDownAndLeftToRightWhateverTheDrawingOrder()
        {
            PdfDocument document = new PdfDocument();
            PdfFont font = new PdfStandardFont(PdfFontFamily.Helvetica, 12);
            PdfGraphics graphics = document.Pages.Add().Graphics;
            graphics.DrawString("bottom line", font, PdfBrushes.Black, new PointF(0, 300));
            graphics.DrawString("right", font, PdfBrushes.Black, new PointF(300, 100));
            graphics.DrawString("top line", font, PdfBrushes.Black, new PointF(0, 20));
            graphics.DrawString("left", font, PdfBrushes.Black, new PointF(0, 100));
            // A bigger word on the same line still belongs to it.
            graphics.DrawString("middle", new PdfStandardFont(PdfFontFamily.TimesRoman, 20), PdfBrushes.Black, new PointF(150, 96));
            document.Pages.Add();
            document.Pages.Add().Graphics.DrawString("third page", font, PdfBrushes.Black, new PointF(0, 0));
            string file = Path.Combine(PdfTestSupport.NewFolder(), "order.pdf");
            document.Save(file);

            using (PdfImportedDocument imported = new PdfImportedDocument(file))
            {
                Assert.Equal(3, imported.Pages.Count);
                Assert.Equal("top line\r\nleft middle right\r\nbottom line\r\n", imported.Pages[0].ExtractText());
                Assert.Equal("", imported.Pages[1].ExtractText());
                Assert.Equal("third page\r\n", imported.Pages[2].ExtractText());
            }
        }

        [Fact]
        public void DocumentsAreRefusedWithoutALicence()
        {
            string file = PdfTestSupport.TreePath("build/SampleFramework/PdfCommonData/PDF/Technical Specification.pdf");
            try
            {
                PdfTestSupport.SetLicence(null, -1);
                // No key set: the check fails and keeps failing.
                Assert.Throws<UltimateLicenseException>(() => new PdfDocument());
                // A key that is no valid key is refused.
                LicenseManager.SetLicenseKey("not a key");
                Assert.Throws<UltimateLicenseException>(() => new PdfImportedDocument(file));
            }
            finally
            {
                PdfTestSupport.Accept();
            }
        }
    }
}
