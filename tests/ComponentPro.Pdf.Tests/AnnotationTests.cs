/*
 * Builds documents with link annotations and signature fields, saves them, and checks the written
 * objects as text. Qdf validates a file with qpdf and rewrites it in QDF form with object streams
 * turned off. Every annotation dictionary then appears as plain text with sorted keys, and the
 * tests match whole dictionaries with regular expressions. Object numbers captured by one match
 * are put into later patterns, which proves which page holds an annotation and which page it
 * points to.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ComponentPro.Pdf.Annotations;
using ComponentPro.Pdf.Forms;
using ComponentPro.Pdf.Graphics;
using Xunit;

namespace ComponentPro.Pdf.Tests
{
    /// <summary>
    /// 031's document link annotations with their borders and flags, and the widget annotation of a signature field,
    /// added to new and loaded pages and written as the file's annotations.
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
            // ISO-8859-1 maps each byte to one character, so binary stream data cannot break the
            // decoding, and folding all whitespace lets patterns use single spaces whatever line
            // breaks qpdf writes.
            return Regex.Replace(Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(file + ".qdf")), @"\s+", " ");
        }

        [Fact]
        public void LinksGoToTheirPagesWithBorderColourAndText()
        {
            PdfDocument document = new PdfDocument();
            document.PageSettings.SetMargins(50);
            PdfPage first = document.Pages.Add();
            PdfPage second = document.Pages.Add();
            // Worked through on an 842 high page with margins of 50: the left edge 10 becomes 60
            // and the right edge 160, and the top 20 becomes 842 - 70 = 772. The destination point
            // (0, 100) on the second page becomes /XYZ 50 692, because 842 - (100 + 50) = 692.
            PdfDocumentLinkAnnotation link = new PdfDocumentLinkAnnotation(new RectangleF(10, 20, 100, 30), new PdfDestination(second, new PointF(0, 100)));
            // The first argument (2) is written last in /Border, after the two 1s.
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
            // Object 7 is both the link's /P and page 1, and object 8 is both its /Dest target and
            // page 2.
            Assert.Matches(@"%% Page 2 %% Original object ID: \d+ 0 8 0 obj", qdf);
        }

        [Fact]
        public void LinksAreAddedToLoadedPagesAndKeepTheirTarget()
        {
            string source = PdfTestSupport.TreePath("build/SampleFramework/PdfCommonData/PDF/Technical Specification.pdf");
            string file = Path.Combine(PdfTestSupport.NewFolder(), "loaded.pdf");
            using (PdfImportedDocument document = new PdfImportedDocument(source))
            {
                // Pages are indexed from 0, so the link goes on the second page and points at the
                // first. The imported page has no margins: the rectangle 10 high at the top of an
                // 842 high page becomes [0 832 50 842], and a destination without a point targets
                // the top left, /XYZ 0 842.
                document.Pages[1].Annotations.Add(new PdfDocumentLinkAnnotation(new RectangleF(0, 0, 50, 10), new PdfDestination(document.Pages[0])));
                document.Save(file);
            }
            string qdf = Qdf(file);
            // Exactly one link means the annotation is written once and the source had none of its
            // own.
            Assert.Single(Regex.Matches(qdf, "/Subtype /Link").Cast<Match>());
            Assert.Matches(@"/Dest \[ (\d+) 0 R /XYZ 0 842 0 \] /P (\d+) 0 R /Rect \[ 0 832 50 842 \]", qdf);
            // Group 1 is the object number of the target page and group 2 that of the page holding
            // the link; the two asserts below tie them to pages 1 and 2.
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
            // Adding the same annotation to a second page throws, and a link always needs a
            // destination.
            Assert.Throws<PdfException>(() => document.Pages.Add().Annotations.Add(link));
            Assert.Throws<System.ArgumentNullException>(() => link.Destination = null);

            PdfDocument other = new PdfDocument();
            // A destination on a page of another document is accepted when added and refused only
            // when saving.
            other.Pages.Add().Annotations.Add(new PdfDocumentLinkAnnotation(new RectangleF(0, 0, 10, 10), new PdfDestination(first)));
            Assert.Throws<PdfException>(() => other.Save(new MemoryStream()));
        }

        private static string AddSignatureField(string source, string name, string text)
        {
            string file = Path.Combine(PdfTestSupport.NewFolder(), "signature.pdf");
            using (PdfImportedDocument document = new PdfImportedDocument(source))
            {
                // Binds the field to the first page under its name; its bounds are top-down like
                // the links', and the text drawn into the normal appearance shows when the page is
                // rendered.
                PdfSignatureField field = new PdfSignatureField(document.Pages[0], name);
                field.Bounds = new RectangleF(10, 10, 160, 40);
                field.Appearance.Normal.Graphics.DrawString(text, new PdfStandardFont(PdfFontFamily.Helvetica, 10), PdfBrushes.Black, new PointF(5, 15));
                document.Save(file);
            }
            return file;
        }

        [Fact]
        public void ASignatureFieldIsAPrintedWidgetWithItsAppearanceInTheNewFormOfALoadedPdf()
        {
            string file = AddSignatureField(PdfTestSupport.TreePath("build/SampleFramework/PdfCommonData/PDF/Technical Specification.pdf"), "approval", "Approved by Ada");
            string qdf = Qdf(file);
            Assert.Contains("Approved by Ada", PdfTestSupport.Run("pdftotext", file, "-"));
            // The field and its widget are one dictionary: on page 1, in the form's field list, drawn by its normal appearance.
            Match widget = Regex.Match(qdf, @"(\d+) 0 obj << /AP << /N \d+ 0 R >> /BS << /S /S /Type /Border >> /F 4 /FT /Sig /MK << /BC \[ 0 0 0 \] /BG \[ 1 1 1 \] >> /P (\d+) 0 R /Rect \[ 10 792 170 832 \] /Subtype /Widget /T <feff0061007000700072006f00760061006c> /Type /Annot >>");
            Assert.True(widget.Success, qdf);
            Assert.Matches("/AcroForm \\d+ 0 R", qdf);
            Assert.Contains("/Fields [ " + widget.Groups[1].Value + " 0 R ]", qdf);
            // The page's /Annots holds only the widget, so the loaded page had no annotations
            // before.
            Assert.Matches("%% Page 1 %% Original object ID: \\d+ 0 " + widget.Groups[2].Value + " 0 obj << /Annots \\[ " + widget.Groups[1].Value + " 0 R \\]", qdf);
        }

        [Fact]
        public void ASignatureFieldJoinsTheFormThereAndNeedsANameAndAPage()
        {
            string file = AddSignatureField(PdfTestSupport.TreePath("examples/Pdf/form.pdf"), "approval", "Approved");
            // The form's six fields plus the new one make seven references, so the field joins the
            // existing list.
            Assert.Matches(@"/Fields \[ (\d+ 0 R ){6}\d+ 0 R \]", Qdf(file));
            using (PdfImportedDocument document = new PdfImportedDocument(file))
            {
                // Saving with the new field keeps the other fields' values.
                Assert.Equal("Ada", ((PdfImportedTextBoxField)document.Form.Fields["name"]).Text);
                Assert.Throws<System.ArgumentException>(() => new PdfSignatureField(document.Pages[0], ""));
                Assert.Throws<System.ArgumentNullException>(() => new PdfSignatureField(null, "approval"));
            }
        }

        [Fact]
        public void AnnotationFlagsAreWrittenAsTheirSumAndLeftOutByDefault()
        {
            PdfDocument document = new PdfDocument();
            PdfPage page = document.Pages.Add();
            PdfDocumentLinkAnnotation flagged = new PdfDocumentLinkAnnotation(new RectangleF(0, 0, 10, 10), new PdfDestination(page));
            // With PDF's flag values Print 4, NoZoom 8 and Locked 128, the sum written as /F is
            // 140.
            flagged.AnnotationFlags = PdfAnnotationFlags.Print | PdfAnnotationFlags.NoZoom | PdfAnnotationFlags.Locked;
            flagged.Text = "flagged";
            page.Annotations.Add(flagged);
            PdfDocumentLinkAnnotation plain = new PdfDocumentLinkAnnotation(new RectangleF(20, 0, 10, 10), new PdfDestination(page));
            plain.Text = "plain";
            page.Annotations.Add(plain);
            string file = Path.Combine(PdfTestSupport.NewFolder(), "flags.pdf");
            document.Save(file);
            string qdf = Qdf(file);
            Assert.Matches(@"/Contents <feff0066006c00610067006700650064> /Dest \[ [^\]]* \] /F 140 /P", qdf);
            // Here /P follows /Dest directly, so no /F key is written when no flag is set.
            Assert.Matches(@"/Contents <feff0070006c00610069006e> /Dest \[ [^\]]* \] /P", qdf);
        }
    }
}
