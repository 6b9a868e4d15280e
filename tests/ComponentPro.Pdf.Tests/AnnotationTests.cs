using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ComponentPro.Pdf.Annotations;
using ComponentPro.Pdf.Graphics;
using Xunit;

namespace ComponentPro.Pdf.Tests
{
    /// <summary>
    /// 031's document link annotations with their borders, added to new and loaded pages and
    /// written as the file's annotations.
    /// </summary>
    public class AnnotationTests
    {
        public AnnotationTests()
        {
            PdfTestSupport.Accept();
        }

        private static string Qdf(string file)
        {
            PdfTestSupport.Run("qpdf", "--check", file);
            PdfTestSupport.Run("qpdf", "--qdf", "--object-streams=disable", file, file + ".qdf");
            return Regex.Replace(Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(file + ".qdf")), @"\s+", " ");
        }

        [Fact]
        public void LinksGoToTheirPagesWithBorderColourAndText()
        {
            PdfDocument document = new PdfDocument();
            document.PageSettings.SetMargins(50);
            PdfPage first = document.Pages.Add();
            PdfPage second = document.Pages.Add();
            PdfDocumentLinkAnnotation link = new PdfDocumentLinkAnnotation(new RectangleF(10, 20, 100, 30), new PdfDestination(second, new PointF(0, 100)));
            link.Border = new PdfAnnotationBorder(2, 1, 1);
            link.Color = new PdfColor(Color.Red);
            link.Text = "next";
            first.Annotations.Add(link);
            string file = Path.Combine(PdfTestSupport.NewFolder(), "links.pdf");
            document.Save(file);

            string qdf = Qdf(file);
            // The rectangle is placed in the client area (margins 50) and turned to PDF's
            // bottom-up space: 842 - 50 - 50 = 742 at its bottom.
            Assert.Contains("/Border [ 1 1 2 ] /C [ 1 0 0 ] /Contents <feff006e006500780074> /Dest [ 8 0 R /XYZ 50 692 0 ] /P 7 0 R /Rect [ 60 742 160 772 ] /Subtype /Link /Type /Annot", qdf);
            // The link stands on page 1 and goes to page 2.
            Assert.Matches(@"%% Page 1 %% Original object ID: \d+ 0 7 0 obj", qdf);
            Assert.Matches(@"%% Page 2 %% Original object ID: \d+ 0 8 0 obj", qdf);
        }

        [Fact]
        public void LinksAreAddedToLoadedPagesAndKeepTheirTarget()
        {
            string source = PdfTestSupport.TreePath("build/SampleFramework/PdfCommonData/PDF/Technical Specification.pdf");
            string file = Path.Combine(PdfTestSupport.NewFolder(), "loaded.pdf");
            using (PdfImportedDocument document = new PdfImportedDocument(source))
            {
                document.Pages[1].Annotations.Add(new PdfDocumentLinkAnnotation(new RectangleF(0, 0, 50, 10), new PdfDestination(document.Pages[0])));
                document.Save(file);
            }
            string qdf = Qdf(file);
            Assert.Single(Regex.Matches(qdf, "/Subtype /Link").Cast<Match>());
            Assert.Matches(@"/Dest \[ (\d+) 0 R /XYZ 0 842 0 \] /P (\d+) 0 R /Rect \[ 0 832 50 842 \]", qdf);
            Match link = Regex.Match(qdf, @"/Dest \[ (\d+) 0 R /XYZ 0 842 0 \] /P (\d+) 0 R");
            Assert.Matches("%% Page 1 %% Original object ID: \\d+ 0 " + link.Groups[1].Value + " 0 obj", qdf);
            Assert.Matches("%% Page 2 %% Original object ID: \\d+ 0 " + link.Groups[2].Value + " 0 obj", qdf);
        }

        [Fact]
        public void AnnotationBelongsToOnePageAndLinksStayInTheirDocument()
        {
            PdfDocument document = new PdfDocument();
            PdfPage first = document.Pages.Add();
            PdfDocumentLinkAnnotation link = new PdfDocumentLinkAnnotation(new RectangleF(0, 0, 10, 10), new PdfDestination(first));
            first.Annotations.Add(link);
            Assert.Throws<PdfException>(() => document.Pages.Add().Annotations.Add(link));
            Assert.Throws<System.ArgumentNullException>(() => link.Destination = null);

            PdfDocument other = new PdfDocument();
            other.Pages.Add().Annotations.Add(new PdfDocumentLinkAnnotation(new RectangleF(0, 0, 10, 10), new PdfDestination(first)));
            Assert.Throws<PdfException>(() => other.Save(new MemoryStream()));
        }
    }
}
