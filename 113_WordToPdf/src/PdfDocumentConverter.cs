// Written for the Word unit's save as PDF (WordDocument.Save's case WordDocumentFormat.Pdf, PdfA through its
// format mask): the document laid out by the stand-in layout (LayoutContext.LayoutDocument), each
// page drawn by the renderer on a PDF page of its page setup's size (the page's own coordinates: no margins), with
// its page borders where its section's setup applies them (its resources released after it), the PDF written to
// the stream. It needs the PDF unit's licence, as every PdfDocument does.
using System.Drawing;
using System.IO;
using ComponentPro.Pdf;
using ComponentPro.Word;

internal static class PdfDocumentConverter
{
    internal static void Save(WordDocument document, Stream stream)
    {
        SectionList pages = LayoutContext.LayoutDocument(document);
        using (PdfDocument pdf = new PdfDocument())
        using (Bitmap bitmap = new Bitmap(1, 1))
        using (Graphics measure = Graphics.FromImage(bitmap))
        {
            WordPdfRenderer.get_Bookmarks().Clear();
            RendererBase.BookmarkHyperlinks = null;
            for (int i = 0; i < pages.Count; i++)
            {
                LayoutContext page = pages[i];
                PdfSection section = pdf.Sections.Add();
                section.PageSettings.Size = page.Setup.PageSize;
                section.PageSettings.Margins.All = 0;
                PdfPage pdfPage = section.Pages.Add();
                WordPdfRenderer renderer = new WordPdfRenderer(pdfPage.Graphics, measure, GraphicsUnit.Point);
                RendererBase.PageNumber = page.Number;
                renderer.Draw(page);
                renderer.DrawPageBordersForSection(i, pages);
                renderer.ReleaseResources();
            }
            pdf.Save(stream);
        }
    }
}
