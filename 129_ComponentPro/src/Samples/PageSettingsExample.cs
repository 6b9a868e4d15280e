/*
 * Builds a five-page PDF that shows page settings applied per section. Each section gets one page,
 * a label prefix and a blinds transition, and the sections are then given different rotations and
 * orientations against an A6 landscape default. A gray rectangle is drawn on each page, and a
 * background template stamp adds "Page n of m" text from page-number and page-count fields. The
 * document is saved under OutputDir with a unique name, and the path is returned for the host form
 * to open.
 */
using ComponentPro.Pdf;
using ComponentPro.Pdf.Fields;
using ComponentPro.Pdf.Graphics;
using System;
using System.Drawing;
using System.IO;

namespace ComponentPro.Samples
{
    class PageSettingsExample : ExampleBase
    {
        public PageSettingsExample(string commonDataPath, string outputDir)
            : base(commonDataPath, outputDir)
        {
        }

        public PageSettingsExample(string commonDataPath, string outputDir, string xmlFile)
            : base(commonDataPath, outputDir, xmlFile)
        {
        }

        public override string Execute()
        {
            PdfDocument document = new PdfDocument();
            PdfSection section;
            // Each pass adds one section with a single page, so Sections[0] to Sections[4] and
            // their Pages[0], used below, all exist.
            for (int i = 0; i < 5; i++)
            {
                section = document.Sections.Add();
                PdfPageLabel label = new PdfPageLabel();
                // Prefixes run from "Sec0-" to "Sec4-", giving each section's page labels their
                // own prefix.
                label.Prefix = "Sec" + i + "-";
                section.PageLabel = label;
                section.Pages.Add();
                // Transparency 0.55 is set on each page's graphics before anything is drawn on
                // that page.
                section.Pages[0].Graphics.SetTransparency(0.55f);
                section.PageSettings.Transition.PageDuration = 1;
                section.PageSettings.Transition.Duration = 1;
                section.PageSettings.Transition.Style = PdfTransitionEffect.Blinds;
            }
            // Section 0 keeps these document-level settings, sections 1 to 3 add a rotation, and
            // section 4 switches back to portrait.
            document.PageSettings.Size = PdfPageSize.A6;
            document.ViewerPreferences.HideToolbar = true;
            document.ViewerPreferences.PageMode = PdfPageDisplayMode.FullScreen;

            document.PageSettings.Orientation = PdfPageOrientation.Landscape;
            PdfSolidBrush fillBrush = new PdfSolidBrush(Color.Black);
            fillBrush.Color = new PdfColor(Color.FromArgb(160, 160, 160));
            // At the origin, a 1000 by 1000 rectangle is larger than an A6 page measured in
            // points, so it covers the whole page in any rotation or orientation.
            PdfRectangle rect = new PdfRectangle(0, 0, 1000, 1000);
            rect.Brush = fillBrush;
            PdfPen pen = new PdfPen(Color.Blue);
            pen.Width = 6;
            PdfPage page = document.Sections[0].Pages[0];
            rect.Draw(page.Graphics);
            document.PageSettings.SetMargins(0);


            page = document.Sections[1].Pages[0];
            document.Sections[1].PageSettings.Rotate = PdfPageRotateAngle.Rotate90;
            rect.Draw(page.Graphics);

            document.Sections[2].PageSettings.Rotate = PdfPageRotateAngle.Rotate180;
            page = document.Sections[2].Pages[0];
            rect.Draw(page.Graphics);

            document.Sections[3].PageSettings.Rotate = PdfPageRotateAngle.Rotate270;
            page = document.Sections[3].Pages[0];
            rect.Draw(page.Graphics);

            section = document.Sections[4];
            section.PageSettings.Orientation = PdfPageOrientation.Portrait;
            page = section.Pages[0];
            rect.Draw(page.Graphics);


            PdfStandardFont font = new PdfStandardFont(PdfFontFamily.Helvetica, 16);
            PdfBrush brush = new PdfSolidBrush(Color.Black);
            PdfPageNumberField pageNum = new PdfPageNumberField(font, brush);
            PdfPageCountField pageCount = new PdfPageCountField(font, brush);
            PdfPageTemplateElement template = new PdfPageTemplateElement(400, 400);
            // The text and both fields share the baseline y 200: the page number is drawn at x 306
            // and the count at x 345, on either side of the "of" in the text.
            template.Graphics.DrawString("Page :\tof", font, PdfBrushes.Black, new PointF(260, 200));
            pageNum.Draw(template.Graphics, new PointF(306, 200));
            pageCount.Draw(template.Graphics, new PointF(345, 200));
            // The stamp is added to the document template rather than to a single page, so it
            // applies across all sections.
            document.Template.Stamps.Add(template);
            template.Background = true;

            // A fresh GUID in the name, as in PageSettingsExample_<guid>.pdf, means repeated runs
            // never overwrite an earlier file.
            string filePath = Path.Combine(OutputDir, GetType().Name + "_" + Guid.NewGuid().ToString() + ".pdf");
            document.Save(filePath);
            document.Close(true);
            return filePath;
        }

    }
}
